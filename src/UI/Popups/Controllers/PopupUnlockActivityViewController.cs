/*
 * Shows an activity's name, description, player level and coins from a model handed in through
 * SetProp, and closes itself when the buy button is clicked. SetProp must come before ShowView,
 * because ShowView reads the stored model's fields without a null check.
 */
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
	public class PopupUnlockActivityViewController : PopupViewController
	{
		public PopupUnlockActivityViewPresenter PopupUnlockActivityView;
		ActivityDataModel _activityDataModel;

		public PopupUnlockActivityViewController() : base(UIPaths.KPopupUnlockActivityView, GUIManager.CameraType.TopHUDCamera, true)
		{
		}

		public static PopupUnlockActivityViewController Create()
		{
			return new PopupUnlockActivityViewController();
		}

		public override void ShowView(System.Action endAnimationCallback = null)
		{
			base.ShowView(endAnimationCallback);
			PopupUnlockActivityView = (PopupUnlockActivityViewPresenter)PopupViewPresenter;
			PopupUnlockActivityView.SetButtons(_activityDataModel.DisplayName, _activityDataModel.Description, _activityDataModel.PlayerLevel, _activityDataModel.Coins);
			// Added on each show and removed in HideView, so repeated show and hide cycles keep a
			// single subscription.
			PopupUnlockActivityView.BuyButtonButtonClicked  += OnBuyButtonButtonClicked;
		}

		public override void HideView(System.Action endAnimationCallback = null)
		{
			base.HideView(endAnimationCallback);
			PopupUnlockActivityView.BuyButtonButtonClicked -= OnBuyButtonButtonClicked;
		}

		public void SetProp(ActivityDataModel activityDataModel)
		{
			_activityDataModel = activityDataModel;
		}

		private void OnBuyButtonButtonClicked(object sender, System.EventArgs e)
		{
			HideView();
		}
	}
}
