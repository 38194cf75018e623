using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Haptic feedback through the device's vibrator, when the player has it enabled (kept in PlayerPrefs).
	/// </summary>
	public static class Vibration
	{
		private const string ENABLED_KEY = "VIBRATION_ENABLED";

		// Per Haptic.FeedbackMode, in its order: duration (ms) and amplitude (1-255) of the Android one-shot vibration.
		private static readonly long[] _durations = { 10 };
		private static readonly int[] _amplitudes = { 60 };

		private static AndroidJavaObject _vibrator;

		public static bool isEnabled
		{
			get { return PlayerPrefs.GetInt(ENABLED_KEY, 1) == 1; }
		}

		public static void Toggle()
		{
			PlayerPrefs.SetInt(ENABLED_KEY, isEnabled ? 0 : 1);
			PlayerPrefs.Save();
		}

		/// <param name="defaultToRegularVibrate">Where the device has no haptic engine (iOS), vibrate instead.</param>
		public static void Haptic(Haptic.FeedbackMode mode, bool defaultToRegularVibrate)
		{
			if (!isEnabled)
			{
				return;
			}

			if (Application.platform == RuntimePlatform.Android)
			{
				if (_vibrator == null)
				{
					AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
					_vibrator = activity.Call<AndroidJavaObject>("getSystemService", "vibrator");
				}

				AndroidJavaClass vibrationEffect = new AndroidJavaClass("android.os.VibrationEffect");
				AndroidJavaObject effect = vibrationEffect.CallStatic<AndroidJavaObject>("createOneShot", _durations[(int)mode], _amplitudes[(int)mode]);
				_vibrator.Call("vibrate", effect);
			}
#if UNITY_IOS
			else if (defaultToRegularVibrate)
			{
				Handheld.Vibrate();
			}
#endif
		}
	}
}
