/*
 * Runs a shop popup with five tab buttons and a coin counter. Show subscribes stored lambdas to
 * each button's ButtonClicked, selects the Food tab, clears the purchase flag and records the open
 * time; Hide removes those same delegates. Each click handler ignores input while a tutorial is
 * active or when its tab is already current; otherwise it switches tabs through ActivateShopState
 * and raises the matching public event. InitCoins must run before SetCoins or SetCoinsIncreaser,
 * because both use the label increaser component it adds. Exiting while itemBought is false
 * requests an interstitial ad.
 */
using System;
using System.Collections.Generic;
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
    public class PopupShopViewPresenter : PopupViewPresenter
    {
        public event EventHandler OnCoinsButtonClickedEvent;
        public event EventHandler OnPowerupsButtonClickedEvent;
        public event EventHandler OnWardrobeButtonClickedEvent;
        public event EventHandler OnFoodButtonClickedEvent;
        public event EventHandler OnSpecialPackButtonClickedEvent;

        private EShopState _currentState;
        /// <summary>
        /// These fields keep the exact lambdas that Show subscribes, so Hide can remove them. A new
        /// lambda written in Hide would be a different delegate and would not unsubscribe anything.
        /// </summary>
        private EventHandler<ButtonPresenterEventArgs> _coinsClicked, _powerupsClicked, _foodClicked, _wardrobeClicked, _specialPackClicked;
        public GameObject ExitButton;
        public ButtonViewPresenter CoinsButton;
        public ButtonViewPresenter WardrobeButton;
        public ButtonViewPresenter PowerupsButton;
        public ButtonViewPresenter FoodButton;
        public ButtonViewPresenter SpecialPackButton;
        public UILabel CoinsLabel;
        public UISprite CoinsIcon;
        public List<ShopContainerViewPresenter> ShopContainerList;
        private UILabelValueIncreaser _coinsLabelIncreaser;
        private DateTime lastOpenDate;
        /// <summary>
        /// Wall-clock seconds since the last Show. For example, if Show ran 90 seconds ago this
        /// returns 90.0. Before any Show, lastOpenDate still holds the default DateTime, so the
        /// value is very large.
        /// </summary>
        public float TimeSinceOpening { get { return (float)(DateTime.Now - lastOpenDate).TotalSeconds; } }
        /// <summary>
        /// Show resets this to false and OnExitButtonClicked reads it. It is public so other code
        /// can mark a purchase.
        /// </summary>
        public bool itemBought{ get; set; }

        public void InitCoins(uint coins)
        {
            // Each call adds another increaser component, so calling InitCoins twice leaves two on
            // the label, with the field pointing at the newer one.
            _coinsLabelIncreaser = CoinsLabel.gameObject.AddComponent<UILabelValueIncreaser>();
            SetCoins(coins);
            
        }
        
        public void Update()
        {
           
        }

        public void SetCoinsIncreaser(uint coins)
        {
            // The count is compared before assigning, so an unchanged count leaves the increaser
            // alone. The cast to int is unchecked, so counts above int.MaxValue become negative.
            if (_coinsLabelIncreaser.Value != coins)
            {
                _coinsLabelIncreaser.Value = (int)coins;
            }
        }

        public void SetCoins(uint coins)
        {
            // This uses Init rather than the Value setter, which is the same path InitCoins uses
            // for the starting figure.
            _coinsLabelIncreaser.Init((int)coins);
        }

        /// <summary>
        /// The chosen tab's button is disabled and the other four are enabled, so the current tab
        /// cannot be clicked again. A state outside these five cases only updates _currentState and
        /// leaves every button as it was.
        /// </summary>
        public void ActivateShopState(EShopState state)
        {
           

            _currentState = state;

            switch (state)
            {
                case EShopState.Coins:
                    FoodButton.Enable();
                    WardrobeButton.Enable();
                    PowerupsButton.Enable();
                    SpecialPackButton.Enable();

                    CoinsButton.Disable();

                    break;

                case EShopState.Food:
                    WardrobeButton.Enable();
                    PowerupsButton.Enable();
                    CoinsButton.Enable();
                    SpecialPackButton.Enable();

                    FoodButton.Disable();

                    break;

                case EShopState.Wardrobe:
                    FoodButton.Enable();
                    PowerupsButton.Enable();
                    CoinsButton.Enable();
                    SpecialPackButton.Enable();

                    WardrobeButton.Disable();
                    break;

                case EShopState.Powerups:
                    FoodButton.Enable();
                    WardrobeButton.Enable();
                    CoinsButton.Enable();
                    SpecialPackButton.Enable();

                    PowerupsButton.Disable();
                    break;

                case EShopState.SpecialPack:
                    FoodButton.Enable();
                    WardrobeButton.Enable();
                    CoinsButton.Enable();
                    PowerupsButton.Enable();

                    SpecialPackButton.Disable();
                    break;
            }
        }

        public override void OnExitButtonClicked()
        {
            // The ad is requested before base.OnExitButtonClicked runs.
            if (!itemBought)
            {
                MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("ExitShop");
            }

			base.OnExitButtonClicked();
        }

        private void OnSpecialPackButtonClicked()
        {
			// Returning early here also skips the event, so subscribers are never told about
			// repeated clicks or clicks made during a tutorial.
			if (HasTutorialActive || _currentState == EShopState.SpecialPack)
			{
				return;
			}

            ActivateShopState(EShopState.SpecialPack);

            // Event
            if (OnSpecialPackButtonClickedEvent != null)
            {
				// The event is raised after ActivateShopState, so subscribers already see the new
				// tab selected.
				OnSpecialPackButtonClickedEvent(this, EventArgs.Empty);
            }
        }

        private void OnCoinsButtonClicked()
        {
			if (HasTutorialActive || _currentState == EShopState.Coins)
			{
				return;
			}

            ActivateShopState(EShopState.Coins);

            // Event
            if (OnCoinsButtonClickedEvent != null)
            {
                OnCoinsButtonClickedEvent(this, EventArgs.Empty);
            }
        }

        private void OnWardrobeButtonClicked()
        {
            if (HasTutorialActive || _currentState == EShopState.Wardrobe)
            {
                return;
            }

            ActivateShopState(EShopState.Wardrobe);

            // Event
            if (OnWardrobeButtonClickedEvent != null)
            {
                OnWardrobeButtonClickedEvent(this, EventArgs.Empty);
            }
        }

        private void OnFoodButtonClicked()
        {
            if (HasTutorialActive || _currentState == EShopState.Food)
            {
                return;
            }

            ActivateShopState(EShopState.Food);

            // Event
            if (OnFoodButtonClickedEvent != null)
            {
                OnFoodButtonClickedEvent(this, EventArgs.Empty);
            }
        }

        private void OnPowerupsButtonClicked()
        {
            if (HasTutorialActive || _currentState == EShopState.Powerups)
            {
                return;
            }

            ActivateShopState(EShopState.Powerups);

            // Event
            if (OnPowerupsButtonClickedEvent != null)
            {
                OnPowerupsButtonClickedEvent(this, EventArgs.Empty);
            }
        }

        public override void Show(Action endAnimationCallback)
        {
            base.Show(endAnimationCallback);

            CoinsButton.Show();
            PowerupsButton.Show();
            WardrobeButton.Show();
            FoodButton.Show();
            SpecialPackButton.Show();

            // Assigning inside the += expression stores the same delegate instance that is
            // subscribed. Hide relies on that instance to unsubscribe.
            CoinsButton.ButtonClicked += _coinsClicked = (sender, e) => OnCoinsButtonClicked();
            PowerupsButton.ButtonClicked += _powerupsClicked = (sender, e) => OnPowerupsButtonClicked();
            FoodButton.ButtonClicked += _foodClicked = (sender, e) => OnFoodButtonClicked();
            WardrobeButton.ButtonClicked += _wardrobeClicked = (sender, e) => OnWardrobeButtonClicked();
            SpecialPackButton.ButtonClicked += _specialPackClicked = (sender, e) => OnSpecialPackButtonClicked();

            ActivateButtons();

            // Food is the opening tab. Because _currentState becomes Food here, a Food click right
            // after opening is ignored.
            ActivateShopState(EShopState.Food);

            // The flag is cleared on every open, so a purchase made in an earlier session does not
            // suppress the exit ad.
            itemBought = false;

            // This sets the starting point for TimeSinceOpening.
            lastOpenDate = DateTime.Now;
        }

        public override void Hide(Action endAnimationCallback)
        {
            base.Hide(endAnimationCallback);

            CoinsButton.Hide();
            PowerupsButton.Hide();
            WardrobeButton.Hide();
            FoodButton.Hide();

            // This must match the subscriptions made in Show; each field holds the delegate that
            // the latest Show added.
            CoinsButton.ButtonClicked -= _coinsClicked;
            PowerupsButton.ButtonClicked -= _powerupsClicked;
            FoodButton.ButtonClicked -= _foodClicked;
            WardrobeButton.ButtonClicked -= _wardrobeClicked;
            SpecialPackButton.ButtonClicked -= _specialPackClicked;
        }

        //Hack force a language refresh OnEnable
        void OnEnable()
        {

            // GetComponentsInChildren without the includeInactive argument returns only components
            // on active objects, so inactive children are not refreshed here.
            LocalizedElement[] elements = transform.GetComponentsInChildren<LocalizedElement>();

            foreach (LocalizedElement element in elements)
            {
                element.UpdateLanguage();
            }
        }

    }
}
