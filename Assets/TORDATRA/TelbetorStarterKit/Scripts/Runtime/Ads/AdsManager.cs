/*
 * Wraps the Heyzap interstitial, rewarded-video and banner APIs behind one singleton. Startup
 * waits for the GDPR consent event from TelbetorSdkManager: the first consent starts the SDK, and
 * each consent can show the banner. Ads can be turned off for the session by a flag or permanently
 * by a PlayerPrefs key; interstitials and banners check IsAdsDisabled, but rewarded videos do not.
 * Interstitials are rate-limited by a countdown that callers must tick through
 * UpdateInterstitialTimer, which is frozen and then reset around each shown ad. A rewarded video
 * keeps its callback until the SDK reports complete, incomplete or failed.
 */
using UnityEngine;
using Heyzap;
using System;

namespace TORDATRA.TelbetorStarterKit
{
	public sealed partial class AdsManager : SingletonMB<AdsManager> 
	{
		#region Editor variables
		/// <summary>
		/// Amount credited through StatsManager and shown in the currency popup after a completed
		/// video started by ShowCurrencyRewardedVideo.
		/// </summary>
		[SerializeField] int _rewardedVideoCurrency;
		[SerializeField] bool _showBannerAtLaunch;

		[Header("Rewarded Video Popup")]
		[SerializeField] bool _showRewardedVideoPopup;
		/// <summary>
		/// Resolved through LocalizationManager when ShowVideoErrorPopup builds its message and
		/// close button.
		/// </summary>
		[SerializeField] LocalizationKey _rewardTextId, _errorTextId, _closeTextId;
		#endregion

		#region Private variables
		/// <summary>
		/// Only the presence of this key matters; IsAdsDisabled uses HasKey and never reads the
		/// stored value.
		/// </summary>
		const string DISABLE_ADS_KEY = "purchased_noads";
		static bool _disableAdsDebug;

		HZBannerShowOptions _showOptions;
		/// <summary>
		/// While non-null, ShowRewardedVideo rejects new requests; RewardedVideoCallbacks invokes
		/// it and then clears it.
		/// </summary>
		Action<bool> _rewardedVideoCallback;
		/// <summary>
		/// _isStarted makes the SDK start run once; _isAdsDisabledTemp lasts only for this session
		/// and is never persisted.
		/// </summary>
		bool _isStarted, _isAdsDisabledTemp;

		/// <summary>
		/// Seconds left before an interstitial may show; zero or below allows one, and -1 acts as
		/// the first-at-play marker for ResetTimerInterstitial.
		/// </summary>
		float _timeLeftBeforeNextInterstitial;
		#endregion

		#region Public variables
		public static bool disableAdsDebug
		{
			get { return _disableAdsDebug; }
			set
			{
				_disableAdsDebug = value;
				// Stored under its own key, separate from the purchase key that IsAdsDisabled
				// checks.
				PlayerPrefs.SetInt("disableAds", _disableAdsDebug ? 1 : 0);
				PlayerPrefs.Save();
			}
		}

		public bool hasBoughtNoAds { get { return PlayerPrefs.HasKey(DISABLE_ADS_KEY); } }

		public bool isRewardedVideoAvailable { get { return HZIncentivizedAd.IsAvailable(); } }

		public int rewardedVideoCurrency { get { return _rewardedVideoCurrency; } }

		public event Action onAdsDisabled, onRewardedVideoShown;
		#endregion

		protected override void OnAwake()
		{
			// The SDK start is deferred until a consent answer arrives through this event.
			TelbetorSdkManager.onGdprConsent += OnGdprConsent;

			HZIncentivizedAd.SetDisplayListener(RewardedVideoCallbacks);
			HZInterstitialAd.SetDisplayListener(InterstitialCallbacks);
		}

