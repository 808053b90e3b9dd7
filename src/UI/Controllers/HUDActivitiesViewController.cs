/*
 * Drives the HUD panel of four activity buttons (treadmill, jump rope, dumbbells, boxing), each
 * with a main button and an upgrade button. The constructor loads the panel hidden, creates the
 * three popups it reuses, and hooks the presenter's click events and the global ActivitiesUpdated
 * event; Uninitialize removes these hookups again. A main click starts the activity when its level
 * is above zero, and otherwise opens the unlock popup. An upgrade click opens the upgrade popup
 * for the next level. Buying checks coins first: it either purchases behind a progress window, or
 * shows the no-coins popup, whose button retries the same purchase; a successful purchase raises
 * level and update events and refreshes the buttons.
 */
using System;

using UI.Popups.Controllers;
using UI.Presenters;
using UI.Tooltips;


namespace UI.Controllers
{
	public class HUDActivitiesViewController : HUDBaseController
	{
        #region Properties
        /// <summary>
        /// The base class's HudView cast to the concrete presenter, set once in the constructor;
        /// all button flags and click events go through it.
        /// </summary>
        HUDActivitiesViewPresenter _hudView;

        /// <summary>
        /// Each of these holds the one lambda currently attached to a popup button, so the next use
        /// can detach it with -= before attaching a new one that captures a different activity.
        /// Without this, one click would run the handlers of every activity chosen earlier.
        /// </summary>
        EventHandler<ButtonPresenterEventArgs> _buyClickedHandler;
        EventHandler<ButtonPresenterEventArgs> _upgradeClickedHandler;
        EventHandler<ButtonPresenterEventArgs> _skipVideoClickedHandler;
        
        /// <summary>
        /// Created once in the constructor and reused for every activity; their buttons are rebound
        /// on each use through the handler fields above.
        /// </summary>
        PopupNoCoinsViewController PopupNoCoinsViewController { get; set; }
        PopupUpgradePropViewController PopupUpgradePropViewController { get; set; }
        PopupUnlockActivityViewController PopupUnlockActivityViewController {get;set;}

        /// <summary>
        /// Fetched anew from the global settings on every access; ChangeActivity reads the
        /// StaminaLimit and FoodLimit floats from it.
        /// </summary>
        SettingsGlobalsDataModel statLimitsModel { get { return MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("ActivityStatLimits"); } }
        #endregion


        #region Public methods
        /// <summary>
        /// Plain factory; the constructor does all the setup.
        /// </summary>
        public static HUDActivitiesViewController Create()
        {
            return new HUDActivitiesViewController();
        }

        /// <summary>
        /// Order matters here: InstantiateHud must run first because the cast reads HudView, and
        /// the presenter calls after it need _hudView. The panel starts inactive until the base
        /// Show activates it.
        /// </summary>
        public HUDActivitiesViewController():base()
        {
            InstantiateHud( UIPaths.KHUDActivitiesView, GUIManager.CameraType.HUDCamera );
            PopupNoCoinsViewController = PopupNoCoinsViewController.Create();
            PopupUpgradePropViewController = PopupUpgradePropViewController.Create(false);
			PopupUnlockActivityViewController = PopupUnlockActivityViewController.Create();
            _hudView = (HUDActivitiesViewPresenter)HudView;
            _hudView.gameObject.SetActive( false );
            _hudView.InitButtons();
            RegisterEvents();
        }

		/// <summary>
		/// For each of the four activities, sets the main-button flag to whether the activity is
		/// purchased. Only when it is purchased does it also set the upgrade flag, which is true
		/// while the level is below the manager's maximum. For example, with a maximum of 3, level
		/// 2 gives both flags true, and level 3 makes the upgrade flag false.
		/// </summary>
		public void ActiveButtons()
		{
			var act = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity ("com.fitthefat2.activity_jump_rope");
			var cur_level = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(act.ItemId);
			_hudView.IsJumpRopeActivate = act.Purchased ();
			if (_hudView.IsJumpRopeActivate)
				_hudView.IsJumpRopeUpgradeActivate = cur_level < MonoBehaviourSingleton<ActivityManager>.Instance.MaxActivityLevel;

			act = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity ("com.fitthefat2.activity_dumbbells");
			cur_level = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(act.ItemId);
			_hudView.IsDummblesActivate = act.Purchased ();
			if (_hudView.IsDummblesActivate)
				_hudView.IsDumbellsUpgradeActivate = cur_level < MonoBehaviourSingleton<ActivityManager>.Instance.MaxActivityLevel;

			act = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity ("com.fitthefat2.activity_boxing");
			cur_level = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(act.ItemId);
			_hudView.IsBoxingActivate = act.Purchased ();
			if (_hudView.IsBoxingActivate)
				_hudView.IsBoxingUpgradeActivate = cur_level < MonoBehaviourSingleton<ActivityManager>.Instance.MaxActivityLevel;

			act = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity ("com.fitthefat2.activity_treadmill");
			cur_level = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(act.ItemId);
			_hudView.IsTreadmillActivate = act.Purchased ();
			if (_hudView.IsTreadmillActivate)
				_hudView.IsTreadmillUpgradeActivate = cur_level < MonoBehaviourSingleton<ActivityManager>.Instance.MaxActivityLevel;
		}

