// Stand-in for the maker's native promo/GDPR plugin (TelbetorPromo, GAPS.md A10): no promo network here; it answers by UnitySendMessage to the "TelbetorPromo" GameObject as the plugin does
using UnityStandIn;

namespace TORDATRA.TelbetorStarterKit
{
	public static class TelbetorPromo
	{
		const string RECEIVER = "TelbetorPromo";

		// Settable by tests: the player's country falls under GDPR.
		public static bool countryGdpr;

		public static void RequestTelbetorPromo()
		{
			Host.SendMessage(RECEIVER, "interstitielDidFailToLoad", string.Empty); // no promo to load
		}

		public static bool IsTelbetorCountryGdpr() { return countryGdpr; }

		// Outside GDPR countries consent is implied; inside, only the window's answer would give it, and no window answers here.
		public static bool IsTelbetorGdprOptin() { return !countryGdpr; }

		public static void FetchTelbetorSquare() { } // no promo square to load: squareIsReady never comes
		public static void ShowTelbetorSquare(float x, float y) { }
		public static void RemoveTelbetorSquare() { }

		public static void OpenTelbetorGdprWindow() { }
	}
}
