// Stand-in for the ad network's SDK: no ad is fetched; an interstitial shows and closes, a rewarded video is watched to the end, each answered on a later frame.
using System;
using System.Collections;
using UnityEngine;

namespace Ads
{
	public static class AdNetwork
	{
		/// <summary>Shows a full-screen ad; closed is called when it is closed.</summary>
		public static void ShowInterstitial(string placement, Action closed)
		{
			Debug.LogFormat("[AdNetwork] interstitial {0} shown", placement);
			AdPlayer.Later(() =>
			{
				Debug.LogFormat("[AdNetwork] interstitial {0} closed", placement);
				if (closed != null) closed();
			});
		}

		/// <summary>Plays a rewarded video; finished tells whether it was watched to the end.</summary>
		public static void ShowRewardedVideo(string placement, Action<bool> finished)
		{
			Debug.LogFormat("[AdNetwork] rewarded video {0} playing", placement);
			AdPlayer.Later(() =>
			{
				Debug.LogFormat("[AdNetwork] rewarded video {0} watched to the end", placement);
				if (finished != null) finished(true);
			});
		}
	}

	/// <summary>The object the ads answer through; a fresh game (after PlayerLoop.Reset) gets a fresh one.</summary>
	internal class AdPlayer : MonoBehaviour
	{
		private static AdPlayer _current;

		internal static void Later(Action answer)
		{
			if (_current == null)
			{
				var go = new GameObject("AdNetwork");
				DontDestroyOnLoad(go);
				_current = go.AddComponent<AdPlayer>();
			}
			_current.StartCoroutine(NextFrame(answer));
		}

		private static IEnumerator NextFrame(Action answer)
		{
			yield return null;
			answer();
		}
	}
}
