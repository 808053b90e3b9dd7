/// <summary>
/// The Player animator's layer, parameter and trigger names, and the values its blend parameters take.
/// </summary>
public static class AnimationConstants
{
	public static class Layers
	{
		public const string FatPose = "FatPose";
		public const string Facial = "Facial";
		public const string ReactionsAdditive = "ReactionsAdditive";
	}

	public static class Parameters
	{
		public const string FacialExpression = "FacialExpression";
		public const string Walk = "Walk";
		public const string Reaction = "Reaction";
		public const string Idle = "Idle";
		public const string ActivityFatBlend = "ActivityFatBlend";
		public const string Activity = "Activity";
	}

	public static class Triggers
	{
		public const string PlayReaction = "PlayReaction";
		public const string IsFoodFull = "IsFoodFull";
		public const string IsStaminaFull = "IsStaminaFull";
	}

	/// <summary>Values of Parameters.FacialExpression; Normal also stands for no reaction.</summary>
	public static class Facial
	{
		public const float Normal = 0f;
		public const float Confused = 1f;
		public const float VeryTired = 2f;
		public const float LOL = 3f;
	}

	/// <summary>Values of Parameters.Reaction: the special animations keep their ids (SpecialAnimationDataModel).</summary>
	public static class Reaction
	{
		public const float SceneTransition = 1f;
		public const float Hungry = (float)SpecialAnimationDataModel.EnumAnimationString.HUNGRY;
		public const float ScratchHead = (float)SpecialAnimationDataModel.EnumAnimationString.SCRATCH_HEAD;
		public const float SitTired = (float)SpecialAnimationDataModel.EnumAnimationString.SIT_TIRED;
	}

	/// <summary>Values of Parameters.Idle: 0 is rested, up to 1 when very tired.</summary>
	public static class Idle
	{
		public const float Normal = 0f;
	}

	/// <summary>Values of Parameters.Activity.</summary>
	public static class Activity
	{
		public const int None = 0;
	}

	/// <summary>Triggers of the shop's preview body.</summary>
	public static class ShopWardrobe
	{
		public const string ChangeWardrobe = "ChangeWardrobe";
		public const string BuyWardrobe = "BuyWardrobe";
	}
}
