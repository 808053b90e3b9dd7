// The example that plays Unity's part: boots the game, steps frames at 30 per second of game time and reads
// commands from standard input, one per line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	private const float Frame = 1f / 30f;

	public static void Main(string[] args)
	{
		new GameObject("GameEngine").AddComponent<GameEngine>();
		PlayerLoop.Step(Frame);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			try
			{
				if (!Run(words)) break;
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.Message);
			}
		}
		PlayerLoop.Quit();
	}

	private static bool Run(string[] words)
	{
		switch (words[0])
		{
			case "show":
				HostScreen.Print();
				break;
			case "tap":
				HostScreen.Tap(Named(words[1]));
				PlayerLoop.Step(Frame);
				break;
			case "drag":
				HostScreen.Drag(Named(words[1]), new Vector2(Number(words[2]), Number(words[3])));
				PlayerLoop.Run(4 * Frame, Frame);
				break;
			case "wait":
				PlayerLoop.Run(Number(words[1]), Frame);
				break;
			case "option":
				Option(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("! commands: show, tap NAME, drag NAME DX DY, wait SECONDS, option NAME [VALUE], quit");
				break;
		}
		return true;
	}

	/// <summary>Sets or reads an SROptions property, or calls its method, as the SRDebugger panel does.</summary>
	private static void Option(string name, string value)
	{
		PropertyInfo property = typeof(SROptions).GetProperty(name);
		if (property != null)
		{
			if (value != null)
			{
				property.SetValue(SROptions.Current, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
				PlayerLoop.Step(Frame);
			}
			Console.WriteLine(name + " = " + property.GetValue(SROptions.Current));
			return;
		}
		MethodInfo method = typeof(SROptions).GetMethod(name, Type.EmptyTypes);
		if (method == null) throw new ArgumentException("no option named " + name);
		method.Invoke(SROptions.Current, null);
		PlayerLoop.Step(Frame);
	}

	private static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>The active object of that name or path (A/B); NAME#N the Nth of them in the order show prints.</summary>
	private static GameObject Named(string name)
	{
		string[] parts = name.Split('#');
		string[] path = parts[0].Trim('/').Split('/');
		int nth = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
		GameObject go = PlayerLoop.RootObjects().SelectMany(r => r.GetComponentsInChildren<Transform>())
			.Where(t => Ends(t, path, parts[0].StartsWith("/"))).Skip(nth - 1).Select(t => t.gameObject).FirstOrDefault();
		if (go == null) throw new ArgumentException("no active object named " + name);
		return go;
	}

	private static bool Ends(Transform t, string[] path, bool fromRoot)
	{
		for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
		{
			if (t == null || t.name != path[i]) return false;
		}
		return !fromRoot || t == null;
	}
}
