/*
 * Keeps the HUD bars for level, XP, weight, stamina, food and coins in step with game state, and
 * routes taps on them. The constructor loads the prefab and seeds the presenter with a snapshot
 * read from the player, fitness, stats and inventory managers, then subscribes. From then on,
 * event-manager events push fresh values into HUDBarsPresenter, and presenter click events open
 * the shop, the inventory or the stats popup. Show and hide calls go to both the base controller
 * and the presenter, and Kill drops every subscription before destroying the presenter's
 * GameObject.
 */
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class HUDStatsBarsViewController : HUDBaseController
    {
        /// <summary>
        /// Set from HudView in the constructor. Every handler below dereferences it, so it must be
        /// non-null once construction has finished.
        /// </summary>
        public HUDStatsBarsViewPresenter HUDBarsPresenter { get; set; }

        /// <summary>
        /// Created once in the constructor, and shown by the XP tooltip handler.
        /// </summary>
        PopupStatsViewController _popupStatsViewController;

        public PopupStatsViewController PopupStatsViewController
        {
            get
            {
                return _popupStatsViewController;
            }
            set
            {
                _popupStatsViewController = value;
            }
        }

        /// <summary>
        /// XP percent seen at the previous XPUpdateEvent. It starts at 0, so a first event that
        /// also reads 0 is treated as no gain.
        /// </summary>
        float _lastXpPercent;


        public HUDStatsBarsViewController ()
        {
            // Must run first: it creates the HUD instance that HudView returns, which the next
            // line casts to the presenter type.
            InstantiateHud (UIPaths.KHUDStatsPrefab, GUIManager.CameraType.HUDCamera);
            HUDBarsPresenter = (HUDStatsBarsViewPresenter)HudView;
            // Seeds every bar from the managers' current values. Stamina and food are cast to int,
            // so fractions are truncated; for example, 7.9 stamina shows as 7.
            HUDBarsPresenter.Init (MonoBehaviourSingleton<PlayerManager>.Instance.Level,
                MonoBehaviourSingleton<PlayerManager>.Instance.XpPercent,
                MonoBehaviourSingleton<FitnessManager>.Instance.UnitAdaptedWeight,
                MonoBehaviourSingleton<FitnessManager>.Instance.WeightPercent,
                (int)MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA),
                (int)MonoBehaviourSingleton<StatsManager>.Instance.GetMaxResourceStorage(StatDataModel.EnumStatsType.STAMINA),
                (int)MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FOOD),
                (int)MonoBehaviourSingleton<StatsManager>.Instance.GetMaxResourceStorage(StatDataModel.EnumStatsType.FOOD),
                MonoBehaviourSingleton<InventoryManager>.Instance.Coins);

            _popupStatsViewController = PopupStatsViewController.Create();
            // Subscribing comes last because RegisterEvents attaches handlers to HUDBarsPresenter,
            // which exists only after the cast above.
            RegisterEvents ();
        }

        /// <summary>
        /// Last stamina and food values pushed through OnResourceUpdate. Init does not set them,
        /// and they start at -1, so the first event for each resource redraws unless its value is
        /// -1.
        /// </summary>
        int _currentStaminaValue = -1;
        int _currentFoodValue = -1;

        public static HUDStatsBarsViewController Create ()
        {
            return new HUDStatsBarsViewController ();
        }

        #region Event Listeners
        /// <summary>
        /// Mirrors one resource change onto its bar. Food and stamina redraw only when the int
        /// value differs from the cached one; for example, a FOOD event of 40 after an earlier 40
        /// is dropped. The maximum is re-read from StatsManager on each redraw. Coins and level are
        /// forwarded every time, and other resource types are ignored.
        /// </summary>
        void OnResourceUpdate (GameEvents.ResourcesEvent e)
        {
            switch (e.ResourceType)
            {
                case Resource.ResourceType.FOOD:
                    if (_currentFoodValue != e.CurrentValue)
                    {
                        HUDBarsPresenter.SetFood ((int)e.CurrentValue, (int)MonoBehaviourSingleton<StatsManager>.Instance.GetMaxResourceStorage (StatDataModel.EnumStatsType.FOOD), e.HasAnimation, e.Amount);
                        // The cache is updated only after the presenter call, so it always holds
                        // the value this handler last sent to the bar.
                        _currentFoodValue = (int)e.CurrentValue;
                    }
                    break;
                case Resource.ResourceType.STAMINA:
                    if (_currentStaminaValue != e.CurrentValue)
                    {
                        HUDBarsPresenter.SetStamina ((int)e.CurrentValue, (int)MonoBehaviourSingleton<StatsManager>.Instance.GetMaxResourceStorage (StatDataModel.EnumStatsType.STAMINA), e.HasAnimation, e.Amount);
                        _currentStaminaValue = (int)e.CurrentValue;
                    }
                    break;
                case Resource.ResourceType.COINS:
                    HUDBarsPresenter.SetCoins (e.CurrentValue, e.Amount);
                    break;
                case Resource.ResourceType.LEVEL:
                    HUDBarsPresenter.SetLevel (e.CurrentValue);
                    break;
            }
        }
        #endregion

        #region UI Listeners
        /// <summary>
        /// Calling UnregisterEvents first lets this method run more than once without attaching the
        /// presenter handlers twice. Seven presenter events and six event-manager listeners are
        /// wired here, and UnregisterEvents removes exactly the same set.
        /// </summary>
        public void RegisterEvents ()
        {
            UnregisterEvents ();
            HUDBarsPresenter.CoinsClicked += OnCoinsButtonClicked;
            HUDBarsPresenter.FoodShopClicked += OnFoodShopClicked;
            HUDBarsPresenter.StaminaShopClicked += OnStaminaShopClicked;
            HUDBarsPresenter.FoodButtonTooltipClicked += OnFoodButtonTooltipClicked;
            HUDBarsPresenter.WeightButtonTooltipClicked += OnWeightButtonTooltipClicked;
            HUDBarsPresenter.XPButtonTooltipClicked += OnXPButtonTooltipClicked;
            HUDBarsPresenter.StaminaButtonTooltipClicked += OnStaminaButtonTooltipClicked;

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ResourcesEvent>(OnResourceUpdate);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.LevelUpEvent>(OnLevelUp);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.XPUpdateEvent>(OnXPUpdate);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.WeightUpdateEvent>(OnWeightUpdate);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.MetricSystemChanged>(OnMetricSystemChanged);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ChangeNewState>(OnGameStateChanged);

        }

        public void UnregisterEvents ()
        {
            HUDBarsPresenter.CoinsClicked -= OnCoinsButtonClicked;
            HUDBarsPresenter.FoodShopClicked -= OnFoodShopClicked;
            HUDBarsPresenter.StaminaShopClicked -= OnStaminaShopClicked;
            HUDBarsPresenter.FoodButtonTooltipClicked -= OnFoodButtonTooltipClicked;
            HUDBarsPresenter.WeightButtonTooltipClicked -= OnWeightButtonTooltipClicked;
            HUDBarsPresenter.XPButtonTooltipClicked -= OnXPButtonTooltipClicked;
            HUDBarsPresenter.StaminaButtonTooltipClicked -= OnStaminaButtonTooltipClicked;

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ResourcesEvent>(OnResourceUpdate);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.LevelUpEvent>(OnLevelUp);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.XPUpdateEvent>(OnXPUpdate);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.WeightUpdateEvent>(OnWeightUpdate);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.MetricSystemChanged>(OnMetricSystemChanged);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ChangeNewState>(OnGameStateChanged);
        }

        /// <summary>
        /// Each show and hide override runs the base controller step first, then the matching
        /// presenter call.
        /// </summary>
        public override void Show()
        {
            base.Show();
            HUDBarsPresenter.Show();
        }

        public override void ShowWithoutTransition()
        {
            base.ShowWithoutTransition();
            HUDBarsPresenter.ShowWithoutTransition();
        }

        public override void Hide()
        {
            base.Hide();
            HUDBarsPresenter.Hide();
        }

        public override void HideWithoutTransition()
        {
            base.HideWithoutTransition();
            HUDBarsPresenter.HideWithoutTransition();
        }

        public void Kill()
        {
            // Listeners are removed first, so no later game event or click reaches a presenter
            // whose GameObject is being destroyed. The HUDBarsPresenter reference itself is not
            // cleared.
            UnregisterEvents();

            // Skips the destroy when there is no presenter or its GameObject is already gone,
            // which Unity's overloaded null comparison reports as null.
            if (HUDBarsPresenter != null && HUDBarsPresenter.gameObject != null)
            {
                NGUITools.Destroy(HUDBarsPresenter.gameObject);
            }
        }

        #endregion

        #region Listeners 

        public void OnCoinsButtonClicked (object sender, System.EventArgs e)
        {
            MonoBehaviourSingleton<GUIManager>.Instance.ActivePopupShop (true, EShopState.Coins);
        }

        public void OnFoodShopClicked (object sender, System.EventArgs e)
        {
            MonoBehaviourSingleton<GUIManager>.Instance.ActivePopupShop (true, EShopState.Food);
        }

        /// <summary>
        /// Branches on whether the player is in a gym activity. In the gym, a bought stamina item
        /// is used at once: one "staminarefill" powerup leaves the inventory and its effects are
        /// applied with factor 1, and with none bought nothing happens. Elsewhere, a bought item
        /// opens the inventory on Powerups, and without one the shop opens on Powerups.
        /// </summary>
        public void OnStaminaShopClicked (object sender, System.EventArgs e)
        {
            bool isItemBought = MonoBehaviourSingleton<InventoryManager>.Instance.HasBoughtStamina ();

            if (MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
            {
                if (isItemBought)
                {
                    PowerupDataModel staminaPowerup = MonoBehaviourSingleton<PowerupItemsManager>.Instance.GetPowerupByType("staminarefill");
                    MonoBehaviourSingleton<InventoryManager>.Instance.RemoveItemFromInventory (staminaPowerup, 1);
                    staminaPowerup.ApplyEffects (1f);
                }
            }
            else
            {
                if (isItemBought)
                {
                    // A tap while the inventory is already open is ignored. Otherwise the
                    // game-state and activity HUDs are hidden before the inventory opens.
                    if (!MonoBehaviourSingleton<GUIManager>.Instance.IsInventoryShown ())
                    {
                        MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(false, EGameState.Bedroom);
                        MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDActivities(false);
                        MonoBehaviourSingleton<GUIManager>.Instance.ActivateInventory(true, EInventoryState.Powerups);
                    }
                }
                else
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.ActivePopupShop(true, EShopState.Powerups);
                }
            }
        }

        public void OnFoodButtonTooltipClicked (object sender, System.EventArgs e)
        {
            
        }

        public void OnWeightButtonTooltipClicked (object sender, System.EventArgs e)
        {
        }

        public void OnXPButtonTooltipClicked (object sender, System.EventArgs e)
        {
            // The same popup instance from the constructor is reused on every tap.
            _popupStatsViewController.ShowView();
        }

        public void OnStaminaButtonTooltipClicked (object sender, System.EventArgs e)
        {
        }
        #endregion 

        #region Events Listeners
        /// <summary>
        /// Pushes the new level, then redraws both resource bars with no animation and a zero
        /// amount. The cached _currentStaminaValue and _currentFoodValue are left unchanged.
        /// </summary>
        void OnLevelUp (GameEvents.LevelUpEvent e)
        {

            HUDBarsPresenter.SetLevel (e.Level);
            // The new level's maximums are in place: both bars show them now.
            StatsManager stats = MonoBehaviourSingleton<StatsManager>.Instance;
            HUDBarsPresenter.SetStamina ((int)stats.GetCurrentResource (StatDataModel.EnumStatsType.STAMINA), (int)stats.GetMaxResourceStorage (StatDataModel.EnumStatsType.STAMINA), false, 0f);
            HUDBarsPresenter.SetFood ((int)stats.GetCurrentResource (StatDataModel.EnumStatsType.FOOD), (int)stats.GetMaxResourceStorage (StatDataModel.EnumStatsType.FOOD), false, 0f);

        }

        /// <summary>
        /// The percent is read from PlayerManager, not from the event, and a negative value skips
        /// the update. After SetXP, a percent at or below the previous one also calls ResetXp. For
        /// example, 0.9 followed by 0.15 resets the bar, and so does 0.4 followed by 0.4.
        /// </summary>
        void OnXPUpdate (GameEvents.XPUpdateEvent e)
        {			
            if (MonoBehaviourSingleton<PlayerManager>.Instance.XpPercent >= 0f)
            {
                float currentXpPercent = MonoBehaviourSingleton<PlayerManager>.Instance.XpPercent;

                HUDBarsPresenter.SetXP (currentXpPercent, e.Delay);

                if (currentXpPercent <= _lastXpPercent)
                {
                    HUDBarsPresenter.ResetXp();
                }
                _lastXpPercent = currentXpPercent;
            }
        }

        /// <summary>
        /// Only the delay comes from the event. Weight and percent are read from FitnessManager,
        /// and a negative percent leaves the bar untouched.
        /// </summary>
        void OnWeightUpdate (GameEvents.WeightUpdateEvent e)
        {
            float percent = MonoBehaviourSingleton<FitnessManager>.Instance.WeightPercent;

            if (percent >= 0f)
            {
                HUDBarsPresenter.SetWeight (MonoBehaviourSingleton<FitnessManager>.Instance.UnitAdaptedWeight, percent, e.Delay);
            }
        }

        void OnMetricSystemChanged (GameEvents.MetricSystemChanged e)
        {
            // Redraws the weight in the new unit at once, with zero delay. Unlike OnWeightUpdate,
            // it does not skip a negative percent.
            HUDBarsPresenter.SetWeight (MonoBehaviourSingleton<FitnessManager>.Instance.UnitAdaptedWeight, MonoBehaviourSingleton<FitnessManager>.Instance.WeightPercent, 0f);
        }

        void OnGameStateChanged (GameEvents.ChangeNewState changeState)
        {
            // Exact type match: the stamina timer shows only while the new state is GameStateSleep
            // itself, not a subclass of it.
            if (changeState.newState.GetType () == typeof(GameStateSleep))
            {
                HUDBarsPresenter.ShowStaminaTime (true);
            }
            else
            {
                HUDBarsPresenter.ShowStaminaTime (false);
            }
        }

        #endregion

        public void CollectEffect(Resource.ResourceType type)
        {
            HUDBarsPresenter.CollectEffect(type);
        }

        /// <summary>
        /// Maps a button type to the presenter's GameObject for it. Any type not listed returns
        /// null, so callers must handle null.
        /// </summary>
        public override GameObject GetButtonElement (UIButtonType type)
        {
            switch (type)
            {
                case UIButtonType.PlayerBar:
                    return HUDBarsPresenter.PlayerBarFake.gameObject;
                case UIButtonType.WeightBar:
                    return HUDBarsPresenter.WeightIcon.gameObject;
                case UIButtonType.XPBar:
                    return HUDBarsPresenter.XpIcon.gameObject;
                case UIButtonType.StaminaProgressBar:
                    return HUDBarsPresenter.StaminaProgressBar.gameObject;
                case UIButtonType.FoodProgressBar:
                    return HUDBarsPresenter.FoodProgressBar.gameObject;
                case UIButtonType.CoinsBar:
                    return HUDBarsPresenter.CoinsButton.gameObject;
            }

            return null;
        }

        public void ShowWalletCoinsButton()
        {
            HUDBarsPresenter.ShowCoinsButton();
        }

        public void HideWalletCoinsButton()
        {
            HUDBarsPresenter.HideCoinsButton();
        }
    }
}
