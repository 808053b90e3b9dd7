namespace UI
{
	/// <summary>
	/// The buttons a tutorial step can point at; controllers answer GetButtonElement with the object.
	/// </summary>
	public enum UIButtonType
	{
		SelfieButton,
		SettingsButton,
		HealthkitButton,
		ActivityStopButton,
		TreadmillMetersButton,
		ChallengesButton,
		InventoryButton,
		TutorialNextButton,
		ShowHideButton,
		GymButton,
		KitchenButton,
		SleepButton,
		ShopButton,
		JumpRopeButton,
		PlayerBar,
		WeightBar,
		XPBar,
		StaminaProgressBar,
		FoodProgressBar,
		CoinsBar,
		HamburguerButton,
		HamburguerButtonInfo,
		HamburguerInventoryButton,
		ExitButton
	}
}
