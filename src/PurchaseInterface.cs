/// <summary>
/// Called once a purchase is answered: success, or the server's error message.
/// </summary>
public delegate void ItemPurchaseCallback(bool success, string errorMessage);

/// <summary>
/// An item that can be bought with coins, at its price or at a given one.
/// </summary>
public interface PurchaseInterface
{
	void Purchase(ItemPurchaseCallback callback);
	void PurchaseDiscounted(uint price, string reason, ItemPurchaseCallback callback);
}
