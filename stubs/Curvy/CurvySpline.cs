// Stand-in for Curvy's CurvySpline: a straight-line path through its control points, the children of its object in order.
using UnityEngine;

public class CurvySpline : MonoBehaviour
{
	private Vector3[] Points()
	{
		var points = new Vector3[transform.childCount];
		for (int i = 0; i < points.Length; i++) points[i] = transform.GetChild(i).position;
		return points;
	}

	public float Length
	{
		get
		{
			Vector3[] p = Points();
			float length = 0f;
			for (int i = 1; i < p.Length; i++) length += Vector3.Distance(p[i - 1], p[i]);
			return length;
		}
	}

	/// <summary>The point at fraction tf (0 to 1) of the length.</summary>
	public Vector3 InterpolateFast(float tf)
	{
		Vector3[] p = Points();
		if (p.Length == 0) return transform.position;
		int i = Segment(p, tf, out float t);
		return i < 0 ? p[0] : Vector3.Lerp(p[i], p[i + 1], t);
	}

	/// <summary>Facing along the path at fraction tf.</summary>
	public Quaternion GetOrientationFast(float tf)
	{
		Vector3[] p = Points();
		int i = Segment(p, tf, out float t);
		if (i < 0 || p[i + 1] == p[i]) return transform.rotation;
		return Quaternion.LookRotation(p[i + 1] - p[i]);
	}

	/// <summary>The segment holding fraction tf and the fraction within it; -1 with fewer than two points.</summary>
	private static int Segment(Vector3[] p, float tf, out float t)
	{
		t = 0f;
		if (p.Length < 2) return -1;
		float total = 0f;
		for (int i = 1; i < p.Length; i++) total += Vector3.Distance(p[i - 1], p[i]);
		float target = Mathf.Clamp01(tf) * total;
		for (int i = 1; i < p.Length; i++)
		{
			float d = Vector3.Distance(p[i - 1], p[i]);
			if (target <= d || i == p.Length - 1)
			{
				t = d > 0f ? Mathf.Clamp01(target / d) : 0f;
				return i - 1;
			}
			target -= d;
		}
		return -1;
	}
}
