/*
 * Shows a daily sale offer for the hunger refill powerup with an old and a new price, and closes
 * the popup when the buy button is clicked.
 */
using System;
using UnityEngine;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupDailySaleViewController : PopupViewController
    {
        public PopupDailySaleViewPresenter PopupDailySaleView;

        /// <summary>
        /// Old and new prices, set to 3 and 2 by the constructor and passed unchanged to the
        /// presenter.
        /// </summary>
        float _cashOld, _cashNew;

        public PopupDailySaleViewController() : base(UIPaths.KPopupDailySaleView, GUIManager.CameraType.TopHUDCamera, true)
        {
            _cashOld = 3;
            _cashNew = 2;
        }

        public static PopupDailySaleViewController Create()
        {
            return new PopupDailySaleViewController();
        }

        public override void ShowView(System.Action endAnimationCallback = null)
        {
            
            base.ShowView(endAnimationCallback);
            PopupDailySaleView = (PopupDailySaleViewPresenter)PopupViewPresenter;
            // Passes the prefab path, the number 40, a duration label, a title and both prices as
            // given.
            PopupDailySaleView.SetButtons("Shop/Powerup/HungerRefill", 40, "Permanent", "HUNGER REFILL", _cashOld, _cashNew);
            PopupDailySaleView.BuyButtonButtonClicked += OnBuyButtonButtonClicked;
        }

        public override void HideView(System.Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            PopupDailySaleView.BuyButtonButtonClicked -= OnBuyButtonButtonClicked;
        }

        private void OnBuyButtonButtonClicked(object sender, EventArgs e)
        {
            // Hiding also removes this handler through the HideView override.
            HideView();
        }
    }
}
