// Stand-in for NGUI's tweens: UITweener, TweenRotation and TweenAlpha, advanced each frame by the engine stand-in.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;

	private float _factor;
	private float _direction = 1f;

	// NGUI's tweens run on real time, whatever the time scale.
	void Update()
	{
		float delta = Time.unscaledDeltaTime;
		_factor += (duration > 0f ? delta / duration : 1f) * _direction;
		bool finished = false;
		if (style == Style.Loop && _factor > 1f) _factor -= Mathf.Floor(_factor);
		else if (style == Style.PingPong && (_factor > 1f || _factor < 0f))
		{
			_factor = _factor > 1f ? 2f - _factor : -_factor;
			_direction = -_direction;
		}
		else if (style == Style.Once && (_factor > 1f || _factor < 0f))
		{
			_factor = Mathf.Clamp01(_factor);
			finished = true;
		}
		// Finishing only disables the tween here, while NGUI's tweener also runs its onFinished
		// delegates. This stub has no delay, no animation curve and no ignoreTimeScale switch.
		Sample(_factor, finished);
		if (finished) enabled = false;
	}

	public void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.style = Style.Once;
		tween.duration = duration;
		tween._factor = 0f;
		tween._direction = 1f;
		tween.enabled = true;
		return tween;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, factor));
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.alpha : 1f; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.value;
		tween.to = alpha;
		if (duration <= 0f)
		{
			tween.Sample(1f, true);
			tween.enabled = false;
		}
		return tween;
	}
}
