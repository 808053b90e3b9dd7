/*
 * Builds the shareable copy of the stats popup on the selfie camera. ShowView lets the base class
 * open the view, then fills the presenter with the player's level, XP percentage and the same stat
 * values the stats popup shows. PopupStatsViewController creates one instance and opens it when
 * its share button is clicked.
 */
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupStatsShareViewController : PopupViewController
    {
        /// <summary>
        /// Stays null until the first ShowView. PopupStatsViewController.HideView checks it to
        /// decide whether this popup needs hiding.
        /// </summary>
        public PopupStatsShareViewPresenter PopupStatsShareView;

        public PopupStatsShareViewController() : base(UIPaths.KPopupStatsShareView,GUIManager.CameraType.UISelfieCamera, true)
        {
        }

        public static PopupStatsShareViewController Create()
        {
            return new PopupStatsShareViewController();
        }

        public override void ShowView(System.Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupStatsShareView = PopupViewPresenter as PopupStatsShareViewPresenter;

            // Values are read from the singletons on every show, so the shared image reflects the
            // stats at the moment the popup opens.
            PopupStatsShareView.SetXP(MonoBehaviourSingleton<PlayerManager>.Instance.Level,MonoBehaviourSingleton<PlayerManager>.Instance.XpPercent);
            PopupStatsShareView.SetButtons(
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
        }
    }
}
