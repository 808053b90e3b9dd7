/// <summary>
/// A powerup of the catalog (item class "Powerup"). Custom data: PowerupType, PowerupAmount (uses it comes
/// with) and PowerupEffectTime (seconds a timed powerup lasts, -1 for ever).
/// </summary>
public class PowerupDataModel : UnlockableShopItemDataModel
{
	public enum EnumPowerupType
	{
		StaminaRefill,
		HungerRefill,
		NoWeightGain,
		DoubleWeightLoss
	}

	public PowerupDataModel() : base()
	{
	}

	public EnumPowerupType EPowerupType { get { return GetProperty(EnumPowerupType.StaminaRefill, "PowerupType"); } }

	public int PowerupAmount { get { return GetProperty(1, "PowerupAmount"); } }

	public int PowerupEffectTime { get { return GetProperty(0, "PowerupEffectTime"); } }

	/// <summary>
	/// Using it: a refill fills its stat up (times the multiplier); a timed powerup starts its effect.
	/// </summary>
	public void ApplyEffects(float multiplier)
	{
		switch (EPowerupType)
		{
			case EnumPowerupType.StaminaRefill:
				Refill(StatDataModel.EnumStatsType.STAMINA, multiplier);
				break;
			case EnumPowerupType.HungerRefill:
				Refill(StatDataModel.EnumStatsType.FOOD, multiplier);
				break;
			default:
				MonoBehaviourSingleton<PowerupItemsManager>.Instance.StartEffect(EPowerupType, PowerupEffectTime);
				break;
		}
	}

	private static void Refill(StatDataModel.EnumStatsType stat, float multiplier)
	{
		StatsManager stats = MonoBehaviourSingleton<StatsManager>.Instance;
		stats.AddResource(stat, stats.GetMaxResourceStorage(stat), multiplier);
	}
}
