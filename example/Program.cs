// The start: Unity's part of running SpinnyGun from a terminal. It builds the first scene (Scene.cs), runs frames at
// 60 per second of game time and turns the commands read on standard input into touches, clicks and waits.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length > 0) Host.PrefsPath = args[0];
		Scene.Build();
		Host.Run(0.5f);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			switch (words[0])
			{
				case "play": Scene.Click("Play"); break;
				case "tap": Host.Touch(new Vector2(Screen.width / 2f, Screen.height / 2f)); Host.Frame(); break;
				case "click": if (words.Length > 1) Scene.Click(words[1]); break;
				case "wait": Host.Run(words.Length > 1 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s) ? s : 1f); break;
				case "screen": foreach (string text in Scene.Texts().Concat(Scene.Buttons().Select(b => "[" + b + "]")).Append(Scene.Field())) Console.WriteLine(text); break;
				case "swipe": Scene.Swipe(words.Length > 1 && words[1] == "left" ? -1f : 1f); break;
				case "back": Host.PressKey(KeyCode.Escape); Host.Frame(); break;
				case "pause": Host.Pause(true); Host.Frame(); break;
				case "resume": Host.Pause(false); Host.Frame(); break;
				case "quit": Quit(); return;
			}
		}
		Quit();
	}

	// A phone pauses an app before it ends it.
	static void Quit()
	{
		Host.Pause(true);
		Host.Quit();
	}
}
