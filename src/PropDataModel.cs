/// <summary>
/// One level of an activity's equipment (item class "Prop"). Custom data: Activity (the activity's ItemId),
/// Level, PlayerLevel, ResourceName (its prefab under Shop/Activities/) and DescriptionStats.
/// </summary>
public class PropDataModel : UnlockableShopItemDataModel
{
	public PropDataModel() : base()
	{
	}

	public string ActivityId { get { return GetProperty(string.Empty, "Activity"); } }

	public string DescriptionStats { get { return GetProperty(string.Empty, "DescriptionStats"); } }

	public bool Purchased()
	{
		return MonoBehaviourSingleton<InventoryManager>.Instance.HasItem(ItemId);
	}
}
