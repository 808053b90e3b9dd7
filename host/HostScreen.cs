using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// What the host shows and how it touches: the active user-interface objects as an indented tree with each
/// label's text, each sprite's name and each button; taps and drags go through NGUI's UICamera.
/// </summary>
public static class HostScreen
{
	public static void Print()
	{
		foreach (GameObject root in PlayerLoop.RootObjects().Where(g => g.activeInHierarchy && g.GetComponentInChildren<UIWidget>() != null))
		{
			Print(root.transform, 0);
		}
	}

	private static void Print(Transform t, int depth)
	{
		GameObject go = t.gameObject;
		if (!go.activeInHierarchy || (go.GetComponentInChildren<UIWidget>() == null && go.GetComponentInChildren<UIButton>() == null)) return;
		string line = new string(' ', depth * 2) + go.name;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null) line += " [button" + (button.isEnabled ? "" : ", disabled") + "]";
		UILabel label = go.GetComponent<UILabel>();
		if (label != null) line += " \"" + label.text + "\"";
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null)
		{
			line += " (sprite " + sprite.spriteName + (sprite.fillAmount < 1f ? ", fill " + sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + ")";
		}
		Console.WriteLine(line);
		for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
	}

	public static void Tap(GameObject go)
	{
		if (!UICamera.Tap(go)) Console.WriteLine("! " + go.name + " does not react");
	}

	public static void Drag(GameObject go, Vector2 delta)
	{
		if (!UICamera.Drag(go, delta)) Console.WriteLine("! " + go.name + " does not react");
	}
}