		/// <summary>
		/// Consent can arrive more than once. It is forwarded to the SDK every time, but Start runs
		/// only on the first call.
		/// </summary>
		void OnGdprConsent(bool optin)
		{
			HeyzapAds.SetGdprConsent(optin);

			if (!_isStarted)
			{
				_isStarted = true;
				HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
			}

			if (_showBannerAtLaunch)
				ShowBanner();
		}

		public void ShowMediationTestSuite()
		{
			HeyzapAds.ShowMediationTestSuite();
		}

		#region No Ads
		[Obsolete]
		public bool BuyNoAds(Action<bool> purchaseCallback, bool showPopup = true)
		{
			return false;
		}

		/// <summary>
		/// The temporary flag and the banner removal apply at once even for a permanent call; the
		/// saved key makes the removal survive restarts.
		/// </summary>
		public void DisableAds(bool isPermanent = false)
		{
			_isAdsDisabledTemp = true;
			DestroyBanner();

			if (isPermanent)
			{
				PlayerPrefs.SetInt(DISABLE_ADS_KEY, 1);
				PlayerPrefs.Save();
			}

			if (onAdsDisabled != null)
			{
				onAdsDisabled();
			}
		}

		/// <summary>
		/// Clears only the session flag, so after DisableAds(true) IsAdsDisabled still returns
		/// true.
		/// </summary>
		public void EnableAds()
		{
			_isAdsDisabledTemp = false;
		}

		public bool IsAdsDisabled()
		{
			if (PlayerPrefs.HasKey(DISABLE_ADS_KEY) || _isAdsDisabledTemp)
				return true;
			
			return false;
		}

		#endregion

		#region Interstitial

		[SerializeField] float _interstitialIntervalSeconds;
		public float interstitialTimer
		{
			get {
				return _timeLeftBeforeNextInterstitial;
			}
		}

		/// <summary>
		/// With onPlay, a running countdown is kept: 12.5 stays 12.5, and only a value at or below
		/// -1 becomes the full interval.
		/// </summary>
		public void ResetTimerInterstitial(bool onPlay = false) {
			if (onPlay)
			{
				// we will use -1 as the first interstitial at play 
				if (_timeLeftBeforeNextInterstitial <= -1f)
					_timeLeftBeforeNextInterstitial = _interstitialIntervalSeconds;
			}
			else
			{
				_timeLeftBeforeNextInterstitial = _interstitialIntervalSeconds;
			}

		}

		/// <summary>
		/// True while an interstitial is on screen, so the countdown freezes.
		/// </summary>
		bool isCurrentlyShowingAnInterstitial = false;
		/// <summary>
		/// Must be called every frame. It stops once the value reaches zero, so an interval of 60
		/// ends just below 0 after about 60 seconds.
		/// </summary>
		public void UpdateInterstitialTimer()
		{
			if (isCurrentlyShowingAnInterstitial)
				return;
			if (_timeLeftBeforeNextInterstitial > 0)
				_timeLeftBeforeNextInterstitial -= Time.deltaTime;
		}

		/// <summary>
		/// The field starts at 0, so this is true before any reset and the first interstitial can
		/// show right away.
		/// </summary>
		public bool CanDisplayIntertitial()
		{
			return _timeLeftBeforeNextInterstitial <= 0;
		}

		public void ShowInterstitialIfPossible()
		{
			if (!IsAdsDisabled() && CanDisplayIntertitial())
				HZInterstitialAd.Show();
		}

		/// <summary>
		/// "audio_starting" or "show" mutes sound and sets timeScale to 0; "audio_finished" or
		/// "hide" sets both back to 1 and restarts the countdown. Other states are ignored.
		/// </summary>
		void InterstitialCallbacks(string state, string tag)
		{

			if (state.Equals("audio_starting")
				|| state.Equals("show")
			)
			{
				SingletonMB<SoundManager>.instance.SetGlobalVolume(0f);
				Time.timeScale = 0f;
				isCurrentlyShowingAnInterstitial = true;
			}
			else if (state.Equals("audio_finished")
				|| state.Equals("hide")
			)
			{
				SingletonMB<SoundManager>.instance.SetGlobalVolume(1f);
				Time.timeScale = 1f;
				isCurrentlyShowingAnInterstitial = false;

				// Both closing states may arrive for one ad, and resetting twice only restores the
				// same full interval.
				ResetTimerInterstitial(false);
			}
		}
		#endregion

