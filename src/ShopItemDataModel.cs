/*
 * Exposes a catalog item's id, text, custom properties and currency prices as typed properties,
 * with the display name also settable.
 */
using UnityEngine;
using PlayFab.ClientModels;
using LitJson;

public class ShopItemDataModel : BaseDataModel
{
	public ShopItemDataModel()
	{
	}

    public ShopItemDataModel(CatalogItem item) : base (item)
    {
    }

    public string ItemId { get { return itemData.ItemId; } }

    public virtual string DisplayName { get { return itemData.DisplayName; } set { itemData.DisplayName = value; } }
    /// <summary>
    /// The raw display name prefixed with "$" is the localization key; e.g. "Hat" looks up "$Hat".
    /// </summary>
    public virtual string LocalizedDisplayName { get { return UI.LocalizationManager.Instance.GetLocalizedEntry("$" + itemData.DisplayName); } }
    public virtual string Description { get { return itemData.Description; } }
    public virtual string LocalizedDescription { get { return UI.LocalizationManager.Instance.GetLocalizedEntry("$" + itemData.Description); } }
    public virtual string PrefabName { get { return GetProperty<string>(string.Empty, "ResourceName"); } }
    public virtual string ShopPrefabName { get { return GetProperty<string>(string.Empty, "ShopPrefabName"); } }
    public virtual int ItemPriceTier { get { return GetProperty<int>(0, "ItemPriceTier"); } }
    public virtual string ShopOfferTag { get { return GetProperty<string>(string.Empty, "ShopOfferTag"); } }
    public virtual uint Level { get { return GetProperty<uint>("Level"); } }
    public uint PlayerLevel { get { return GetProperty<uint>(0, "PlayerLevel"); } }
    public virtual uint Weight { get { return GetProperty<uint>("Weight"); } }
    /// <summary>
    /// A missing price table or missing "CO" entry yields 0 rather than throwing.
    /// </summary>
    public virtual uint Coins { get { return (itemData.VirtualCurrencyPrices != null && itemData.VirtualCurrencyPrices.ContainsKey("CO")) ? itemData.VirtualCurrencyPrices["CO"] : 0; } }

    public virtual uint Price { get { return (itemData.VirtualCurrencyPrices != null && itemData.VirtualCurrencyPrices.ContainsKey("RM")) ? itemData.VirtualCurrencyPrices["RM"] : 0; } }

    /// <summary>
    /// Price is read as hundredths, e.g. 199 displays as 1.99; 0 when there is no "RM" price.
    /// </summary>
    public float DisplayPrice { get { return Price / 100.0f; } }
}
