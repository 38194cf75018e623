/*
 * Keeps one scene-wide process that copies the configured Mode assets at startup, gives each its
 * array index as id, initializes them all and then selects mode 0. Every switch goes through
 * SetMode, which calls OnLeaveMode on the outgoing mode, Select on the new one, and then raises
 * onModeChanged with both. Awake also loads the UI scene additively when only one scene is open.
 * The static instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORDATRA.TelbetorStarterKit {
    // Manages mode transitions
    public sealed class MainProcess : MonoBehaviour {
        // Fields
        [SerializeField]
        private BaseSrDebuggerAdapter _srDebuggerAdapter;

        [ContextMenuItem("Open Scene Additive", "OpenUiScene")]
        [SerializeField]
        private string _uiSceneName = "Views";
        /// <summary>
        /// Each entry's position here becomes its id, and Awake replaces every entry with a runtime
        /// copy.
        /// </summary>
        [Tooltip("Modes that can be used (index 0 is the default)")]
        [SerializeField]
        private Mode[] _modes;

        // Delegates
        public delegate void ModeChangeDelegate(Mode newMode, Mode previousMode);

        // Events
        public static event ModeChangeDelegate onModeChanged;

        // Properties
        public static MainProcess instance { get { return _process; } }

        // Static fields
        private static MainProcess _process;
        // Member fields
        private Mode _currentMode;

        // Functions
        // Unity functions
        public Mode currentMode() {
            return _currentMode;
        }

        private void Awake() {
            _process = this;

            Application.targetFrameRate = 60;

            // Duplicating modes to avoid saving internal data
            for(int i = 0; i < _modes.Length; i++) {
                // Instantiate makes a copy of the asset, so state changed during play stays off
                // the asset itself.
                _modes[i] = Instantiate(_modes[i]);
                _modes[i].SetId(i);
            }

            // All modes are initialized before any is selected, so the first OnSelected runs with
            // every mode already bound.
            foreach(Mode mode in _modes) {
                mode.Initialize(this);
            }

            if(_modes.Length > 0) {
                // On this first call _currentMode is still null, so OnLeaveMode is skipped and
                // onModeChanged receives null as the previous mode.
                SetMode(0);
            } else {
                Debug.LogWarning("There are no game modes.");
            }

            // A count of 1 means only this scene is loaded, so the UI scene is not added a second
            // time when it is already open.
            if(SceneManager.sceneCount == 1) {
                SceneManager.LoadScene(_uiSceneName, LoadSceneMode.Additive);
            }
        }

        private void OnDestroy() {
            _process = null;
        }

        public T GetMode<T>() where T : Mode {
            T result = null;
            foreach(Mode mode in _modes) {
                // Returns the first match in array order, including subclasses of T, or null when
                // none matches.
                if((result = mode as T) != null) {
                    return result;
                }
            }
            return null;
        }

        public System.Collections.Generic.List<T> GetAllModes<T>() where T : Mode {
            System.Collections.Generic.List<T> result = new System.Collections.Generic.List<T>();

            foreach(Mode mode in _modes) {
                if(mode as T != null) {
                    result.Add(mode as T);
                }
            }

            return result;
        }

        /// <summary>
        /// An id outside the array throws IndexOutOfRangeException, while a mode of another type
        /// gives null.
        /// </summary>
        public T GetMode<T>(int id) where T : Mode {
            return _modes[id] as T;
        }

        public Mode GetMode(int id) {
            return _modes[id];
        }

        public void SetMode(int id) {
            Mode previousMode = _currentMode;

            if(_currentMode != null) {
                _currentMode.OnLeaveMode();
            }

            _currentMode = GetMode(id);
            _currentMode.Select();

            onModeChanged?.Invoke(_currentMode, previousMode);
        }
    }
}
