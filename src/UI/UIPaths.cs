/*
 * Holds the prefab paths of the screens as constants, grouped by folder: GUI/HUD for the HUD
 * views, GUI/Popups for the popups, GUI/Shop and GUI/Inventory for the item views. The paths carry
 * no file extension. Combine joins a folder and a name into one such path.
 */
namespace UI
{
	/// <summary>
	/// Resource paths of the screens' prefabs.
	/// </summary>
	public static class UIPaths
	{
		// HUDs
		public const string KHUDActivitiesView = "GUI/HUD/HUDActivitiesView";
		/// <summary>
		/// Except for HUDFadeInOutView, each constant is its path's last part with a K prefix.
		/// </summary>
		public const string KHUDBubblesView = "GUI/HUD/HUDBubblesView";
		public const string KHUDConfigSocialView = "GUI/HUD/HUDConfigSocialView";
		public const string HUDFadeInOutView = "GUI/HUD/HUDFadeInOutView";
		public const string KHUDGameStatesView = "GUI/HUD/HUDGameStatesView";
		public const string KHUDPowerupEffectsView = "GUI/HUD/HUDPowerupEffectsView";
		public const string KHUDSelfieTutorialView = "GUI/HUD/HUDSelfieTutorialView";
		public const string KHUDSplashScreenView = "GUI/HUD/HUDSplashScreenView";
		/// <summary>
		/// The constant's name does not match its path; the prefab is HUDStatsBarsView.
		/// </summary>
		public const string KHUDStatsPrefab = "GUI/HUD/HUDStatsBarsView";
		public const string KHUDThinkingBubblesView = "GUI/HUD/HUDThinkingBubblesView";
		public const string KHUDTreadmillView = "GUI/HUD/HUDTreadmillView";

		// Popups
		public const string KPopupChallengesView = "GUI/Popups/PopupChallengesView";
		/// <summary>
		/// Popup paths are kept in alphabetical order, as the HUD ones are.
		/// </summary>
		public const string KPopupChangeLanguageView = "GUI/Popups/PopupChangeLanguageView";
		public const string KPopupCountdownView = "GUI/Popups/PopupCountdownView";
		public const string KPopupDailySaleView = "GUI/Popups/PopupDailySaleView";
		public const string KPopupFreeGiftView = "GUI/Popups/PopupFreeGiftView";
		public const string KPopupInfoFoodView = "GUI/Popups/PopupInfoFoodView";
		public const string KPopupInventoryView = "GUI/Popups/PopupInventoryView";
		public const string KPopupLevelUpView = "GUI/Popups/PopupLevelUpView";
		public const string KPopupLoginView = "GUI/Popups/PopupLoginView";
		public const string KPopupNoCoinsView = "GUI/Popups/PopupNoCoinsView";
		public const string KPopupPassiveIncentiveView = "GUI/Popups/PopupPassiveIncentiveView";
		public const string KPopupPurchaseProgressView = "GUI/Popups/PopupPurchaseProgressView";
		public const string KPopupRateUsView = "GUI/Popups/PopupRateUsView";
		public const string KPopupRealLifeExerciseView = "GUI/Popups/PopupRealLifeExerciseView";
		public const string KPopupRewardActivityView = "GUI/Popups/PopupRewardActivityView";
		public const string KPopupSelfieShareView = "GUI/Popups/PopupSelfieShareView";
		public const string KPopupSelfieView = "GUI/Popups/PopupSelfieView";
		public const string KPopupSettingsView = "GUI/Popups/PopupSettingsView";
		public const string KPopupShopView = "GUI/Popups/PopupShopView";
		public const string KPopupStatsShareView = "GUI/Popups/PopupStatsShareView";
		public const string KPopupStatsView = "GUI/Popups/PopupStatsView";
		public const string KPopupUnlockActivityView = "GUI/Popups/PopupUnlockActivityView";
		public const string KPopupUpgradeActivityView = "GUI/Popups/PopupUpgradeActivityView";
		public const string KPopupUpgradeFoodView = "GUI/Popups/PopupUpgradeFoodView";
		public const string KPopupUpgradePropView = "GUI/Popups/PopupUpgradePropView";

		// Shop and inventory items
		public const string KShopCoinsView = "GUI/Shop/ShopCoinsView";
		/// <summary>
		/// Shop views sit under GUI/Shop. The inventory views below sit under GUI/Inventory, not
		/// under the shop folder.
		/// </summary>
		public const string KShopDrinkView = "GUI/Shop/ShopDrinkView";
		public const string KShopFoodView = "GUI/Shop/ShopFoodView";
		public const string KShopPowerupView = "GUI/Shop/ShopPowerupView";
		public const string KShopSpecialPackView = "GUI/Shop/ShopSpecialPackView";
		public const string KShopWardrobeView = "GUI/Shop/ShopWardrobeView";
		public const string KInventoryDrinkView = "GUI/Inventory/InventoryDrinkView";
		public const string KInventoryFoodView = "GUI/Inventory/InventoryFoodView";
		public const string KInventoryOpenShopView = "GUI/Inventory/InventoryOpenShopView";
		public const string KInventoryPowerupView = "GUI/Inventory/InventoryPowerupView";

		/// <summary>
		/// All slashes at the folder's end and at the name's start are trimmed before exactly one
		/// slash is put between them, e.g. "GUI/HUD/" and "/HUDBubblesView" give
		/// "GUI/HUD/HUDBubblesView". An empty name leaves a trailing slash. A null folder or name
		/// throws NullReferenceException.
		/// </summary>
		public static string Combine(string folder, string name)
		{
			return folder.TrimEnd('/') + "/" + name.TrimStart('/');
		}
	}
}
