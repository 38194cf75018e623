/*
 * Base for panels that ViewManager manages. Open activates the object, calls OnOpen and starts
 * OpenUI. Close first runs CloseUI as a coroutine and only afterward calls OnClose and deactivates
 * the object. Both return early when isOpen already has the requested state. Each frame, unless
 * the back button is disabled, Escape goes to this view's OnBackButton when it is a PopupView, and
 * otherwise only while the PopupView is closed.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
	/// <summary>
	/// Base class of every panel handled by the ViewManager.
	/// </summary>
	public abstract class View : MonoBehaviour {
		protected ViewManager _viewController;
		private ViewManager _viewManager;
		private bool _isBackButtonDisabled;

		public bool isOpen { get; private set; }

		public ViewManager viewManager {
			get {
				// Looked up from ViewManager.instance on first access and cached.
				return _viewManager ?? (_viewManager = ViewManager.instance);
			}
		}

		protected virtual void OnOpen() { }

		protected virtual void OnClose() { }

		[Obsolete]
		protected virtual IEnumerator CloseUI() {
			yield return null;
		}

		[Obsolete]
		protected virtual IEnumerator OpenUI() {
			yield return null;
		}

		public void Close() {
			if (!isOpen) return;

			// Cleared before the coroutine starts, so a second Close during the closing sequence
			// returns early.
			isOpen = false;
			StartCoroutine(CloseInternal());
		}

		private IEnumerator CloseInternal() {
			yield return CloseUI();
			OnClose();
			gameObject.SetActive(false);
		}

		public void Open() {
			if (isOpen) return;

			isOpen = true;
			gameObject.SetActive(true);
			OnOpen();
			StartCoroutine(OpenUI());
		}

		public virtual void OnBackButton() { }

		public void Initialize(ViewManager viewController) {
			_viewController = viewController;
			OnInitialize();
			OnInitialization();
		}

		protected virtual void OnInitialize() { }

		[Obsolete]
		public virtual void OnInitialization() { }

		public void SetBackButtonActive(bool enabled) {
			_isBackButtonDisabled = !enabled;
		}

		private void Update() {
			if (_isBackButtonDisabled) return;

			if (Input.GetKeyDown(KeyCode.Escape)) {
				PopupView popupView = this as PopupView;
				if (popupView != null) {
					popupView.OnBackButton();
				} else {
					popupView = viewManager.GetView<PopupView>();
					if (!popupView.isOpen) {
						OnBackButton();
					}
				}
			}
		}

		public virtual bool BindTestData() {
			return false;
		}
	}
}
