/*
 * Fills a daily-sale offer popup with a 3D prop, offer texts and old and new prices, and passes
 * the buy button's click on as its own event. SetButtons fills the view. Show subscribes
 * OnBuyButtonPressed to the buy button and Hide removes it, so a click is passed on only while the
 * popup is shown, through OnBuyButtonButtonClicked to BuyButtonButtonClicked.
 */
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
    public class PopupDailySaleViewPresenter : PopupViewPresenter
    {

        public ButtonViewPresenter BuyButton;
        public UILabel CashOldLabel;
        public UILabel CashNewLabel;
        public UILabel OfferAmountLabel;
        public UILabel OfferTypeLabel;
        public UILabel OfferDescriptionLabel;
        public GameObject PropDummy;
        TweenRotation _propDummyRotation;
        GameObject _modelObject;
        public event System.EventHandler BuyButtonButtonClicked;

        public void OnBuyButtonButtonClicked()
        {
            if (BuyButtonButtonClicked != null)
            {
                BuyButtonButtonClicked(this, System.EventArgs.Empty);
            }
        }

        public void SetButtons(string modelPath, int offerAmount, string offerType, string offerDescription, float cashOld, float cashNew)
        {
            _modelObject = Create3dModel(modelPath, PropDummy);
            ShowObject(_modelObject);

            // The localized entry is a format string, and its first placeholder receives the offer
            // amount as text.
            OfferAmountLabel.text = string.Format(LocalizationManager.Instance.GetLocalizedEntry("$buttons.offer.text"), offerAmount.ToString());
            OfferTypeLabel.text = offerType;
            OfferDescriptionLabel.text = offerDescription;

            CashOldLabel.text = cashOld.ToString();
            CashNewLabel.text = cashNew.ToString();

            // The prop swings between minus and plus the configured angle around Y, keeping the
            // tween's X and Z; for an angle of 15 the tween runs from Y = -15 to Y = 15.
            float oscAngle = SettingsGlobalsManager.Instance.GetSettings("ShopOscilationAngle").GetProperty<float>("Food");
            _propDummyRotation = PropDummy.GetComponent<TweenRotation>();
            _propDummyRotation.from = new Vector3(_propDummyRotation.from.x, -oscAngle, _propDummyRotation.from.z);
            _propDummyRotation.to = new Vector3(_propDummyRotation.from.x, oscAngle, _propDummyRotation.from.z);
        }

        public override void Show(System.Action endAnimationCallback)
        {
            base.Show(endAnimationCallback);

            BuyButton.Show();
            BuyButton.ButtonClicked += OnBuyButtonPressed;
        }

        public override void Hide(System.Action endAnimationCallback)
        {
            base.Hide(endAnimationCallback);

            BuyButton.Hide();
            BuyButton.ButtonClicked -= OnBuyButtonPressed;
        }

        void OnBuyButtonPressed(object sender, ButtonPresenterEventArgs e)
        {
            OnBuyButtonButtonClicked();
        }
    }
}
