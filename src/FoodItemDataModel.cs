using System.Collections.Generic;
using Utils;

/// <summary>
/// A food or drink of the catalog (item class "Food"). Custom data: FoodType, IsDrink, UseSpoon, Food (hunger
/// filled), Fat (fat gained, as a fraction), and Stats, the effects of eating it as stat name and formula pairs.
/// </summary>
public class FoodItemDataModel : UnlockableShopItemDataModel
{
	public enum EnumFoodType
	{
		FAST,
		NORMAL,
		HEALTHY
	}

	public FoodItemDataModel() : base()
	{
	}

	public EnumFoodType EFoodType { get { return GetProperty(EnumFoodType.NORMAL, "FoodType"); } }

	public bool IsDrink { get { return GetProperty(false, "IsDrink"); } }

	public bool UseSpoon { get { return GetProperty(false, "UseSpoon"); } }

	public int Food { get { return GetProperty(0, "Food"); } }

	public float Fat { get { return GetProperty(0f, "Fat"); } }

	/// <summary>
	/// The coins that unlock the food before the player reaches its level: its price, the amount that
	/// Unlock(UnlockType.Coins) checks and charges.
	/// </summary>
	public uint GetFoodCoins()
	{
		return Coins;
	}

	/// <summary>
	/// Eating it: each stat of Stats changes by its formula's value times the multiplier.
	/// </summary>
	public void ApplyEffects(float multiplier)
	{
		List<string> stats = GetList<string>("Stats");
		for (int i = 0; i + 1 < stats.Count; i += 2)
		{
			float value = (float)StringToFormula.Eval(stats[i + 1]);
			MonoBehaviourSingleton<StatsManager>.Instance.GetStat(stats[i]).Consume(value, multiplier);
		}
	}
}
