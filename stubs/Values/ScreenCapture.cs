// Stand-in for Unity's ScreenCapture (no renderer here: the screenshot is a blank placeholder PNG)
using System;
using System.IO;

namespace UnityEngine
{
	public static class ScreenCapture
	{
		const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

		/// <summary>Like on a phone, a relative file name lands in Application.persistentDataPath.</summary>
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllBytes(path, Convert.FromBase64String(BlankPng));
		}
	}
}
