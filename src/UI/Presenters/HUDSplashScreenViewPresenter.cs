using System;
using System.Collections;
using UnityEngine;

namespace UI.Presenters
{
	/// <summary>
	/// The splash shown while the game loads: the version and a loading bar that fills towards the
	/// last step reached.
	/// </summary>
	public class HUDSplashScreenViewPresenter : BaseViewPresenter
	{
		private const float BarFillPerSecond = 1f;
		private const float FadeTime = 0.5f;

		public UISprite Background;
		public UILabel VersionLabel;
		public UISprite LoadingBar;

		private float _barTarget;

		public string VersionText
		{
			set { VersionLabel.text = value; }
		}

		void Awake()
		{
			LoadingBar.fillAmount = 0f;
			LoadingBar.gameObject.SetActive(false);
		}

		void Update()
		{
			LoadingBar.fillAmount = Mathf.MoveTowards(LoadingBar.fillAmount, _barTarget, BarFillPerSecond * Time.deltaTime);
		}

		public void ShowLoadingScreen()
		{
			LoadingBar.gameObject.SetActive(true);
		}

		public void HideLoadingScreen()
		{
			LoadingBar.gameObject.SetActive(false);
		}

		/// <summary>
		/// progress is 0..1; the bar fills towards it over the next frames.
		/// </summary>
		public void UpdateBar(float progress)
		{
			_barTarget = Mathf.Clamp01(progress);
		}

		/// <summary>
		/// Lets the bar finish filling, fades the splash out, deactivates it and then calls onDone.
		/// </summary>
		public void HideSplash(Action onDone)
		{
			StartCoroutine(FadeOut(onDone));
		}

		private IEnumerator FadeOut(Action onDone)
		{
			while (LoadingBar.fillAmount < _barTarget)
			{
				yield return null;
			}
			TweenAlpha.Begin(Background.gameObject, FadeTime, 0f);
			yield return new WaitForSeconds(FadeTime);
			HideWithoutTransition();
			if (onDone != null)
			{
				onDone();
			}
		}
	}
}
