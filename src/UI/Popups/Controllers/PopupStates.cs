namespace UI.Popups.Controllers
{
	/// <summary>
	/// The shop's tabs; None closes the shop.
	/// </summary>
	public enum EShopState
	{
		Food,
		Powerups,
		Wardrobe,
		Coins,
		SpecialPack,
		None
	}

	/// <summary>
	/// The inventory's tabs.
	/// </summary>
	public enum EInventoryState
	{
		Food,
		Powerups
	}
}
