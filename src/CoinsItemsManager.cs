using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The catalog's coin packs, in catalog order.
/// </summary>
public class CoinsItemsManager : DataManagerSingleton<CoinsItemsManager, CoinsDataModel>, ManagerInterface
{
	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);
		base.Awake();
	}

	public void Initialize()
	{
	}

	public void PostInitialize()
	{
	}

	public bool Ready()
	{
		return itemList.Count > 0;
	}

	/// <summary>
	/// Up to the given number of packs from the offset on.
	/// </summary>
	public List<CoinsDataModel> GetCoinsSubset(int elements, int offset)
	{
		return itemList.Skip(offset).Take(elements).ToList();
	}

	/// <summary>
	/// The smallest pack for money that gives at least the coins asked; the largest one if none does.
	/// </summary>
	public CoinsDataModel GetCoinsByAmount(int amount)
	{
		List<CoinsDataModel> packs = itemList.Where(c => c.Price > 0).OrderBy(c => c.CoinAward).ToList();
		return packs.FirstOrDefault(c => c.CoinAward >= amount) ?? packs.LastOrDefault();
	}
}
