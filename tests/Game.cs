// Test helper: starts SpinnyGun as the program does (example/Scene.cs) on a fresh host, with its own saved game.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Heyzap;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share Host and the game's statics, so parallel runs are turned off above.
/// </summary>
public static class Game
{
	// A new start: what Unity's domain reload and a fresh install give (static events unhooked, no saved game unless kept).
	public static void Start(bool keepSave = false)
	{
		Host.Reset();
		// GetTypes lists generic bases only as open definitions; two levels of base types reach
		// the closed ones, whose statics are per type argument.
		var types = typeof(SpinnyGunMode).Assembly.GetTypes().SelectMany(t => new[] { t, t.BaseType, t.BaseType?.BaseType });
		foreach (Type type in types.Where(t => t != null && !t.ContainsGenericParameters && t.Assembly == typeof(SpinnyGunMode).Assembly).Distinct())
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly && (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
					f.SetValue(null, null);
		HeyzapAds.isStarted = HeyzapAds.noFill = HZBannerAd.isShowing = false;
		HZInterstitialAd.shownCount = HZIncentivizedAd.shownCount = HZBannerAd.shownCount = 0;
		foreach (Type ad in new[] { typeof(HZInterstitialAd), typeof(HZIncentivizedAd) })
			ad.GetField("_available", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		// Every start answers purchases unpaid; a test opts in with AnswerPaidForTests(true).
		Sdkbox.IAP.AnswerPaidForTests(false);
		Social.reportedScores.Clear();
		AndroidJavaObject.calls.Clear();
		TORDATRA.TelbetorStarterKit.TelbetorPromo.countryGdpr = false;
		if (!keepSave)
		{
			// A new file name on each fresh start, so no earlier save is read.
			string path = Path.Combine(Path.GetTempPath(), "spinnygun-tests", Guid.NewGuid() + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			Host.PrefsPath = path;
		}
		Scene.Build();
		Host.Run(0.5f);
	}

	public static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

	// A copy of the shipped data folder with one file's text changed: a start from it has other settings.
	public static string DataWith(string file, Func<string, string> change)
	{
		string copy = Path.Combine(Path.GetTempPath(), "spinnygun-tests", Guid.NewGuid().ToString());
		Directory.CreateDirectory(copy);
		// Only top-level files are copied; subfolders are not.
		foreach (string data in Directory.GetFiles(Scene.DataDir)) File.Copy(data, Path.Combine(copy, Path.GetFileName(data)));
		File.WriteAllText(Path.Combine(copy, file), change(File.ReadAllText(Path.Combine(Scene.DataDir, file))));
		return copy;
	}
}
