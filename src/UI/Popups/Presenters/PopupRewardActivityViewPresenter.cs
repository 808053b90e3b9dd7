using System;
using System.Collections;
using UI.Popups.Controllers;
using UnityEngine;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The end of an activity: the rating's art and the coins won counting up. It raises
	/// AnimationFinished once shown for the "ActivityPopups" setting RewardSeconds.
	/// </summary>
	public class PopupRewardActivityViewPresenter : PopupViewPresenter
	{
		public UISprite RatingSprite;
		public UILabelValueIncreaser CoinsLabel;

		public event EventHandler AnimationFinished;

		public void SetText(PopupRewardActivityViewController.RewardType rewardType, int coins)
		{
			RatingSprite.spriteName = rewardType.ToString();
			CoinsLabel.Init(0);
			CoinsLabel.Value = coins;
		}

		void Awake()
		{
			// No exit: closed early, the animation would never finish and the activity never end.
			ExitButton.HideWithoutTransition();
		}

		public override void Show(Action endAnimationCallback = null)
		{
			base.Show(endAnimationCallback);
			// Shown again while animating, it starts over, so the end is raised once.
			StopAllCoroutines();
			StartCoroutine(Animate());
		}

		private IEnumerator Animate()
		{
			yield return new WaitForSeconds(SettingsGlobalsManager.Instance.GetSettings("ActivityPopups").GetProperty<float>("RewardSeconds"));
			if (AnimationFinished != null)
			{
				AnimationFinished(this, EventArgs.Empty);
			}
		}
	}
}
