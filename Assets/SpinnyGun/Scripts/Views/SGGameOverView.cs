/*
 * Game over view that opens when SpinnyGunMode reports game over. It shows the current and best
 * scores and the new-best marker, then raises onGameOver with the game-over count and
 * onGameOverDisplayed. Replay and home both close it and clear the mode, passing true and false.
 * It also closes when the mode id changes to 0, and the back button acts as home.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

namespace SpinnyGun
{
    public class SGGameOverView : View
    {
        public static event Action<int> onGameOver;
        public static event Action onGameOverDisplayed;

        public Text         score;
        public Text         bestScore;
        public GameObject   newBestScore;
        public Button       replayBtn;
        public Button       homeBtn;

        private SpinnyGunMode _mode;
        private bool _isNewBestScore;

        protected override void OnInitialize()
        {
            _mode = MainProcess.instance.GetMode<SpinnyGunMode>();

            // Both handlers are removed in OnDestroy.
            GameMode<SpinnyGunMode>.onGameOver += SpinnyGunMode_onGameOver;
            MainProcess.onModeChanged += MainProcess_onModeChanged;
            replayBtn.onClick.AddListener(OnReplay);
            homeBtn.onClick.AddListener(OnHome);
        }

        private void OnDestroy()
        {
            GameMode<SpinnyGunMode>.onGameOver -= SpinnyGunMode_onGameOver;
            MainProcess.onModeChanged -= MainProcess_onModeChanged;
        }

        private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
        {
            if(newMode.id == 0)
            {
                Close();
            }
        }

        private void SpinnyGunMode_onGameOver(bool isNewBestScore)
        {
            // Stored before Open because OnOpen reads it to show the new-best marker.
            _isNewBestScore = isNewBestScore;
            Open();

            onGameOver?.Invoke(GameOverManager.GetNumberOfGameOvers());
        }

        protected override void OnOpen()
        {
            score.text = StatsManager.instance.currentScore.ToString();
            bestScore.text = $"Best: {StatsManager.instance.bestScore}";
            newBestScore.SetActive(_isNewBestScore);

            onGameOverDisplayed?.Invoke();
        }

        public override void OnBackButton()
        {
            OnHome();
        }

        private void OnReplay()
        {
            Close();
            _mode.Clear(true);
        }

        private void OnHome()
        {
            Close();
            _mode.Clear(false);
        }
    }
}
