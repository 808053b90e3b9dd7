using System;
using UnityEngine;

/// <summary>
/// One pooled player of SoundManager: plays a clip, with an optional fade-in, and calls back once it has
/// ended, by itself or through Stop.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Sound : MonoBehaviour
{
	public enum Type
	{
		FX,
		UI,
		Music
	}

	private AudioSource _audioSource;
	private Action<Sound> _onEnd;
	private Type _type;
	private float _volume;
	// Volume change per second: above zero while fading in, below zero while fading out.
	private float _fadeSpeed;

	public AudioClip Clip
	{
		get { return _audioSource.clip; }
	}

	public bool IsPlaying
	{
		get { return _onEnd != null && _audioSource.isPlaying; }
	}

	public bool IsUI
	{
		get { return _type == Type.UI; }
	}

	void Awake()
	{
		_audioSource = GetComponent<AudioSource>();
	}

	void Update()
	{
		if (_onEnd == null)
		{
			return;
		}

		if (!_audioSource.isPlaying)
		{
			End();
		}
		else if (_fadeSpeed > 0f)
		{
			_audioSource.volume = Mathf.Min(_volume, _audioSource.volume + _fadeSpeed * Time.unscaledDeltaTime);
			if (_audioSource.volume >= _volume)
			{
				_fadeSpeed = 0f;
			}
		}
		else if (_fadeSpeed < 0f)
		{
			_audioSource.volume = Mathf.Max(0f, _audioSource.volume + _fadeSpeed * Time.unscaledDeltaTime);
			if (_audioSource.volume <= 0f)
			{
				End();
			}
		}
	}

	public void Play(AudioClip clip, Action<Sound> onEnd, float volume, bool loop, float fadeIn, Type type)
	{
		_onEnd = onEnd;
		_type = type;
		_volume = volume;
		_fadeSpeed = fadeIn > 0f ? volume / fadeIn : 0f;

		_audioSource.clip = clip;
		_audioSource.loop = loop;
		_audioSource.volume = fadeIn > 0f ? 0f : volume;
		// A new effect follows the sound setting as the ones already playing do; music has its own setting.
		_audioSource.mute = type == Type.FX && MonoBehaviourSingleton<SoundManager>.Instance.MuteAllExceptUI;
		_audioSource.Play();
	}

	/// <summary>
	/// Fades out over the given seconds, then ends; zero ends at once.
	/// </summary>
	public void Stop(float fadeOut)
	{
		if (_onEnd == null)
		{
			return;
		}

		if (fadeOut <= 0f || _audioSource.volume <= 0f)
		{
			End();
		}
		else
		{
			_fadeSpeed = -_audioSource.volume / fadeOut;
		}
	}

	public void Mute(bool mute)
	{
		_audioSource.mute = mute;
	}

	private void End()
	{
		_audioSource.Stop();
		Action<Sound> onEnd = _onEnd;
		_onEnd = null;
		onEnd(this);
	}
}
