using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// What the host shows and how it touches: the active objects as an indented tree, taps and drags as
/// NGUI's messages.
/// </summary>
public static class HostScreen
{
	public static void Print()
	{
		foreach (GameObject root in PlayerLoop.RootObjects().Where(g => g.activeInHierarchy))
		{
			Print(root.transform, 0);
		}
	}

	private static void Print(Transform t, int depth)
	{
		if (!t.gameObject.activeInHierarchy) return;
		Console.WriteLine(new string(' ', depth * 2) + t.gameObject.name);
		for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
	}

	public static void Tap(GameObject go)
	{
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	public static void Drag(GameObject go, Vector2 delta)
	{
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
	}
}
