/*
 * Exposes what a coin item in the shop awards and the name to show for it.
 */
using UnityEngine;

//-----------------------------------------------------------------------------------------------------------
public class CoinsDataModel : ShopItemDataModel
{
  public CoinsDataModel() {}

  //-----------------------------------------------------------------------------------------------------------
  public uint CoinAward
  {
    // Zero when the item has no bundle or the bundle lists no currencies; otherwise the amount
    // stored under the "CO" key.
    get { return itemData.Bundle != null && itemData.Bundle.BundledVirtualCurrencies.Count > 0 ? itemData.Bundle.BundledVirtualCurrencies["CO"] : 0; }
  }

  //-----------------------------------------------------------------------------------------------------------
  public string AwardDisplayName
  {
    // Priced items show DisplayName; free ones show LocalizedDisplayName.
    get { return Price > 0 ? DisplayName : LocalizedDisplayName; }
  }
}
