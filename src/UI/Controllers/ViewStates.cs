namespace UI.Controllers
{
	/// <summary>
	/// The need a thinking bubble shows.
	/// </summary>
	public enum EBubbleType
	{
		NONE,
		BEDROOM,
		FOOD,
		GYM,
		GIFT
	}

	/// <summary>
	/// The room buttons of the game-states HUD.
	/// </summary>
	public enum EGameState
	{
		Bedroom,
		Kitchen,
		Gym
	}

	public enum FadeState
	{
		FADE_IN,
		FADE_OUT,
		FADE_IN_OUT
	}
}
