using Utils;

/// <summary>
/// A gift offered to the player (after a video, a selfie, a level-up...): its category says where it is
/// offered, its type what it gives and MaxAmount how much (coins, or seconds for the weight effects).
/// </summary>
public class IncentivesDataModel : BaseDataModel
{
	public enum EnumIncentiveType
	{
		NONE,
		[FieldAlias("levelup")]
		LEVELUP,
		[FieldAlias("noweightgain")]
		NO_WEIGHT_GAIN,
		[FieldAlias("doubleweightloss")]
		DOUBLE_WEIGHT_LOSS,
		[FieldAlias("coins")]
		COINS
	}

	public string Id {
		get { return GetProperty(string.Empty, "Id"); }
		private set { SetProperty(value); }
	}

	public string Category {
		get { return GetProperty(string.Empty, "Category"); }
		private set { SetProperty(value); }
	}

	public string IncentiveType {
		get { return GetProperty(string.Empty, "IncentiveType"); }
		private set { SetProperty(value); }
	}

	public int MaxAmount {
		get { return GetProperty(0, "MaxAmount"); }
		private set { SetProperty(value); }
	}

	/// <summary>The localization key of its description, without the "$".</summary>
	public string DisplayDescription {
		get { return GetProperty(string.Empty, "DisplayDescription"); }
		private set { SetProperty(value); }
	}

	public EnumIncentiveType ECategory {
		get { return Category.ToEnum<EnumIncentiveType>(); }
	}

	public EnumIncentiveType EIncentiveType {
		get { return IncentiveType.ToEnum<EnumIncentiveType>(); }
	}
}
