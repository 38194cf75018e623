/*
 * Registers views from m_Configs and opens or closes them by type. Awake keeps the first instance
 * and destroys later ones. Start initializes each configured view, stores it under its concrete
 * type and deactivates it, then launches at once, after StartDelay, or not at all when
 * StartManually is set. Launch opens the views marked ActiveOnStart, only on its first run.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
	public class ViewManager : MonoBehaviour {
		//Fields
		private static ViewManager m_Instance;
		private const string VIEW_PREFABS_PATH = "Assets/Game/Prefabs/ViewPrefabs";
		[SerializeField]
		private ViewConfig[] m_Configs;
		private Type[] m_ExcludedTypes = new Type[] { };
		private System.Collections.Generic.List<Type> m_ViewTypes;
		//Dictionary to store the type of view with its corresponding gameobject
		private System.Collections.Generic.Dictionary<Type, View> m_TypeViewTable;
		private bool m_Launched;
		public bool StartManually;
		public float StartDelay;
		private RectTransform _viewport;
		public static ViewManager instance {
			get {
				if (m_Instance == null) {
					m_Instance = FindObjectOfType<ViewManager>();
				}
				return m_Instance;
			}
		}
		public float viewportWidth {
			get {
				return _viewport.rect.width;
			}
		}
		public float viewportHeight {
			get {
				return _viewport.rect.height;
			}
		}

		[Serializable]
		public struct ViewConfig {
			public View View;
			public bool ActiveOnStart;
			public bool IsBound;
		}

		// When ViewManager is built
		private void Awake() {
			if (m_Instance != null) {
				Debug.LogWarning("Instance of view manager already registered. Deleting new one.");
				Destroy(gameObject);
				return;
			}
			m_Instance = this;

			//Start managing all the views
			m_TypeViewTable = new System.Collections.Generic.Dictionary<Type, View>();

			// Takes the first child as the viewport whose rect supplies viewportWidth and
			// viewportHeight.
			_viewport = transform.GetChild(0).transform as RectTransform;
		}

		// After Awake
		private void Start() {
			for (var i = 0; i < m_Configs.Length; ++i) {
				View view = m_Configs[i].View;
				view.Initialize(this);
				// Keyed by runtime type, so GetView needs the exact concrete class, and
				// GetView<View> finds nothing. A later config of the same type replaces the
				// earlier one.
				m_TypeViewTable[view.GetType()] = view;
				// Deactivated even when ActiveOnStart is set; Launch reopens those views through
				// View.Open, which also sets isOpen.
				view.gameObject.SetActive(false);
			}
			if (!StartManually) {
				if (StartDelay > 0f) {
					StartCoroutine(DelayedLaunch());
				} else {
					Launch();
				}
			}
		}

		private IEnumerator DelayedLaunch() {
			yield return new WaitForSeconds(StartDelay);
			Launch();
		}

		private void Launch() {
			if (m_Launched) {
				return;
			}

			//Open the views that are active on start
			for (var i = 0; i < m_Configs.Length; ++i) {
				ViewConfig config = m_Configs[i];
				if (config.ActiveOnStart) {
					Open(config.View);
				}
			}
			m_Launched = true;
		}

		private void OnApplicationQuit() {

		}

		/// <summary>
		/// Returns the view object of a panel given its type/class
		/// </summary>
		public T GetView<T>() where T : View {
			// The dictionary indexer throws KeyNotFoundException when no view of exactly type T
			// was registered in Start.
			return m_TypeViewTable[typeof(T)] as T;
		}

		public void Close<T>() where T : View {
			View view = GetView<T>();
			Close(view);
		}

		public void Close(View view) {
			view.Close();
		}

		public void Open<T>() where T : View {
			View view = GetView<T>();
			Open(view);
		}

		public void Open(View view) {
			view.Open();
		}
	}
}
