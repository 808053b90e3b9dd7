/*
 * Each frame, centres this object between two hand transforms, tilts it about X toward a target,
 * and scales it against distances measured once in Start.
 */
using UnityEngine;

public class RopeManager : MonoBehaviour {

	public Transform rotationTarget;

	public Transform leftHand;
	public Transform rightHand;

	public Transform leftEnd;
	public Transform rightEnd;
	public Transform bottomEnd;

	float _defaultWidth;
	float _defaultLength;
	Vector3 _defaultRotation;
	Vector3 rotationVector;

	void Start () 
	{
		// Update divides the hands' X gap by this, so X scale is 1 when the hands are this far
		// apart.
		_defaultWidth = (leftEnd.position - rightEnd.position).x;
		_defaultRotation = (bottomEnd.position - transform.position);
		_defaultLength = _defaultRotation.magnitude;
	}
	
	void Update () {

		Vector3 leftToRightVector = leftHand.position - rightHand.position;

		Vector3 midPoint = rightHand.position + leftToRightVector / 2;

		transform.position = midPoint;

		Vector3 rotationTargetNoX = rotationTarget.position;
		// Matching X keeps the vector in the YZ plane, so the angle is a pure X tilt.
		rotationTargetNoX.x = transform.position.x;

		rotationVector = rotationTargetNoX - transform.position;

		float sign = 1f;
		// Vector3.Angle is unsigned, so the target's Z direction supplies the sign.
		if (rotationVector.z > 0)
			sign = -1f;

		transform.rotation = Quaternion.Euler (sign * Vector3.Angle (_defaultRotation, rotationVector), 0, 0);

		float scaleMultiplierX = (leftToRightVector.x / _defaultWidth);
		// Example: a target twice the default distance away gives local Y scale 2.
		float scaleMultiplierZ = (rotationVector.magnitude / _defaultLength);

		Vector3 localScale = new Vector3 (scaleMultiplierX, scaleMultiplierZ, 1f);

		transform.localScale = localScale;
	}
}