		/// <summary>
		/// Passes straight through to the presenter.
		/// </summary>
		public void PlayAnimation(bool show)
		{
			_hudView.PlayAnimation (show);
		}

		/// <summary>
		/// Only the jump rope button is exposed; every other type falls through to null, as in the
		/// base class.
		/// </summary>
		public override UnityEngine.GameObject GetButtonElement(UIButtonType type)
		{
			switch(type)
			{
			case UIButtonType.JumpRopeButton:
				return _hudView.JumpRopeButtonUnlocked.Button.gameObject;
			}
			return null;
		}
		#endregion


		#region Private methods
		/// <summary>
		/// Subscribes the eight presenter click events and the global ActivitiesUpdated listener;
		/// UnregisterEvents must mirror this list so that Uninitialize leaves no handler behind.
		/// </summary>
		private void RegisterEvents()
		{
            _hudView.OnTreadmillButtonClickedEvent += OnTreadmillButtonClicked;
			_hudView.OnJumpRopeButtonClickedEvent += OnJumpRopeButtonClicked;
			_hudView.OnDummbelsButtonClickedEvent += OnDummbelsButtonClicked;
			_hudView.OnBoxingButtonClickedEvent += OnBoxingButtonClicked;

			_hudView.OnTreadmillUpgradeButtonClickedEvent += OnTreadmillUpgradeButtonClicked;
			_hudView.OnJumpRopeUpgradeButtonClickedEvent += OnJumpRopeUpgradeButtonClicked;
			_hudView.OnDummbelsUpgradeButtonClickedEvent += OnDummbelsUpgradeButtonClicked;
			_hudView.OnBoxingUpgradeButtonClickedEvent += OnBoxingUpgradeButtonClicked;

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ActivitiesUpdated>(OnActivitiesChanged);
		}

        private void UnregisterEvents()
        {
            _hudView.OnTreadmillButtonClickedEvent -= OnTreadmillButtonClicked;
            _hudView.OnJumpRopeButtonClickedEvent -= OnJumpRopeButtonClicked;
            _hudView.OnDummbelsButtonClickedEvent -= OnDummbelsButtonClicked;
            _hudView.OnBoxingButtonClickedEvent -= OnBoxingButtonClicked;

            _hudView.OnTreadmillUpgradeButtonClickedEvent -= OnTreadmillUpgradeButtonClicked;
            _hudView.OnJumpRopeUpgradeButtonClickedEvent -= OnJumpRopeUpgradeButtonClicked;
            _hudView.OnDummbelsUpgradeButtonClickedEvent -= OnDummbelsUpgradeButtonClicked;
            _hudView.OnBoxingUpgradeButtonClickedEvent -= OnBoxingUpgradeButtonClicked;

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ActivitiesUpdated>(OnActivitiesChanged);
        }

        /// <summary>
        /// Removes every hookup that the constructor made through RegisterEvents.
        /// </summary>
        public override void Uninitialize()
        {
            UnregisterEvents();
        }

