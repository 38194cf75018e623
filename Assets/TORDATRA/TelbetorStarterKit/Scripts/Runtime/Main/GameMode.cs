/*
 * Runs one play session of a game mode. Selecting the mode resets the per-round flags and the
 * current score, starts a coroutine that ticks the interstitial ad timer, and raises onPlay.
 * Gameplay code calls RequestGameOver, which either offers a save-me through GameOverManager,
 * leading to Save or End, or ends the round at once. End records the score in stats, progression
 * and the leaderboard, then raises onGameOver. Pause and Continue toggle Time.timeScale and raise
 * their own events, and subclasses react through the empty virtual hooks.
 */
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The events are static in a generic class, so each closed type, one per T, keeps its own
    /// separate set of subscribers.
    /// </summary>
    public abstract class GameMode<T> : Mode where T : GameMode<T>
    {
        [SerializeField]
        private string _scoreLeaderboardName;

        [SerializeField]
        private bool _showBannerAtFirstGameOver;

        /// <summary>
        /// True while a save-me prompt is open. It blocks repeated RequestGameOver calls and stops
        /// the interstitial timer.
        /// </summary>
        protected bool _isCheckingGameOver;

        protected bool isGameover
        {
            get;
            private set;
        }

        protected bool saveMeUsed
        {
            get;
            private set;
        }

        public bool isPaused
        {
            get;
            private set;
        }

        public delegate void PlayDelegate();

        public static event PlayDelegate onPlay;

        public delegate void GameOverDelegate(bool isNewBestScore);

        public static event GameOverDelegate onGameOver;

        public delegate void PauseDelegate();

        public static event PauseDelegate onPause;

        public delegate void ContinueDelegate();

        public static event ContinueDelegate onContinue;

        protected override void OnInitialize()
        {
            _isCheckingGameOver = false;
            isGameover = false;
            saveMeUsed = false;
            isPaused = false;
        }

        protected sealed override void OnSelected()
        {
            _isCheckingGameOver = false;
            isGameover = false;
            saveMeUsed = false;
            isPaused = false;

            StatsManager.instance.ResetCurrentScore();
            // The coroutine runs on _process rather than on this object, and its loop ends once
            // End sets isGameover.
            _process.StartCoroutine(UpdateInterstitialTimer());
            OnPlay();

            if (onPlay != null)
            {
                onPlay();
            }
        }

        private IEnumerator UpdateInterstitialTimer()
        {
            AdsManager adsManager = AdsManager.instance;

            while (!isGameover)
            {
                // The timer does not advance while a save-me prompt is open or while the game is
                // paused.
                if (!_isCheckingGameOver && !isPaused)
                {
                    adsManager.UpdateInterstitialTimer();
                }

                yield return null;
            }
        }

        protected virtual bool ShouldSaveMe()
        {
            return !saveMeUsed;
        }

        protected virtual void RequestGameOver()
        {
            // Repeated calls while a prompt is open are ignored.
            if (_isCheckingGameOver) { return; }

            _isCheckingGameOver = true;
            var gameOverManager = GameOverManager.instance;

            if (gameOverManager.ShouldSaveMe(ShouldSaveMe))
            {
                // Save clears the check flag and sets saveMeUsed, so the default ShouldSaveMe
                // refuses a second save in the same round.
                gameOverManager.StartSaveMeTimer(Save, End);
                OnSaveMePrompted();
            }
            else
            {
                End();
            }
        }

        protected void Save()
        {
            _isCheckingGameOver = false;
            isGameover = false;
            saveMeUsed = true;

            OnSaved();
        }

        protected void End()
        {
            _isCheckingGameOver = false;
            isGameover = true;

            // Progression and the best score are updated before OnGameOver and onGameOver run, so
            // listeners see the final best score.
            ProgressionManager.instance.SetAchievementProgression("Highscore", StatsManager.instance.currentScore);
            bool isNewBestScore = StatsManager.instance.UpdateBestScore();
            GameOverManager.instance.UpdateGameOverCount(false);
            GameServicesManager.instance.ReportScore(_scoreLeaderboardName, StatsManager.instance.currentScore);
            OnGameOver(isNewBestScore);

            if (onGameOver != null)
            {
                onGameOver(isNewBestScore);
            }

            if (_showBannerAtFirstGameOver)
            {
                AdsManager.instance.ShowBanner();
            }
        }

        public void Pause()
        {
            isPaused = true;
            // A timeScale of zero stops scaled-time updates. Continue restores a scale of 1, not
            // whatever scale was set earlier.
            Time.timeScale = 0f;
            OnPause();

            if (onPause != null)
            {
                onPause();
            }
        }

        public void Continue()
        {
            isPaused = false;
            Time.timeScale = 1f;
            OnContinue();

            if (onContinue != null)
            {
                onContinue();
            }
        }

        protected virtual void OnPlay()
        {
            // Empty hook
        }

        protected virtual void OnGameOver(bool isNewBestScore)
        {
            // Empty hook
        }

        protected virtual void OnSaveMePrompted()
        {
            // Empty hook
        }

        protected virtual void OnSaved()
        {
            // Empty hook
        }

        protected virtual void OnPause()
        {
            // Empty hook
        }

        protected virtual void OnContinue()
        {
            // Empty hook
        }
    }
}
