/*
 * Home screen that opens whenever the main process switches to mode id 0 and closes for any other
 * mode. On opening, it fills the best score and best stage labels from StatsManager and the game
 * mode. OnInitialize must run first, because it caches the mode and subscribes to mode changes;
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

namespace SpinnyGun
{
	public class SGHomeView : View {
        
        public Button shopBtn;
        public Button switchGunBtn;

        public Text bestScore; 
        public Text bestStage; 

        SpinnyGunMode _mode;
        MainProcess _process;

		protected override void OnInitialize(){

            _process = MainProcess.instance;
            _mode = _process.GetMode<SpinnyGunMode>();
            MainProcess.onModeChanged += MainProcess_onStateChanged;
        }

        void OnDestroy()
        {
            MainProcess.onModeChanged -= MainProcess_onStateChanged;
        }

        void MainProcess_onStateChanged(Mode newState, Mode previousState)
        {
            if(newState.id == 0)
            {
                Open();
            }
            else
            {
                Close();
            }
        }

        protected override void OnOpen()
        {
            
            // The best-score panel is revealed once a stage beyond the first has been reached;
            // nothing here hides it again.
            if(_mode.bestStage > 0 )
            {
                bestScore.transform.parent.gameObject.SetActive(true);
            }
            bestScore.text = $"Best: {StatsManager.instance.bestScore}";
            // Stages are stored zero-based, so a bestStage of 0 is shown as "Stage 1".
            bestStage.text = $"Stage {_mode.bestStage + 1}";
        }
	}
}
