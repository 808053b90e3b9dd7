/// <summary>
/// The reactions the debug panel plays, by the ids of the special animations (AnimationConstants.Reaction).
/// </summary>
public static class ItemData
{
	/// <summary>
	/// Each constant is the underlying number of the EnumAnimationString member on its right,
	/// converted to float. The reaction it selects is that member's animation, read from the
	/// right-hand side rather than from the constant's name.
	/// </summary>
	public static class ItemType
	{
		public const float Eat_WorkoutBike = (float)SpecialAnimationDataModel.EnumAnimationString.BODY_BUILDER;
		public const float Workout_Pushups = (float)SpecialAnimationDataModel.EnumAnimationString.PUSHUPS;
		public const float Workout_StretchRope = (float)SpecialAnimationDataModel.EnumAnimationString.STRETCH;
		public const float Eat_FunnyFaces = (float)SpecialAnimationDataModel.EnumAnimationString.FUNNY_FACES;
		public const float Eat_Hungry = (float)SpecialAnimationDataModel.EnumAnimationString.HUNGRY;
		public const float Eat_HaveChicken = (float)SpecialAnimationDataModel.EnumAnimationString.FARTING;
		public const float Eat_Jog = (float)SpecialAnimationDataModel.EnumAnimationString.ROBOT_DANCING;
		public const float Eat_TakeNap = (float)SpecialAnimationDataModel.EnumAnimationString.SIT_TIRED;
	}
}
