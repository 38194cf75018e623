/*
 * Decides which ad follows each game over and runs the timed "save me" offer, where watching a
 * rewarded video continues play. UpdateGameOverCount advances two session counters and picks one
 * ad per call: CrossPromo (iOS only), else RewardedVideo, else Interstitial. It also bumps a
 * game-over total kept in PlayerPrefs. For save-me, callers check ShouldSaveMe, then call
 * StartSaveMeTimer. The coroutine waits in unscaled time until UseSaveMe, ForceStopSaveMe or
 * timeout, then ends in one of the two callbacks. A completed rewarded video resets the video
 * counter and the interstitial timer through AdsManager's event.
 */
using UnityEngine;
using System;

namespace TORDATRA.TelbetorStarterKit
{
	public partial class GameOverManager : SingletonMB<GameOverManager>
	{
        #region Editor variables
        /// <summary>
        /// Frequencies count game overs. A frequency of 0 makes that ad due every time, and the
        /// byte counters wrap after 255.
        /// </summary>
        [SerializeField, Header("Ads")] byte _rewardedVideoFrequency, _crossPromoFrequency;
		[SerializeField] bool _simulateCrossPromo;
		[SerializeField, Tooltip("If true, the Telbetor CrossPromo square and the rewarded video will be fetched at the first game over.")] bool _autoFetch;
		[SerializeField] float _saveMeDuration;
		#endregion

		#region Private variables
		float _interstitialTimer;
		byte _videoCount, _crossPromoCount;
		uint _totalDeathCount;
		/// <summary>
		/// _skip, set by ForceStopSaveMe, blocks ShouldSaveMe until UpdateGameOverCount or
		/// StartSaveMeTimer clears it.
		/// </summary>
		bool _fetched, _isIOS, _hasRequestedVideo, _skip, _isDisplayingSaveMe;
		#endregion

		#region Public variables
		public bool isDisplayingSaveMe { get { return _isDisplayingSaveMe; } }
		public GameOverAd lastAd { get; private set; }
		public float saveMeDuration { get { return _saveMeDuration; } }
		public float remainingSaveMeTime { get; private set;}
		public delegate bool SaveMeGameplayConditionsChecked();
		#endregion

		public static event Action onSaveMePrompted, onSaveMeUsed;

		protected override void OnAwake()
		{
			// AdsManager.instance must exist when this object wakes, or the subscription fails.
			AdsManager.instance.onRewardedVideoShown += OnRewardedVideoShown;
			_isDisplayingSaveMe = false;
			lastAd = GameOverAd.None;
			_isIOS = Application.platform == RuntimePlatform.IPhonePlayer;
		}

		/// <summary>
		/// Fires for any completed video, including save-me ones, and restarts the full
		/// interstitial interval.
		/// </summary>
		void OnRewardedVideoShown()
		{
			_videoCount = 0;
			AdsManager.instance.ResetTimerInterstitial();
		}

		public GameOverAd UpdateGameOverCount(bool autoShowInterstitial = false)
		{
			SingletonMB<ViralityManager>.instance.InscreaseData(ViralityManager.DatasPlayerPrefs.GameOver);

			lastAd = GameOverAd.None;

			if (!_fetched && _autoFetch)
			{
				_fetched = true;
				AdsManager.instance.FetchRewardedVideo();
			}

			_crossPromoCount++;
			_videoCount++;

			// On other platforms the counter still resets, but no cross promo is chosen, so the
			// video or interstitial check decides.
			if (_crossPromoCount >= _crossPromoFrequency)
			{
				_crossPromoCount = 0;
				if (_isIOS)
					lastAd = GameOverAd.CrossPromo;
			}

			// With frequency 3, the third game over picks the video. If an iOS cross promo took
			// that slot, the count is not reset and becomes 4, so the next game over picks it.
			if (_videoCount >= _rewardedVideoFrequency && lastAd == GameOverAd.None)
			{
					_videoCount = 0;
					lastAd = GameOverAd.RewardedVideo;
			}

			if (lastAd == GameOverAd.None)
				lastAd = GameOverAd.Interstitial;

			_totalDeathCount++;
			// Reads the stored total and writes it back plus one; PlayerPrefs.Save is not called
			// here.
			AddGameOver(GetNumberOfGameOvers());
			_skip = false;

			return lastAd;
		}

		public void Clear()
		{
			AdsManager.instance.ResetTimerInterstitial();
			_videoCount = 0;
			_crossPromoCount = 0;
			_totalDeathCount = 0;
		}

		/// <summary>
		/// conditions is invoked first and must not be null.
		/// </summary>
		public bool ShouldSaveMe(SaveMeGameplayConditionsChecked conditions)
		{
			bool isVideoAvailable = AdsManager.instance.isRewardedVideoAvailable;
			return conditions() && isVideoAvailable && !_skip;
		}

		public void StartSaveMeTimer(Action onSavedCallback, Action gameOverCallback)
		{
			_skip = false;
			// remainingSaveMeTime is counted down in unscaled time, so the offer still runs while
			// timeScale is 0.
			remainingSaveMeTime = _saveMeDuration;
			_isDisplayingSaveMe = true;

			if (onSaveMePrompted != null)
				onSaveMePrompted();

			StartCoroutine(SaveMeCoroutine(onSavedCallback, gameOverCallback));
		}

		// ***** SAVE ME ***** //
		public void UseSaveMe()
		{
			_hasRequestedVideo = true;
		}

		public void ForceStopSaveMe()
		{
			_skip = true;
		}

		System.Collections.IEnumerator SaveMeCoroutine(Action onSavedCallback, Action gameOverCallback)
		{
			// Cleared at the start, so a UseSaveMe call made before StartSaveMeTimer is discarded.
			_hasRequestedVideo = false;
			while (remainingSaveMeTime > 0f && !_hasRequestedVideo && !_skip)
			{
				yield return null;
				remainingSaveMeTime -= Time.unscaledDeltaTime;
			}

			// If no video can start, flow falls through to game over. If one starts, the lambda
			// later chooses the saved or game-over path from its result.
			if (_hasRequestedVideo && AdsManager.instance.ShowRewardedVideo(success =>
			{
				_isDisplayingSaveMe = false;
				if (!success)
				{
					gameOverCallback();
					return;
				}
				if (onSaveMeUsed != null)
					onSaveMeUsed();
				onSavedCallback();
			}))
				yield break;

			_isDisplayingSaveMe = false;
			gameOverCallback();
		}
		// ***** SAVE ME ***** //

		public static int GetNumberOfGameOvers()
		{
			// Persistent total across sessions, separate from the session counters that Clear
			// resets.
			if (PlayerPrefs.HasKey(_keyPlayerPrefGameOverNumber))
				return PlayerPrefs.GetInt(_keyPlayerPrefGameOverNumber);
			else
				return 0;
		}

		public static void AddGameOver(int numberOfGameOvers)
		{
			PlayerPrefs.SetInt(_keyPlayerPrefGameOverNumber, numberOfGameOvers + 1);
		}

		static string _keyPlayerPrefGameOverNumber = "NUMBER_GAME_OVER";
	}
}
