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
		private bool _paused;
		private float _startedAt;
		private float _pausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		private float Elapsed { get { return (_paused ? _pausedAt : Time.unscaledTime) - _startedAt; } }

		public bool isPlaying
		{
			get
			{
				if (!_playing || _paused || clip == null) return false;
				if (!loop && Elapsed >= clip.length) _playing = false;
				return _playing;
			}
		}

		/// <summary>Seconds into the clip.</summary>
		public float time
		{
			get
			{
				if (!_playing || clip == null || clip.length <= 0f) return 0f;
				float t = Elapsed;
				return loop ? t % clip.length : Mathf.Min(t, clip.length);
			}
		}

		public void Play()
		{
			if (clip == null) return;
			_playing = true;
			_paused = false;
			_startedAt = Time.unscaledTime;
		}
		public void Stop() { _playing = false; _paused = false; }
		public void Pause()
		{
			if (!_playing || _paused) return;
			_paused = true;
			_pausedAt = Time.unscaledTime;
		}
		public void UnPause()
		{
			if (!_paused) return;
			_startedAt += Time.unscaledTime - _pausedAt;
			_paused = false;
		}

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
