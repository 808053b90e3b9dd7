/*
 * Extends the free-gift controller to show a not-enough-coins popup. Init stores the coin amount
 * as the reward amount. ShowView shows that amount, looks up the coin pack for it and fills the
 * presenter with the pack's details. The presenter's buttons either open the coins shop or close
 * the popup. Handlers attach on show and detach on hide.
 */
using System;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupNoCoinsViewController : PopupFreeGiftViewController
    {
        public PopupNoCoinsViewPresenter PopupNoCoinsView;
        private CoinsDataModel _coinDataModel;

        public PopupNoCoinsViewController() : base(UIPaths.KPopupNoCoinsView, GUIManager.CameraType.TopHUDCamera, true)
        {
        }

        public static PopupNoCoinsViewController Create()
        {
            return new PopupNoCoinsViewController();
        }

        /// <summary>
        /// Call before ShowView. The float is truncated toward zero, so 149.9 becomes 149, and that
        /// one value drives both the displayed amount and the pack lookup.
        /// </summary>
        public void Init(float coins)
        {
            _rewardAmount = (int)coins;
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupNoCoinsView = (PopupNoCoinsViewPresenter)this.PopupViewPresenter;
            // Two SetButtons overloads are called: first with the needed amount, then with the
            // pack's prefab name, price and award, the award cast to int.
            PopupNoCoinsView.SetButtons(_rewardAmount);
            _coinDataModel = MonoBehaviourSingleton<CoinsItemsManager>.Instance.GetCoinsByAmount(_rewardAmount);
            PopupNoCoinsView.SetButtons(_coinDataModel.ShopPrefabName, _coinDataModel.Price, (int)_coinDataModel.CoinAward);
            // The presenter's watch-video button is wired to open the coins shop, and its
            // skip-video button only closes the popup.
            PopupNoCoinsView.WatchVideoButtonClicked += OnBuyMoreButtonClicked;
            PopupNoCoinsView.SkipVideoButtonClicked += OnBuyNowButtonClicked;
            PopupNoCoinsView.ExitButtonClicked += OnExitButtonClicked;
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            PopupNoCoinsView.WatchVideoButtonClicked -= OnBuyMoreButtonClicked;
            PopupNoCoinsView.SkipVideoButtonClicked -= OnBuyNowButtonClicked;
            PopupNoCoinsView.ExitButtonClicked -= OnExitButtonClicked;
        }

        void OnBuyMoreButtonClicked(object sender, EventArgs e)
        {
            HideView();
            MonoBehaviourSingleton<GUIManager>.Instance.ActivePopupShop(true, EShopState.Coins);
        }

        void OnBuyNowButtonClicked(object sender, EventArgs e)
        {
            HideView();
        }

        void OnExitButtonClicked(object sender, EventArgs e)
        {
            // Exiting only shows an interstitial.
            MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("NoEnoughCoins");
        }
    }
}
