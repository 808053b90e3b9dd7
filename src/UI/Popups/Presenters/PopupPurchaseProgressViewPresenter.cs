/*
 * Shows a progress popup whose label holds the localized message for the kind of operation under
 * way.
 */
using UI.Presenters;

namespace UI.Popups.Presenters
{
	public class PopupPurchaseProgressViewPresenter : PopupViewPresenter
	{
		public UILabel PurchaseProgressLabel;

		public void SetPurchaseType(GUIManager.ProgressType type)
		{
			string progressText = string.Empty;
			// Any type without a case here leaves the text empty, so the label is cleared instead
			// of keeping an old message.
			switch (type)
			{
			case GUIManager.ProgressType.AddToInventory:
				progressText = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$progress.addinventory.text");
				break;
			case GUIManager.ProgressType.Purchase:
				progressText = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$progress.purchase.text");
				break;
			case GUIManager.ProgressType.AwardItems:
				progressText = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$progress.awarditems.text");
				break;
			}
			PurchaseProgressLabel.text = progressText;
		}
	}
}
