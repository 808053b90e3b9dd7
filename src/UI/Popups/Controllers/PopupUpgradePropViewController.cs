/*
 * Drives one popup for either a food item or an activity prop. The constructor's isFood flag picks
 * which view path is loaded, while SetProp or SetActivity chooses what ShowView puts in it. A food
 * model wins whenever one is set; otherwise an activity and its prop are shown, and with neither
 * set only the unlock button is wired. Clicking unlock closes the popup and plays a button sound.
 */
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
	public class PopupUpgradePropViewController : PopupViewController
	{
		public PopupUpgradePropViewPresenter PopupUpgradePropView;
		/// <summary>
		/// The three models are never cleared, so once SetProp stores a non-null food item, later
		/// shows use the food branch even after SetActivity.
		/// </summary>
		FoodItemDataModel _itemDataModel;
		PropDataModel _propDataModel;
		ActivityDataModel _activityDataModel;

		/// <summary>
		/// For example, Create(true) loads KPopupUpgradeFoodView and Create(false) loads
		/// KPopupUpgradePropView.
		/// </summary>
		public PopupUpgradePropViewController(bool isFood) : base(isFood ? UIPaths.KPopupUpgradeFoodView :  UIPaths.KPopupUpgradePropView, GUIManager.CameraType.TopHUDCamera, true)
		{
		}

		public static PopupUpgradePropViewController Create(bool isFood)
		{
			return new PopupUpgradePropViewController(isFood);
		}

		public override void ShowView(System.Action endAnimationCallback = null)
		{
			base.ShowView(endAnimationCallback);
			MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Popup new screen");
			PopupUpgradePropView = (PopupUpgradePropViewPresenter)PopupViewPresenter;
			if(_itemDataModel != null)
			{
				PopupUpgradePropView.SetButtons("Shop/Food/" + _itemDataModel.ShopPrefabName, _itemDataModel.DisplayName, _itemDataModel.Description, _itemDataModel.PlayerLevel, _itemDataModel.GetFoodCoins());
				PopupUpgradePropView.SetFood(_itemDataModel);
				PopupUpgradePropView.TitleLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$buttons.unlock.text");
			}
			else if(_activityDataModel != null)
			{
              	// The activity branch also needs _propDataModel, which SetActivity supplies
              	// together with the activity. The price comes from ActivityManager for this
              	// activity and prop.
              	var coins = MonoBehaviourSingleton<ActivityManager>.Instance.GetCoinsActivityCPL(_activityDataModel.ItemId, _propDataModel);
              	PopupUpgradePropView.SetButtons("Shop/Activities/" + _propDataModel.PrefabName, _propDataModel.DescriptionStats, _propDataModel.Description, _propDataModel.PlayerLevel, coins);
              	// The dummy is shown at half scale, the same on every show of the same presenter.
              	PopupUpgradePropView.PropDummy.transform.localScale = UnityEngine.Vector3.one * 0.5f;

              	// A prop at level 1 is titled as an unlock; any other level is titled as an
              	// upgrade.
              	if(_propDataModel.Level == 1)
              	{
              		PopupUpgradePropView.TitleLabel.text =  MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$buttons.unlock.text");
              	}
              	else
              	{
					PopupUpgradePropView.TitleLabel.text =  MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$buttons.upgrade.text");
				}
			}
			PopupUpgradePropView.UnlockButtonButtonClicked += OnUnlockButtonButtonClicked;
		}

		public override void HideView(System.Action endAnimationCallback = null)
		{
			base.HideView(endAnimationCallback);
			PopupUpgradePropView.UnlockButtonButtonClicked -= OnUnlockButtonButtonClicked;
		}

		public void SetProp(FoodItemDataModel itemDataModel)
		{
			_itemDataModel = itemDataModel;
		}

		public void SetActivity(ActivityDataModel activityDataModel, PropDataModel propDataModel)
		{
			_activityDataModel = activityDataModel;
			_propDataModel = propDataModel;
		}

		private void OnUnlockButtonButtonClicked(object sender, System.EventArgs e)
		{
			HideView();
			MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/PopUp Button");
		}
	}
}
