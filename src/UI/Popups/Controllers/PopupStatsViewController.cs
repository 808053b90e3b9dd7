/*
 * Runs the stats popup and its share flow. ShowView fills the presenter from the player, stats and
 * fitness singletons, listens for the share button and raises PopupStatsActive with true; HideView
 * undoes both and raises it with false. A share click opens the share popup, and its show callback
 * requests a screenshot. When StatsScreenShotFinished arrives, a high-resolution image is written
 * and, if a path came back, passed to ShareUtils.ShareImage. This popup then closes, which also
 * closes the share popup.
 */
using UI.Popups.Presenters;
using System;

namespace UI.Popups.Controllers
{
	public class PopupStatsViewController: PopupViewController
	{
		public PopupStatsViewPresenter PopupStatsView;
		/// <summary>
		/// Created once in the constructor and reused for every share.
		/// </summary>
		PopupStatsShareViewController _popupStatsShareViewController;

		public PopupStatsShareViewController PopupStatsShareViewController
		{
			get
			{
				return _popupStatsShareViewController;
			}
			set
			{
				_popupStatsShareViewController = value;
			}
		}

		public PopupStatsViewController() : base(UIPaths.KPopupStatsView, GUIManager.CameraType.TopHUDCamera, true)
		{
			PopupStatsShareViewController = PopupStatsShareViewController.Create();
		}

		public static PopupStatsViewController Create()
		{
			return new PopupStatsViewController();
		}

		public override void ShowView(System.Action endAnimationCallback = null)
		{
			base.ShowView(endAnimationCallback);
			// A direct cast, so a presenter of another type throws here rather than leaving the
			// field null.
			PopupStatsView = (PopupStatsViewPresenter)PopupViewPresenter;

			PopupStatsView.SetXP(MonoBehaviourSingleton<PlayerManager>.Instance.Level,MonoBehaviourSingleton<PlayerManager>.Instance.XpPercent);
			PopupStatsView.SetButtons(
				"BRAINY15",
				"PRO BOXER",
				(int)MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT),
				(int)MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN),
				(int)MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE),
				MonoBehaviourSingleton<FitnessManager>.Instance.WeightLost,
				MonoBehaviourSingleton<PlayerManager>.Instance.CurrentDumbbelsRepMade,
				MonoBehaviourSingleton<PlayerManager>.Instance.CurrentRopeSkipped,
				MonoBehaviourSingleton<PlayerManager>.Instance.CurrentPunchesThrown,
				MonoBehaviourSingleton<PlayerManager>.Instance.AdaptedCurrentDistanceWalked,
				Timers.TimePlayed);
			// Subscribed on every show and removed in HideView, so each show and hide pair leaves
			// one handler. HideView must follow a ShowView because it reads PopupStatsView.
			PopupStatsView.ShareButtonClicked += OnShareButtonClicked;
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.PopupStatsActive>(new GameEvents.PopupStatsActive{Active= true});
		}

		public override void HideView(System.Action endAnimationCallback = null)
		{
			base.HideView(endAnimationCallback);
			PopupStatsView.ShareButtonClicked -= OnShareButtonClicked;
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.PopupStatsActive>(new GameEvents.PopupStatsActive{Active= false});
			// PopupStatsShareView is set only by the share controller's ShowView, so a share popup
			// that was never opened is not hidden.
			if (PopupStatsShareViewController.PopupStatsShareView != null)
			{
				PopupStatsShareViewController.HideView();
			}
		}

		void OnShareButtonClicked(object sender, EventArgs e)
		{
			PopupStatsShareViewController.ShowView(delegate {
				MonoBehaviourSingleton<GUIManager>.Instance.TakeStatsScreenshot();
				// The listener is added after the screenshot request, which answers at the end of
				// the frame; the handler removes it, so each share is written once.
				MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.StatsScreenShotFinished>(OnStatsScreenShotFinished);
			});
		}

		void OnStatsScreenShotFinished (GameEvents.StatsScreenShotFinished e)
		{
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.StatsScreenShotFinished>(OnStatsScreenShotFinished);
			// A null or empty path skips sharing, but the popup still closes.
			var file = MonoBehaviourSingleton<GUIManager>.Instance.WriteHighResolutionStats();
			if(!string.IsNullOrEmpty(file))
				ShareUtils.ShareImage(file, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$share.sharestats.message"));
			HideView();
		}
	}
}
