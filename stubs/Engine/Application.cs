// Stand-in for Unity's Application (no engine here)
using System;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
	public static class Application
	{
		static string _persistentDataPath;

		public static RuntimePlatform platform => Host.Platform;
		public static SystemLanguage systemLanguage => Host.SystemLanguage;
		public static string identifier => "com.telbetor.spinnygun";
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath
		{
			get
			{
				if (_persistentDataPath == null)
				{
					_persistentDataPath = Path.Combine(Path.GetTempPath(), "spinnygun-standin", "persistent");
					Directory.CreateDirectory(_persistentDataPath);
				}
				return _persistentDataPath;
			}
		}

		public static void OpenURL(string url)
		{
			Host.OpenedUrls.Add(url);
			Console.Out.WriteLine("Application.OpenURL: " + url);
		}

		/// <summary>
		/// Only prints a line, unlike Unity, where Quit closes the running player.
		/// </summary>
		public static void Quit() => Console.Out.WriteLine("Application.Quit");
	}
}
