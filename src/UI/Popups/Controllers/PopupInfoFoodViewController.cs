/*
 * Shows an info popup for a shop item. SetProp picks the item and the prefab folder to use, and
 * SetFood and SetPowerup optionally add type-specific details. ShowView builds the prefab path,
 * fills in the name, description and a localized title, then passes whichever details are set.
 * HideView clears the food and powerup models but keeps the shop item and flags, so a later show
 * reuses them unless SetProp is called again.
 */
using System;
using UnityEngine;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupInfoFoodViewController : PopupViewController
    {
        public PopupInfoFoodViewPresenter PopupInfoFoodView;

        private ShopItemDataModel _shopItemDataModel;
        private FoodItemDataModel _foodItemDataModel;
        private PowerupDataModel _powerupDataModel;
        private bool _isFood;
        private bool _isSpecialPack;

        public PopupInfoFoodViewController() : base(UIPaths.KPopupInfoFoodView, GUIManager.CameraType.TopHUDCamera, true) { }

        public static PopupInfoFoodViewController Create()
        {
            return new PopupInfoFoodViewController();
        }

        public override void ShowView(System.Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupInfoFoodView = (PopupInfoFoodViewPresenter)PopupViewPresenter;
            // With no shop item set, the popup opens with the presenter's content unchanged.
            if (_shopItemDataModel != null)
            {
                var prefabFolder = "";

                // Special pack takes precedence over isFood. For example, isSpecialPack false,
                // isFood true and prefab "Apple" give "Shop/Food/Apple".
                if (_isSpecialPack)
                    prefabFolder = "Shop/SpecialPack/";
                else
                    prefabFolder = _isFood ? "Shop/Food/" : "Shop/Powerup/";

                PopupInfoFoodView.SetButtons(prefabFolder + _shopItemDataModel.ShopPrefabName, _shopItemDataModel.DisplayName, _shopItemDataModel.Description);
                // The "$" prefix makes this a tag lookup in the current language.
                PopupInfoFoodView.TitleLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$buttons.info.text");
                if (_foodItemDataModel != null)
                    PopupInfoFoodView.SetFood(_foodItemDataModel);
                if (_powerupDataModel != null)
                    PopupInfoFoodView.SetPowerup(_powerupDataModel);
            }
        }
        public override void HideView(System.Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            // Cleared so that details from one item do not carry over to the next item shown.
            _foodItemDataModel = null;
            _powerupDataModel = null;			
        }

        public void SetProp(ShopItemDataModel shopItemDataModel, bool isSpecialPack, bool isFood)
        {
            _shopItemDataModel = shopItemDataModel;
            _isFood = isFood;
            _isSpecialPack = isSpecialPack;
        }

        public void SetFood(FoodItemDataModel foodDataModel)
        {
            _foodItemDataModel = foodDataModel;
        }

        public void SetPowerup(PowerupDataModel powerupDataModel)
        {
            _powerupDataModel = powerupDataModel;
        }
    }
}
