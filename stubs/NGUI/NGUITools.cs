// Stand-in for NGUITools and UIRoot: the helpers the game and GUIManager call.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Detaches the object from its parent at once, then destroys it at the end of the frame.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>Instantiates the prefab under the parent, at the parent's origin, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab, parent.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	/// <summary>The camera that draws the layer, UI cameras first.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera ui in Object.FindObjectsOfType<UICamera>())
		{
			Camera cam = ui.cachedCamera;
			if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		}
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
		{
			if ((cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}
}

/// <summary>The root of the NGUI hierarchy: the UI cameras and their screens are its children.</summary>
public class UIRoot : MonoBehaviour
{
}
