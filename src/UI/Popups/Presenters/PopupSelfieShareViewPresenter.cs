/*
 * Prepares the selfie share card. It picks a background for the player's current location, fills
 * the weight, weight-lost and day-count labels, and sets the unit labels to kg or lbs from the
 * player's metric setting.
 */
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
	public class PopupSelfieShareViewPresenter : PopupViewPresenter
	{
		public UITexture BackgroundEnvironment;

		public Texture2D ScreenshotTexture;

		public GameObject ScreenShotTransform;

		public UILabel WeightLabel;

		public UILabel PoundsLostLabel;

		public UILabel DaysLabel;

		public UILabel LostLbsLabelLocalization;

		public UILabel LbsLabelLocalization1;

		public UILabel LbsLabelLocalization2;

		public void SetButtons(float weight, float weightLost, long days)
		{
			// The gym background wins when the player is in the gym state or a gym activity.
			// Otherwise the bedroom or sleep states get the bedroom background, and every other
			// case gets the kitchen.
			if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateGym>() || MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
			{
				BackgroundEnvironment.mainTexture = Resources.Load<Texture>("Background_Gym");
			}
			else
			{
				if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>() || MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
				{
					BackgroundEnvironment.mainTexture = Resources.Load<Texture>("Background_Bedroom");
				}
				else
				{
					BackgroundEnvironment.mainTexture = Resources.Load<Texture>("Background_Kitchen");
				}
			}
			// Casting to int truncates, so 72.9 shows as "72".
			WeightLabel.text = ((int)weight).ToString();
			PoundsLostLabel.text = ((int)weightLost).ToString();
			// NGUI colour markup draws the day count in the given colour, and [-] restores the
			// previous colour before the count goes into the localized sentence.
			string coloredDays = string.Format("[11D9E4FF]{0}[-]", days);
			DaysLabel.text = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$selfiemenu.days.text"), coloredDays);
			string unitText = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$kg.text");
			if (!MonoBehaviourSingleton<PlayerManager>.Instance.IsMetricSystem)
			{
				unitText = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$lbs.text");
			}
			LostLbsLabelLocalization.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$statsmenu.lostweight.text");
			LbsLabelLocalization1.text = unitText;
			LbsLabelLocalization2.text = unitText;
		}
	}
}
