// Stand-in for UnityEngine.AudioSource and AudioClip: nothing is heard, but a playing source keeps time and stops at the end of its clip.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A placeholder clip lasts one second.</summary>
	public class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
	}

	/// <summary>Time runs on the unscaled clock, as audio ignores Time.timeScale.</summary>
	public class AudioSource : Behaviour, IEngineState
	{
		private bool _playing;
		private float _startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		private float Elapsed { get { return Time.unscaledTime - _startedAt; } }

		public bool isPlaying
		{
			get
			{
				if (!_playing || clip == null) return false;
				if (!loop && Elapsed >= clip.length) _playing = false;
				return _playing;
			}
		}

		public void Play()
		{
			if (clip == null) return;
			_playing = true;
			_startedAt = Time.unscaledTime;
		}
		public void Stop() { _playing = false; }

		public void CopyStateFrom(Component source, Dictionary<Object, Object> map)
		{
			var s = (AudioSource)source;
			clip = s.clip;
			volume = s.volume;
			loop = s.loop;
			mute = s.mute;
		}
	}
}
