/*
 * Reuses rows by index. Refresh walks ChallengeManager's list and writes challenge i into row i,
 * cloning the inactive ChallengeItem template only when the list is longer than the rows built so
 * far. It runs on each Show and on every ChallengesEvaluated event received while shown. A claim
 * click reads the challenge at its row's index at click time, so it claims whatever challenge
 * fills that slot then.
 */
using System;
using System.Collections.Generic;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The challenges list: a row per challenge, made from ChallengeItem, with its description, progress and
	/// reward. A completed challenge's row shows its ClaimButton, which claims the reward. Hiding the popup
	/// raises PopupChallengesClosed.
	/// </summary>
	public class PopupChallengesViewPresenter : PopupViewPresenter
	{
		public GameObject ChallengesList;
		public GameObject ChallengeItem;

		public event EventHandler ClaimButtonClicked;

		/// <summary>
		/// Row i shows challenges[i]. Rows are never removed here, so if the list gets shorter,
		/// rows past its end keep their last contents.
		/// </summary>
		private readonly List<GameObject> _rows = new List<GameObject>();

		void Awake()
		{
			// The template stays hidden so it never shows as a row; each clone is activated in
			// CreateRow.
			ChallengeItem.SetActive(false);
		}

		public override void Show(Action endAnimationCallback = null)
		{
			base.Show(endAnimationCallback);
			Refresh();
			// Removing first keeps a second Show without a Hide from subscribing twice.
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ChallengesEvaluated>(OnChallengesEvaluated);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ChallengesEvaluated>(OnChallengesEvaluated);
		}

		public override void Hide(Action endAnimationCallback = null)
		{
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ChallengesEvaluated>(OnChallengesEvaluated);
			base.Hide(endAnimationCallback);
			// Raised when hiding starts, not after the animation ends.
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.PopupChallengesClosed());
		}

		private void OnChallengesEvaluated(GameEvents.ChallengesEvaluated e)
		{
			Refresh();
		}

		private void Refresh()
		{
			List<Challenge.InProgress> challenges = MonoBehaviourSingleton<ChallengeManager>.Instance.Challenges;
			for (int i = 0; i < challenges.Count; ++i)
			{
				// Since i grows by one from zero, it equals the row count only when this challenge
				// has no row yet, and one row is added.
				if (i == _rows.Count)
				{
					_rows.Add(CreateRow(i));
				}
				Challenge.InProgress challenge = challenges[i];
				GameObject row = _rows[i];
				row.name = challenge.Id;
				Label(row, "DescriptionLabel").text = challenge.Description;
				// The current value is capped at the target, and "0.#" keeps at most one decimal:
				// current 7 of target 5 reads "5/5"; 2.5 of 10 reads "2.5/10".
				Label(row, "ProgressLabel").text = Mathf.Min(challenge.CurrentValue, challenge.TargetValue).ToString("0.#") + "/" + challenge.TargetValue.ToString("0.#");
				Label(row, "RewardLabel").text = challenge.Reward.ToString();
				row.FindChild("ClaimButton").gameObject.SetActive(challenge.Completed);
			}
		}

		private GameObject CreateRow(int idx)
		{
			GameObject row = Instantiate(ChallengeItem, ChallengesList.transform);
			row.SetActive(true);
			// Rows keep their place in the list: a claimed challenge is replaced by its new one.
			row.FindChild("ClaimButton").GetComponent<ButtonViewPresenter>().ButtonClicked += (sender, e) => OnClaimButtonClicked(idx);
			return row;
		}

		private static UILabel Label(GameObject row, string name)
		{
			return row.FindChild(name).GetComponent<UILabel>();
		}

		private void OnClaimButtonClicked(int idx)
		{
			// Claims before the event is raised, so listeners see the state after the claim.
			MonoBehaviourSingleton<ChallengeManager>.Instance.ClaimReward(MonoBehaviourSingleton<ChallengeManager>.Instance.Challenges[idx]);
			if (ClaimButtonClicked != null)
			{
				ClaimButtonClicked(this, EventArgs.Empty);
			}
		}
	}
}
