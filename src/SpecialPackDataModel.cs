/// <summary>
/// A special pack of the catalog (item class "SpecialPack"): a bundle of coins and items, or the removal of
/// ads. Custom data: SpecialPackType.
/// </summary>
public class SpecialPackDataModel : UnlockableShopItemDataModel
{
	public enum EnumSpecialPackType
	{
		Beginner,
		Intermediate,
		Expert,
		RemoveAds
	}

	public SpecialPackDataModel() : base()
	{
	}

	public EnumSpecialPackType ESpecialPackType { get { return GetProperty(EnumSpecialPackType.Beginner, "SpecialPackType"); } }

	public bool Purchased()
	{
		return MonoBehaviourSingleton<InventoryManager>.Instance.HasItem(ItemId);
	}
}
