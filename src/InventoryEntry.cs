/// <summary>
/// An item the player holds: how many uses are left, and the server's instance that they are taken from.
/// </summary>
public class InventoryEntry
{
	public int Amount;
	public string ItemInstanceId;
}
