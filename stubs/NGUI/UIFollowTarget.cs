// Stand-in for this project's variant of NGUI's UIFollowTarget: keeps a UI object over a world Target (plus Offset) as the game camera sees it.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform Target;
	public Vector3 Offset;
	public Camera gameCamera;
	public Camera uiCamera;

	void LateUpdate()
	{
		if (Target == null) return;
		if (gameCamera == null) gameCamera = Camera.main;
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		if (gameCamera == null || uiCamera == null) return;
		Vector3 viewport = gameCamera.WorldToViewportPoint(Target.position + Offset);
		Vector3 position = uiCamera.ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, 0f));
		transform.position = position;
		Vector3 local = transform.localPosition;
		transform.localPosition = new Vector3(local.x, local.y, 0f);
	}
}
