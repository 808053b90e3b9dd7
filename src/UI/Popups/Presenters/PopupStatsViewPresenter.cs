/*
 * Fills the stats popup's labels from plain values the caller passes, and turns a click on its
 * share button into the popup's own ShareButtonClicked event. Neither setter reads the other's
 * data, so SetXP and SetButtons can be called in any order, and each call only overwrites the
 * labels it touches.
 */
using System;
using UI.Presenters;
using Utils;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The stats popup: level and XP, the body stats, the weight lost and the activities' totals, with a
	/// Share button.
	/// </summary>
	public class PopupStatsViewPresenter : PopupViewPresenter
	{
		public UILabel LevelLabel;
		public RadialProgressBarViewPresenter XpRadialProgressBar;
		public UILabel NameLabel;
		public UILabel RankLabel;
		public UILabel FatLabel;
		public UILabel ThinLabel;
		public UILabel MuscleLabel;
		public UILabel WeightLostLabel;
		public UILabel RepsLabel;
		public UILabel SkipsLabel;
		public UILabel PunchesLabel;
		public UILabel DistanceLabel;
		public UILabel TimePlayedLabel;
		public ButtonViewPresenter ShareButton;

		public event EventHandler ShareButtonClicked;

		void Awake()
		{
			// Subscribed once in Awake, so ShareButtonClicked can fire only after Awake has run,
			// and a click raises it exactly once.
			ShareButton.ButtonClicked += OnShareButtonClicked;
		}

		public void SetXP(uint level, float xpPercent)
		{
			LevelLabel.text = level.ToString();
			XpRadialProgressBar.SetValue(xpPercent);
		}

		public void SetButtons(string playerName, string rank, int fat, int thin, int muscle, float weightLost, int repsMade, int ropeSkipped, int punchesThrown, float distanceWalked, int timePlayed)
		{
			NameLabel.text = playerName;
			RankLabel.text = rank;
			FatLabel.text = fat.ToString();
			ThinLabel.text = thin.ToString();
			MuscleLabel.text = muscle.ToString();
			// One decimal place, for example 3.14 gives "3.1" and 0 gives "0.0"; the distance
			// label below uses the same format.
			WeightLostLabel.text = weightLost.ToString("0.0");
			RepsLabel.text = repsMade.ToString();
			SkipsLabel.text = ropeSkipped.ToString();
			PunchesLabel.text = punchesThrown.ToString();
			DistanceLabel.text = distanceWalked.ToString("0.0");
			TimePlayedLabel.text = TimeUtils.FormatTime(timePlayed);
		}

		private void OnShareButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (ShareButtonClicked != null)
			{
				// The sender is this popup rather than the button, and the args are empty, so
				// handlers learn nothing about the click beyond the fact that it happened.
				ShareButtonClicked(this, EventArgs.Empty);
			}
		}
	}
}
