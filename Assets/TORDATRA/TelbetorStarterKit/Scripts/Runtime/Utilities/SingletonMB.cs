/*
 * Base for one-per-game components reached through a static instance. The getter returns the
 * cached instance, or finds one in the scene, or creates a GameObject carrying T; Awake either
 * claims the slot or removes a duplicate. Init runs OnAwake at most once per component, whichever
 * of the getter or Awake reaches it first, and keeps the root object alive across scene loads.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class SingletonMB<T> : MonoBehaviour where T : SingletonMB<T>
    {
        /// <summary>
        /// Each component type T gets its own slot, because static fields are separate for each
        /// closed generic type.
        /// </summary>
        private static T _instance = null;
        private bool _isAwoken;

        public static T instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                _instance = FindObjectOfType<T>();

                // If not found make a new isntance
                if (_instance == null)
                {
                    // Get the type
                    var type = typeof(T);

                    // Make instance
                    _instance = new GameObject(type.Name, type).GetComponent<T>();
                }

                // Init object
                _instance.Init();
                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Debug.LogWarningFormat(_instance.gameObject, "An instance of \"{0}\" already exists. Destroying duplicate one.", typeof(T).Name);
                // Only the duplicate component is destroyed, not its GameObject.
                Destroy(this);
            }
            else
            {
                _instance = this as T;
                Init();
            }
        }
        private void Init()
        {
            // Check if we've been awoken
            if (_isAwoken)
            {
                return;
            }

            _isAwoken = true;

            // Everything under the same root also survives scene loads.
            DontDestroyOnLoad(transform.root.gameObject);
            OnAwake();
        }

        protected virtual void OnAwake()
        {

        }
    }
}
