/*
 * Fills the daily real-life activity popup from health data and applies the health bonus when a
 * daily goal is met. The step goal is checked first, and the workout-minute goal only if steps
 * fall short, so one call applies at most one bonus. Every call that meets a goal applies it
 * again. The description states either the weight lost or how far the player is from the goals.
 */
using UI.Presenters;
using Utils;

namespace UI.Popups.Presenters
{
	public class PopupRealLifeExerciseViewPresenter : PopupViewPresenter
	{
		public UILabel CongratulationLabel;

		public UILabel DescriptionLabel;

		public UILabel StepsMadeLabel;

		public UILabel MilesWalkedLabel;

		public UILabel TimeWalkedLabel;

		public void SetButtons()
		{
			SettingsGlobalsDataModel healthDataDailyLimits = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetHealthDataDailyLimits();
			bool bonusEarned = false;
			float weightLoss = 0f;
			int numberOfSteps = MonoBehaviourSingleton<HealthDataManager>.Instance.NumberOfSteps;
			int workoutMinutes = MonoBehaviourSingleton<HealthDataManager>.Instance.WorkoutMinutes;
			if (numberOfSteps >= healthDataDailyLimits.GetProperty<int>("Steps"))
			{
				bonusEarned = true;
				weightLoss = healthDataDailyLimits.GetProperty<float>("WeightLoss");
				MonoBehaviourSingleton<HealthDataManager>.Instance.ApplyHealthBonuses(weightLoss);
			}
			else if (workoutMinutes >= healthDataDailyLimits.GetProperty<int>("WorkoutMinutes"))
			{
				bonusEarned = true;
				weightLoss = healthDataDailyLimits.GetProperty<float>("WeightLoss");
				MonoBehaviourSingleton<HealthDataManager>.Instance.ApplyHealthBonuses(weightLoss);
			}
			// Alpha 0 hides the congratulation text without deactivating the label.
			CongratulationLabel.alpha = bonusEarned ? 1 : 0;
			StepsMadeLabel.text = numberOfSteps.ToString();
			TimeWalkedLabel.text = TimeUtils.FormatTime(workoutMinutes * 60f);
			bool isMetricSystem = MonoBehaviourSingleton<PlayerManager>.Instance.IsMetricSystem;
			if (bonusEarned)
			{
				// Metric shows weightLoss as it is with the kg text. Otherwise the value is
				// multiplied by about 2.2046 and labelled lbs, so 0.5 becomes "1.1" with F1
				// formatting.
				double shownWeightLoss = weightLoss * (isMetricSystem ? 1.0 : 2.2046198844909668);
				string unitText = isMetricSystem ? MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$kg.text") : MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$lbs.text");
				DescriptionLabel.text = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$realmenu.description.text"), shownWeightLoss.ToString("F1"), unitText, MonoBehaviourSingleton<HealthDataManager>.Instance.TimeStringForBonus());
			}
			else
			{
				// This branch runs only when both counts are under their limits, so both gaps are
				// positive: a 10000-step limit with 7500 steps leaves 2500. The minute limit is
				// read as a float and truncated to whole minutes.
				int stepsLeft = healthDataDailyLimits.GetProperty<int>("Steps") - numberOfSteps;
				int minutesLeft = (int)(healthDataDailyLimits.GetProperty<float>("WorkoutMinutes") - workoutMinutes);
				DescriptionLabel.text = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$realmenu.noreward.text"), stepsLeft, TimeUtils.FormatTime(minutesLeft * 60f));
			}
		}
	}
}
