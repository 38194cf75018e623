/*
 * Debug panel whose BuyNoAds button asks AdsManager for the no-ads purchase and logs the result it
 * reports.
 */
using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
	public class FeatureTestView : View {
		private static Action<bool> _noAdsCallback;

		public void BuyNoAds() {
			SingletonMB<AdsManager>.instance.BuyNoAds((result) => {
				Debug.LogFormat("Purchase no ads result: {0}", result);
			}, true);
		}

		public void RestorePurchase() {
			
		}
	}
}
