using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit {
	/// <summary>
	/// A Popup provides the mechanism for Popup UIs.
	/// </summary>
	public abstract class Popup : MonoBehaviour {
		/// <summary>
		/// Every UI reference is optional. SetUIElementsActive skips any that are unassigned.
		/// </summary>
		[SerializeField]
        protected Text _titleTextUI = null;

		[SerializeField]
        protected Text _contentTextUI = null;

		[SerializeField]
        protected Button _mainButton = null;

		[SerializeField]
        protected Button _additionalButton = null;

		[SerializeField]
        protected Text _mainBtnText = null;

		[SerializeField]
        protected Text _additionalBtnText = null;

		[SerializeField]
		private PopupBackButtonMode _backButtonMode = PopupBackButtonMode.MainButton;

		/// <summary>
		/// Read-only at runtime; the mode is set only in the Inspector.
		/// </summary>
		public PopupBackButtonMode backButtonMode { get { return _backButtonMode; } }

		/// <summary>
		/// Stores the reference of the PopupView that holds this Popup.
		/// </summary>
		protected PopupView popupView { get; private set; }

		/// <summary>Link the popup to its View component.</summary>
		public void Initialize(PopupView popupView) {
			// Assigned before OnInitialize, so overrides can already use popupView.
			this.popupView = popupView;
			OnInitialize();
		}

		/// <summary>Called one time at the beginning of every popup opening.</summary>
		public void Show() {
			OnShow();
		}

		/// <summary>Use it according to the name.</summary>
		protected virtual void OnInitialize() { }

		/// <summary>Use it according to the name.</summary>
		protected virtual void OnShow() { }

		/// <summary>Called when user clicks the main button.</summary>
		public virtual void OnMainButtonPressed() { }

		/// <summary>Called when the user clicks the additional button.</summary>
		public virtual void OnAdditionalButtonPressed() { }

		/// <summary>
		/// Called after the closing animation.
		/// </summary>
		public virtual void OnClose() { }

		/// <summary>Active or Deactive the elements of the Popup UI.</summary>
		protected void SetUIElementsActive(bool title, bool text, bool mainButton, bool additionalButton) {
			if (_titleTextUI != null) _titleTextUI.gameObject.SetActive(title);
			if (_contentTextUI != null) _contentTextUI.gameObject.SetActive(text);
			// The main button's parent is switched on whenever the main button exists, even when
			// both buttons are hidden.
			if (_mainButton != null) _mainButton.transform.parent.gameObject.SetActive(true);
			if (_mainButton != null) _mainButton.gameObject.SetActive(mainButton);
			if (_additionalButton != null) _additionalButton.gameObject.SetActive(additionalButton);
		}
	}
}
