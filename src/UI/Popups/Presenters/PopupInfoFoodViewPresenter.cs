/*
 * Fills an item-info popup with a swinging 3D prop, a localized name, and a description built from
 * food or power-up stats, using NGUI color tags in the label text. SetButtons sets the model,
 * title, name and description. SetFood and SetPowerup overwrite the description label, so they
 * must run after SetButtons for their text to remain. Hide discards the model, and SetButtons also
 * discards any model left from a previous fill.
 */
using UnityEngine;
namespace UI.Popups.Presenters
{
    public class PopupInfoFoodViewPresenter: PopupViewPresenter 
    {

		public UILabel PropDescriptionLabel;
		public UILabel PropNameLabel;
        public GameObject PropDummy;

		GameObject _modelObject;
		TweenRotation _propDummyRotation;

		public void SetButtons(string modelPath, string propName, string propDescription)
		{
            // The swing angle comes from the Food property of the ShopOscilationAngle settings;
            // for 20 the tween runs from Y = -20 to Y = 20, with X and Z kept.
            SettingsGlobalsDataModel oscAngleModel = SettingsGlobalsManager.Instance.GetSettings("ShopOscilationAngle");
            float oscAngle = oscAngleModel.GetProperty<float>("Food");

			_propDummyRotation = PropDummy.GetComponent<TweenRotation>();
            _propDummyRotation.from = new Vector3(_propDummyRotation.from.x, -oscAngle, _propDummyRotation.from.z);
            _propDummyRotation.to = new Vector3(_propDummyRotation.from.x, oscAngle, _propDummyRotation.from.z);

			// Hiding the old model first keeps one model under the prop when SetButtons is called
			// repeatedly.
			if (_modelObject != null)
			{
				HideObject(_modelObject);
				_modelObject = null;
			}

			_modelObject = Create3dModel(modelPath, PropDummy);
			ShowObject(_modelObject);

			// Name and description keys are passed without the leading '$', which is added here
			// before lookup.
			TitleLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$buttons.upgrade.text");
			PropNameLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$" + propName);
			PropDescriptionLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$" + propDescription);
		}

		public void SetFood(FoodItemDataModel foodItemDataModel){

			// Stays empty for a food type other than the three handled, so the line then shows
			// only the heading.
			string foodTypeWord = string.Empty;

			if ( foodItemDataModel.EFoodType == FoodItemDataModel.EnumFoodType.FAST )
			{
				// Each type word is wrapped in a hex color tag and closed with [-], the NGUI
				// markup that returns to the previous color.
				foodTypeWord = "[FF0707FF]"+LocalizationManager.Instance.GetLocalizedEntry("$shop.food.fast.text")+"[-]";
			}
            else if (foodItemDataModel.EFoodType == FoodItemDataModel.EnumFoodType.NORMAL)
            {
                foodTypeWord = "[FE6327FF]" + LocalizationManager.Instance.GetLocalizedEntry("$shop.food.normal.text") + "[-]";
            }
            else if (foodItemDataModel.EFoodType == FoodItemDataModel.EnumFoodType.HEALTHY)
            {
                foodTypeWord = "[448400FF]" + LocalizationManager.Instance.GetLocalizedEntry("$shop.food.healthy.text") + "[-]";
            }

            PropDescriptionLabel.text = "[5B4D41FF]" + LocalizationManager.Instance.GetLocalizedEntry("$stat.foodtype.text") + "[-]";
			PropDescriptionLabel.text += " "+ foodTypeWord;
			PropDescriptionLabel.text += "\n";
			// The color tag opened here covers all stat lines that follow and is closed by the
			// final [-].
			PropDescriptionLabel.text += "[5B4D41FF]";

			// Fat is held as a fraction and shown times 100, so 0.25 formats as 25. A stat that is
			// zero or negative is skipped entirely.
			if (foodItemDataModel.Fat > 0)
			{
				PropDescriptionLabel.text += string.Format(LocalizationManager.Instance.GetLocalizedEntry("$stat.fat.text"), foodItemDataModel.Fat * 100);
				PropDescriptionLabel.text += "\n";
			}

			if (foodItemDataModel.Food > 0)
			{
				PropDescriptionLabel.text += string.Format(LocalizationManager.Instance.GetLocalizedEntry("$stat.hunger.fill.text"), foodItemDataModel.Food);
				PropDescriptionLabel.text += "\n";
			}

			PropDescriptionLabel.text += "[-]";
		}

		public void SetPowerup(PowerupDataModel powerupItemDataModel){
            // Left empty for a power-up type outside the four handled, as in SetFood.
            string powerupType = string.Empty;

            if (powerupItemDataModel.EPowerupType == PowerupDataModel.EnumPowerupType.StaminaRefill)
            {
                powerupType = "[FF0707FF]" + LocalizationManager.Instance.GetLocalizedEntry("$shop.powerup.stamina.refill.text") + "[-]";
            }
            else if (powerupItemDataModel.EPowerupType == PowerupDataModel.EnumPowerupType.HungerRefill)
            {
                powerupType = "[FE6327FF]" + LocalizationManager.Instance.GetLocalizedEntry("$shop.powerup.hunger.refill.text") + "[-]";
            }
            else if (powerupItemDataModel.EPowerupType == PowerupDataModel.EnumPowerupType.NoWeightGain)
            {
                powerupType = "[448400FF]" + LocalizationManager.Instance.GetLocalizedEntry("$shop.powerup.noweightgainl.text") + "[-]";
            }
            else if (powerupItemDataModel.EPowerupType == PowerupDataModel.EnumPowerupType.DoubleWeightLoss)
            {
                powerupType = "[448400FF]" + LocalizationManager.Instance.GetLocalizedEntry("$shop.powerup.doubleweigthloss.text") + "[-]";
            }

            // Uses the same heading key as SetFood.
            PropDescriptionLabel.text = "[5B4D41FF]" + LocalizationManager.Instance.GetLocalizedEntry("$stat.foodtype.text") + "[-]";
			PropDescriptionLabel.text += " " + powerupType;
			PropDescriptionLabel.text += "\n";
			PropDescriptionLabel.text += "[5B4D41FF]";
			// The amount line is always written, even when the amount is zero.
			PropDescriptionLabel.text += string.Format(LocalizationManager.Instance.GetLocalizedEntry("$stat.amount.text"), powerupItemDataModel.PowerupAmount);
			PropDescriptionLabel.text += "\n";

			// An effect time of 0 omits the line, -1 shows an infinity sign, and any other value
			// is formatted by TimeUtils.FormatTime.
			if (powerupItemDataModel.PowerupEffectTime != 0)
			{
				PropDescriptionLabel.text += string.Format(LocalizationManager.Instance.GetLocalizedEntry("$stat.timeeffect.text"), powerupItemDataModel.PowerupEffectTime == -1 ? "∞" : Utils.TimeUtils.FormatTime(powerupItemDataModel.PowerupEffectTime));
				PropDescriptionLabel.text += "\n";
			}

			PropDescriptionLabel.text += "[-]";
		}

		public override void Hide(System.Action endAnimationCallback)
		{
			base.Hide(endAnimationCallback);

			if (_modelObject != null)
			{
				HideObject(_modelObject);
				_modelObject = null;
			}
		}
	}
}