		#region Rewarded Video

		public void FetchRewardedVideo()
		{
			if(isRewardedVideoAvailable)
				return;
			
			HZIncentivizedAd.Fetch();
		}

		/// <summary>
		/// Returns false when another request is pending, or when no video is loaded (a fetch is
		/// started so a later try can succeed). True means the callback will fire later.
		/// </summary>
		public bool ShowRewardedVideo(Action<bool> callback = null) {
			Debug.Log("qq  AdsManager -> ShowRewardedVideo");

			if (_rewardedVideoCallback != null)
			{
				Debug.LogError ("Already requesting a rewarded video.");
				return false;
			}

			if (!isRewardedVideoAvailable) {
				FetchRewardedVideo ();
				return false;
			}

			_rewardedVideoCallback = callback;

 			// Volume is restored in RewardedVideoCallbacks once the video ends or fails.
 			SingletonMB<SoundManager>.instance.SetGlobalVolume(0f);
			HZIncentivizedAd.Show();
			return true;
		}

		/// <summary>
		/// Credits currency and shows the popup before the caller's own callback runs.
		/// </summary>
		public bool ShowCurrencyRewardedVideo(Action<bool> callback)
		{
			return ShowRewardedVideo(success => { CurrencyRewardedVideoCallback(success); if (callback != null) callback(success); });
		}

		void RewardedVideoCallbacks(string adState, string adTag)
		{
			bool success = false;
			// success is assigned inside the condition, so only "incentivized_result_complete"
			// counts. Incomplete and failed both report false, and the next video is fetched
			// straight away.
			if ((success = adState.Equals("incentivized_result_complete")) || adState.Equals("incentivized_result_incomplete") || adState.Equals("failed")) { // complete, incomplete or failed to show
				SingletonMB<SoundManager>.instance.SetGlobalVolume(1f);

				FetchRewardedVideo ();

				if (_rewardedVideoCallback != null)
					_rewardedVideoCallback (success);
				// The callback runs before this clear, so calling ShowRewardedVideo from inside it
				// is rejected as already requesting.
				_rewardedVideoCallback = null;
				
				if (success && onRewardedVideoShown != null)
					onRewardedVideoShown ();
			}
		}

		/// <summary>
		/// Currency is added only on success. The popup, currency or error, appears only when
		/// _showRewardedVideoPopup is set.
		/// </summary>
		void CurrencyRewardedVideoCallback(bool success)
		{
			if (success)
			{
				SingletonMB<StatsManager>.instance.AddCurrency(_rewardedVideoCurrency, false);
			}

			if (_showRewardedVideoPopup)
			{
				if (success)
				{
					var popup = PopupView.GetPopup<CurrencyPopup>();
					popup.SetAmount(_rewardedVideoCurrency);
					PopupView.ShowPopup<CurrencyPopup>();
				}
				else
				{
					ShowVideoErrorPopup();
				}
			}
		}

		public void ShowVideoErrorPopup()
		{
			Debug.Log("qq  AdsManager -> ShowVideoErrorPopup");
			string closeText = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_closeTextId);
			string text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_errorTextId) ;
			PopupView.ShowSimplePopup(null, text, closeText);
		}

		#endregion

		#region Banner

		/// <summary>
		/// Does nothing while ads are disabled; HideBanner and DestroyBanner run without that
		/// check.
		/// </summary>
		public void ShowBanner()
		{
			if (!IsAdsDisabled())
				HZBannerAd.ShowWithOptions(_showOptions);
		}

		public void HideBanner() 
		{
			HZBannerAd.Hide();
		}

		public void DestroyBanner()
		{
			HZBannerAd.Destroy();
		}
		#endregion
	}
}
