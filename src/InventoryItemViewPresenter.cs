/// <summary>
/// Shows an owned item in a shop-style slot: it loads the item's 3D model, sets its localized name,
/// writes the amount into the coins label, and shows or hides the coins button along with the view.
/// </summary>
public class InventoryItemViewPresenter : ShopItemViewPresenter
{
	public void SetAmount(string amount)
	{
		CoinsLabel.text = amount;
	}

	public void SetPowerupButtons(string type, string displayName, string propName, float amount)
	{
		ItemNameLabel.gameObject.SetActive(true);
		SetButtons(type, displayName, propName, amount, string.Empty);
	}

	public override void SetButtons(string type, string displayName, string propName, float coins, string offerTag)
	{
		// The model path is built from the type folder and the prop name, so type Hats with prop
		// Cap loads Shop/Hats/Cap.
		ModelObject = Create3dModel(string.Format("Shop/{0}/{1}", type, propName), PropDummy, false, true);
		ShowObject(ModelObject);

		if(!string.IsNullOrEmpty(displayName))
			ItemNameLabel.text = MonoBehaviourSingleton<UI.LocalizationManager>.Instance.GetLocalizedEntry(string.Format("${0}", displayName));

		CoinsLabel.text = coins.ToString();
	}

	public override void Show(System.Action endAnimationCallback)
	{
		base.Show(endAnimationCallback);

		ItemCoinsButton.Show(null);
	}

	public override void Hide(System.Action endAnimationCallback)
	{
		base.Hide(endAnimationCallback);

		ItemCoinsButton.Hide(null);
	}
}
