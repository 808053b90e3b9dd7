// The example that plays Unity's part: boots the game, steps frames at 30 per second of game time and reads
// commands from standard input, one per line (see README.md).
using System;
using System.Globalization;
using System.Linq;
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
				PlayerLoop.Step(Frame);
				break;
			case "wait":
				PlayerLoop.Run(Number(words[1]), Frame);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("! commands: show, tap NAME, drag NAME DX DY, wait SECONDS, quit");
				break;
		}
		return true;
	}

	private static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	private static GameObject Named(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no active object named " + name);
		return go;
	}
}
