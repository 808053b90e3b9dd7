// Stand-in for iTween: PunchScale (a scale punch that settles back over its time) and Hash.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Vector3 _startScale;
	private Vector3 _amount;
	private float _time = 1f;
	private float _delay;
	private float _elapsed;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>
	/// Only amount, time and delay are read here; iTween's other keys, such as easetype or
	/// oncomplete, are ignored by this stub.
	/// </summary>
	public static void PunchScale(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween._startScale = target.transform.localScale;
		tween._amount = args.ContainsKey("amount") ? (Vector3)args["amount"] : Vector3.zero;
		if (args.ContainsKey("time")) tween._time = Convert.ToSingle(args["time"]);
		if (args.ContainsKey("delay")) tween._delay = Convert.ToSingle(args["delay"]);
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		float t = (_elapsed - _delay) / Mathf.Max(_time, 0.0001f);
		if (t < 0f) return;
		if (t >= 1f)
		{
			transform.localScale = _startScale;
			Destroy(this);
			return;
		}
		// A damped wobble around the start scale.
		float punch = Mathf.Sin(t * Mathf.PI * 6f) * (1f - t);
		transform.localScale = _startScale + _amount * punch;
	}
}
