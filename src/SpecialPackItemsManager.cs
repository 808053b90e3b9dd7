/// <summary>
/// The catalog's special packs.
/// </summary>
public class SpecialPackItemsManager : DataManagerSingleton<SpecialPackItemsManager, SpecialPackDataModel>, ManagerInterface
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
		// Ready only once the catalog holds at least one special pack; an empty catalog keeps it
		// not ready.
		return itemList.Count > 0;
	}

	public SpecialPackDataModel GetSpecialPackByType(SpecialPackDataModel.EnumSpecialPackType type)
	{
		// When several packs share a type, the first in the catalog wins; null if none has it.
		return itemList.Find(p => p.ESpecialPackType == type);
	}

	public SpecialPackDataModel GetSpecialPackDetails(string itemId)
	{
		// Null when no pack has that ItemId.
		return itemList.Find(p => p.ItemId == itemId);
	}
}