        /// <summary>
        /// Each of the four main-button handlers first raises ResetGameStateHUDTimes, then looks up
        /// its activity by a fixed item id and hands it to OnActivityButtonClicked.
        /// </summary>
        void OnTreadmillButtonClicked(object sender, EventArgs args)
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResetGameStateHUDTimes());

            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity("com.fitthefat2.activity_treadmill");
            OnActivityButtonClicked(activityData);    
        }

        void OnJumpRopeButtonClicked(object sender, EventArgs args)
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResetGameStateHUDTimes());

            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity( "com.fitthefat2.activity_jump_rope" );
            OnActivityButtonClicked(activityData);    
        }

        void OnBoxingButtonClicked(object sender, EventArgs args)
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResetGameStateHUDTimes());

            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity("com.fitthefat2.activity_boxing");
            OnActivityButtonClicked(activityData);    
        }

        void OnDummbelsButtonClicked(object sender, EventArgs args)
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResetGameStateHUDTimes());

            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity("com.fitthefat2.activity_dumbbells");
            OnActivityButtonClicked(activityData);    
        }

        /// <summary>
        /// Level 0 means the activity is not yet owned, so the unlock popup opens; any level from 1
        /// upward starts the activity.
        /// </summary>
        void OnActivityButtonClicked(ActivityDataModel activityData)
        {
            uint level = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(activityData.ItemId);
            if (level > 0)
                ChangeActivity(activityData);
            else
                UnlockActivity(activityData);
        }

        /// <summary>
        /// The checks run in order: stamina percent below StaminaLimit plays the tired reaction,
        /// else food percent below FoodLimit plays the hungry one, and only when both pass does the
        /// activity start. For example, with a StaminaLimit of 20 and stamina at 15, the player
        /// sits tired whatever the food level is.
        /// </summary>
        void ChangeActivity(ActivityDataModel activityData)
        {
            if (MonoBehaviourSingleton<StatsManager>.Instance.GetPercentResource(StatDataModel.EnumStatsType.STAMINA) < statLimitsModel.GetProperty<float>("StaminaLimit"))
                MonoBehaviourSingleton<Player>.Instance.PlayReaction(AnimationConstants.Reaction.SitTired, true);
            else if (MonoBehaviourSingleton<StatsManager>.Instance.GetPercentResource(StatDataModel.EnumStatsType.FOOD) < statLimitsModel.GetProperty<float>("FoodLimit"))
                MonoBehaviourSingleton<Player>.Instance.PlayReaction(AnimationConstants.Reaction.Hungry);
            else
            {
                // Stops any reaction still playing, such as one left by an earlier refused click,
                // before the state switch.
                if (MonoBehaviourSingleton<Player>.Instance.IsPlayingReaction())
                    MonoBehaviourSingleton<Player>.Instance.StopCurrentReaction();
                // CurrentActivity must be set first: the next line reads its GameStateClassType
                // and creates that state by reflection, with the activity as its single
                // constructor argument. The as-cast yields null if the created object is not a
                // GameState.
                MonoBehaviourSingleton<ActivityManager>.Instance.CurrentActivity = activityData;
                GameStateManager.GameState gameState = Activator.CreateInstance(MonoBehaviourSingleton<ActivityManager>.Instance.CurrentActivity.GameStateClassType, MonoBehaviourSingleton<ActivityManager>.Instance.CurrentActivity) as GameStateManager.GameState;
                MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(gameState);
            }
        }

        /// <summary>
        /// Runs from the unlock popup's buy button or from the no-coins retry. It detaches the buy
        /// handler first, so a further buy click does nothing until UnlockActivity attaches a
        /// handler again.
        /// </summary>
        void OnUnlockActivityButtonClicked(ActivityDataModel activityData)
        {
            PopupUnlockActivityViewController.PopupUnlockActivityView.BuyButton.ButtonClicked -= _buyClickedHandler;
            // Equality counts as affordable: 500 coins pays a 500-coin unlock.
            uint price = activityData.Coins;
            if (price <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins)
            {
                MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.AddToInventory);
                // The callback always hides the progress window first. On success it announces
                // level 1 and refreshes the panel; on failure it shows the localized purchase
                // error.
                activityData.Purchase(new ItemPurchaseCallback((bool success, string errorMessage) =>
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();

                    if (success)
                    {
                        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ActivityLevel() { ItemId = activityData.ItemId, Level = 1 });
                        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ActivitiesUpdated());
                        ActiveButtons ();
                        Show();
                    }
                    else
                        MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"), null);
                }));
            }
            else
            {
                // Without enough coins, the no-coins popup shows this price, and its skip-video
                // button is rebound to rerun this unlock, which repeats the price check and the
                // purchase for the same activity.
                PopupNoCoinsViewController.Init(price);
                PopupNoCoinsViewController.ShowView();
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= _skipVideoClickedHandler;
                _skipVideoClickedHandler = (sender, e) => { OnUnlockActivityButtonClicked(activityData); };
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked += _skipVideoClickedHandler;
            }
        }

        /// <summary>
        /// Each upgrade handler looks up its activity by item id and passes it to UpgradeActivity;
        /// unlike the main-button handlers, these raise no ResetGameStateHUDTimes.
        /// </summary>
        void OnTreadmillUpgradeButtonClicked(object sender, EventArgs args)
        {
            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity( "com.fitthefat2.activity_treadmill" );
            UpgradeActivity(activityData);    
        }

        void OnJumpRopeUpgradeButtonClicked(object sender, EventArgs args)
        {
            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity( "com.fitthefat2.activity_jump_rope" );
            UpgradeActivity(activityData);    
        }

        void OnBoxingUpgradeButtonClicked(object sender, EventArgs args)
        {
            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity( "com.fitthefat2.activity_boxing" );
            UpgradeActivity(activityData);    
        }

        void OnDummbelsUpgradeButtonClicked(object sender, EventArgs args)
        {
            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity( "com.fitthefat2.activity_dumbbells" );
            UpgradeActivity(activityData);    
        }


		/// <summary>
		/// Fills the unlock popup with this activity, shows it, and swaps the buy-button handler
		/// for one bound to this activity.
		/// </summary>
		void UnlockActivity(ActivityDataModel activityData)
		{
            PopupUnlockActivityViewController.SetProp( activityData );
			PopupUnlockActivityViewController.ShowView();
			PopupUnlockActivityViewController.PopupUnlockActivityView.BuyButton.ButtonClicked -= _buyClickedHandler;
			_buyClickedHandler = (s, e) => { OnUnlockActivityButtonClicked(activityData); };
			PopupUnlockActivityViewController.PopupUnlockActivityView.BuyButton.ButtonClicked += _buyClickedHandler;
		}

		/// <summary>
		/// The offer is always for the next level: at current level 2 it fetches the prop data for
		/// level 3. The popup's unlock button is rebound so that its click buys exactly that prop.
		/// </summary>
		void UpgradeActivity(ActivityDataModel activityData)
		{
			var cpl = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(activityData.ItemId);
			var nextProp = activityData.GetPropData(cpl+1);

            PopupUpgradePropViewController.SetActivity(activityData, nextProp);
            PopupUpgradePropViewController.ShowView();
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked -= _upgradeClickedHandler;
            _upgradeClickedHandler = (s, e) => { OnUpgradeActivityButtonClicked(activityData, nextProp); };
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked += _upgradeClickedHandler;
        }

		void OnUpgradeActivityButtonClicked( ActivityDataModel activityData, PropDataModel propDataModel )
        {
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked -= _upgradeClickedHandler;
			// The price comes from ActivityManager for this activity and prop, not from the prop
			// itself, and is the amount passed to PurchaseDiscounted.
			uint price = MonoBehaviourSingleton<ActivityManager>.Instance.GetCoinsActivityCPL(activityData.ItemId, propDataModel);
            if (price <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins)
            {
                MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.AddToInventory);
				propDataModel.PurchaseDiscounted( price, "CPL Discount Purchase", new ItemPurchaseCallback((bool success, string errorMessage) =>
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();

                    if( success )
					{
						// Announces the activity at the level stored on the prop bought, which is the
						// current level plus one as chosen in UpgradeActivity.
						MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ActivityLevel() { ItemId = activityData.ItemId, Level = propDataModel.Level });
						MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ActivitiesUpdated());
						ActiveButtons();
                        Show();
					}
					else
						MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"), null);
                }));
            }
            else
            {
                // The same no-coins path as the unlock flow, with the retry bound to this activity
                // and prop.
                PopupNoCoinsViewController.Init(price);
                PopupNoCoinsViewController.ShowView();
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= _skipVideoClickedHandler;
                _skipVideoClickedHandler = (sender, e) => { OnUpgradeActivityButtonClicked(activityData, propDataModel); };
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked += _skipVideoClickedHandler;
            }
        }

        /// <summary>
        /// Runs on every ActivitiesUpdated event, including the ones this class raises after a
        /// purchase; it does nothing while the panel is inactive.
        /// </summary>
        private void OnActivitiesChanged(GameEvents.ActivitiesUpdated au)
        {
            if (_hudView.gameObject.activeSelf)
            {
                ActiveButtons();
                // Refresh buttons
                Show();
            }
        }
        #endregion
    }
}
