using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
	/// <summary>
	/// The View holding the game's popups (its Popup children). Shows one popup at a time; queued popups follow when it closes.
	/// The main and additional buttons of the popups call OnMainButtonPressed and OnAdditionalButtonPressed.
	/// </summary>
	public class PopupView : View {
		public static event Action onPopupShow;
		public static event Action onPopupClose;
		public static event Action<bool> onButtonPressed;

		/// <summary>
		/// Set in OnInitialize; the static members read it, so they need the view initialized
		/// first.
		/// </summary>
		private static PopupView _instance;

		private Popup[] _popups;
		private Popup _currentPopup;
		private readonly Queue<Popup> _queuedPopups = new Queue<Popup>();
		private int _shownFrame = -1;

		protected override void OnInitialize() {
			_instance = this;
			_popups = GetComponentsInChildren<Popup>(true);
			foreach (Popup popup in _popups) {
				popup.Initialize(this);
				popup.gameObject.SetActive(false);
			}
		}

		protected override void OnOpen() {
			// A close started in this frame must not hide the view again.
			StopAllCoroutines();
		}

		/// <summary>
		/// Returns the first child popup that is a T, subclasses included, in hierarchy order; null
		/// when none is.
		/// </summary>
		public static T GetPopup<T>() where T : Popup {
			foreach (Popup popup in _instance._popups) {
				T typedPopup = popup as T;
				if (typedPopup != null) {
					return typedPopup;
				}
			}
			return null;
		}

		/// <summary>Shows the popup now, closing the one on screen.</summary>
		public static void ShowPopup<T>() where T : Popup {
			_instance.Show(GetPopup<T>());
		}

		/// <summary>Shows the popup now if none is on screen, else when the ones before it are closed.</summary>
		public static void QueuePopup(Popup popup) {
			if (_instance._currentPopup == null) {
				_instance.Show(popup);
			} else {
				_instance._queuedPopups.Enqueue(popup);
			}
		}

		/// <summary>
		/// Shown at once, replacing the popup on screen rather than queueing.
		/// </summary>
		public static void ShowSimplePopup(string title, string text, string mainBtnText, string additionalBtnText = null) {
			SimplePopup popup = GetPopup<SimplePopup>();
			popup.SetTexts(title, text, mainBtnText, additionalBtnText);
			_instance.Show(popup);
		}

		/// <summary>Called by the main button of the popups.</summary>
		public void OnMainButtonPressed() {
			OnButtonPressed(true);
		}

		/// <summary>Called by the additional button of the popups.</summary>
		public void OnAdditionalButtonPressed() {
			OnButtonPressed(false);
		}

		private void OnButtonPressed(bool isMainButton) {
			// Kept before the handlers run, since a handler may show another popup.
			Popup popup = _currentPopup;
			if (popup == null) {
				return;
			}
			if (onButtonPressed != null) {
				onButtonPressed(isMainButton);
			}
			if (isMainButton) {
				popup.OnMainButtonPressed();
			} else {
				popup.OnAdditionalButtonPressed();
			}
			// Closed only if the handler left this popup on screen; one it showed stays.
			if (_currentPopup == popup) {
				ClosePopup();
			}
		}

		/// <summary>Closes the popup on screen and shows the next queued one, or closes the view.</summary>
		public void ClosePopup() {
			if (_currentPopup == null) {
				return;
			}
			Hide(_currentPopup);
			// An OnClose or onPopupClose handler may have shown another popup; it stays and the
			// queue waits.
			if (_currentPopup != null) {
				return;
			}
			if (_queuedPopups.Count > 0) {
				Show(_queuedPopups.Dequeue());
			} else {
				Close();
			}
		}

		public override void OnBackButton() {
			// The key press that showed the popup is not for it.
			if (_shownFrame == Time.frameCount) {
				return;
			}
			StartCoroutine(BackButtonNextFrame());
		}

		// The other views read isOpen in this frame: the popup answers the back key at the next one.
		private IEnumerator BackButtonNextFrame() {
			yield return null;

			if (_currentPopup == null) {
				yield break;
			}
			switch (_currentPopup.backButtonMode) {
			case PopupBackButtonMode.MainButton:
				OnMainButtonPressed();
				break;
			case PopupBackButtonMode.AdditionalButton:
				OnAdditionalButtonPressed();
				break;
			case PopupBackButtonMode.Close:
				ClosePopup();
				break;
			}
		}

		private void Show(Popup popup) {
			if (popup == _currentPopup) {
				// Shown anew, with its new content.
				popup.Show();
				return;
			}
			if (_currentPopup != null) {
				Hide(_currentPopup);
			}
			_currentPopup = popup;
			_shownFrame = Time.frameCount;
			// The view is activated before the popup, so popup.Show runs in an active hierarchy.
			Open();
			popup.gameObject.SetActive(true);
			popup.Show();
			if (onPopupShow != null) {
				onPopupShow();
			}
		}

		private void Hide(Popup popup) {
			// Cleared first, so OnClose and onPopupClose see no popup on screen and may show
			// another.
			_currentPopup = null;
			popup.gameObject.SetActive(false);
			popup.OnClose();
			if (onPopupClose != null) {
				onPopupClose();
			}
		}
	}
}
