using System.Collections;
using UnityEngine;

namespace UI.Presenters
{
	/// <summary>
	/// A colour over the whole screen: fading in it clears to show the screen, fading out it covers it.
	/// </summary>
	public class HUDFadeInOutViewPresenter : BaseViewPresenter
	{
		private const float FadeTime = 0.5f;

		public UISprite Background;

		/// <summary>
		/// Covers the screen in the colour and clears it again, over time seconds in all.
		/// </summary>
		public void SetFadeInOut(Color color, float time)
		{
			StopAllCoroutines();
			StartCoroutine(FadeOutAndIn(color, time / 2f));
		}

		public void SetFadeIn(Color color)
		{
			Fade(color, 1f, 0f, FadeTime);
		}

		public void SetFadeOut(Color color)
		{
			Fade(color, 0f, 1f, FadeTime);
		}

		private IEnumerator FadeOutAndIn(Color color, float halfTime)
		{
			Fade(color, 0f, 1f, halfTime);
			yield return new WaitForSeconds(halfTime);
			Fade(color, 1f, 0f, halfTime);
		}

		private void Fade(Color color, float from, float to, float time)
		{
			color.a = from;
			Background.color = color;
			TweenAlpha.Begin(Background.gameObject, time, to);
		}
	}
}
