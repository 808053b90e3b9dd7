/*
 * Opens the upgrade-activity popup with a fixed name, description and level plus the coin value
 * set in the constructor. It subscribes to the unlock and level buttons only while the view is
 * shown.
 */
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
	public class PopupUpgradeActivityViewController : PopupViewController
	{
		public PopupUpgradeActivityViewPresenter PopupUpgradeActivityView;
		int _coins;

		public PopupUpgradeActivityViewController() : base(UIPaths.KPopupUpgradeActivityView, GUIManager.CameraType.TopHUDCamera, true)
		{
			// Every instance starts with 200, and ShowView passes it as the last SetButtons
			// argument.
			_coins = 200;
		}

		public static PopupUpgradeActivityViewController Create()
		{
			return new PopupUpgradeActivityViewController();
		}

		public override void ShowView(System.Action endAnimationCallback = null)
		{
			base.ShowView(endAnimationCallback);
			PopupUpgradeActivityView = (PopupUpgradeActivityViewPresenter)PopupViewPresenter;
			PopupUpgradeActivityView.SetButtons("JUMP ROPE", "Jump rope description", 6, _coins);
			PopupUpgradeActivityView.UnlockButtonButtonClicked  += OnUnlockButtonButtonClicked;
			PopupUpgradeActivityView.LevelButtonClicked += OnLevelButtonButtonClicked;
		}

		public override void HideView(System.Action endAnimationCallback = null)
		{
			base.HideView(endAnimationCallback);
			// Both handlers are removed so each ShowView and HideView pair leaves no subscription
			// behind. HideView relies on ShowView having set the presenter field.
			PopupUpgradeActivityView.UnlockButtonButtonClicked  -= OnUnlockButtonButtonClicked;
			PopupUpgradeActivityView.LevelButtonClicked -= OnLevelButtonButtonClicked;
		}

		private void OnUnlockButtonButtonClicked(object sender, System.EventArgs e)
		{
		}

		private void OnLevelButtonButtonClicked(object sender, System.EventArgs e)
		{
		}
	}
}
