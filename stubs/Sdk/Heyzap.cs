// Stand-in for the Heyzap ads SDK: no real ad network; fetch, availability and show are answered through the display listener the game set, as the SDK's callbacks would
using UnityEngine;

namespace Heyzap
{
	public delegate void AdDisplayListener(string state, string tag);

	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;
		const string DEFAULT_TAG = "default";

		// Set only by tests: the network has no ad to give.
		public static bool noFill;
		public static bool isStarted;
		public static bool? gdprConsent;

		public static void Start(string publisherId, int flags)
		{
			isStarted = true;
			Debug.Log("[Heyzap stand-in] started for " + publisherId);
			HZInterstitialAd.Fetch(); // interstitials are fetched automatically once started
		}

		public static void SetGdprConsent(bool consent) { gdprConsent = consent; }

		public static void ShowMediationTestSuite() { Debug.Log("[Heyzap stand-in] no mediation networks to test"); }

		internal static void Fetch(ref bool available, AdDisplayListener listener)
		{
			if (available)
				return;
			available = isStarted && !noFill;
			if (listener != null)
				listener(available ? "available" : "fetch_failed", DEFAULT_TAG);
		}

		internal static bool Show(ref bool available, ref int shownCount, AdDisplayListener listener, bool incentivized)
		{
			bool shown = available && !noFill;
			Debug.Log("[Heyzap stand-in] " + (incentivized ? "rewarded video" : "interstitial") + (shown ? " shown" : " asked for, none to show"));
			if (!shown)
			{
				available = false;
				if (listener != null)
					listener("failed", DEFAULT_TAG);
				return false;
			}
			available = false;
			shownCount++;
			if (listener != null)
			{
				listener("show", DEFAULT_TAG);
				if (incentivized)
					listener("incentivized_result_complete", DEFAULT_TAG);
				listener("hide", DEFAULT_TAG);
			}
			return true;
		}
	}

	public static class HZInterstitialAd
	{
		static AdDisplayListener _listener;
		static bool _available;
		public static int shownCount;

		public static void SetDisplayListener(AdDisplayListener listener) { _listener = listener; }
		public static void Fetch() { HeyzapAds.Fetch(ref _available, _listener); }

		public static void Show()
		{
			if (HeyzapAds.Show(ref _available, ref shownCount, _listener, false))
				Fetch();
		}
	}

	public static class HZIncentivizedAd
	{
		static AdDisplayListener _listener;
		static bool _available;
		public static int shownCount;

		public static void SetDisplayListener(AdDisplayListener listener) { _listener = listener; }
		public static void Fetch() { HeyzapAds.Fetch(ref _available, _listener); }
		public static bool IsAvailable() { return _available && !HeyzapAds.noFill; }

		public static void Show()
		{
			HeyzapAds.Show(ref _available, ref shownCount, _listener, true);
		}
	}

	public class HZBannerShowOptions
	{
	}

	public static class HZBannerAd
	{
		public static bool isShowing;
		public static int shownCount;

		public static void ShowWithOptions(HZBannerShowOptions options)
		{
			if (!HeyzapAds.isStarted || HeyzapAds.noFill || isShowing)
				return;
			Debug.Log("[Heyzap stand-in] banner shown");
			isShowing = true;
			shownCount++;
		}

		public static void Hide() { isShowing = false; }
		public static void Destroy() { isShowing = false; }
	}
}
