/*
 * Drives a popup Animator's Close bool from PopupView's static events. Showing a popup clears it
 * and re-enables the Animator, but only while the Animator's object is active in the hierarchy.
 * Pressing either popup button sets it.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
	[RequireComponent(typeof(Animator))]
	public class PopupAnimationController : MonoBehaviour {
		[SerializeField]
		private Animator _animator = null;

		private void Awake() {
			PopupView.onPopupShow += OnPopupShow;
			PopupView.onButtonPressed += OnPopupButtonPressed;
		}

		private void OnDestroy() {
			PopupView.onPopupShow -= OnPopupShow;
			PopupView.onButtonPressed -= OnPopupButtonPressed;
		}

		/// <summary>When the popup opened.</summary>
		private void OnPopupShow() {
			if (_animator != null && _animator.gameObject.activeInHierarchy) {
				_animator.SetBool("Close", false);
				_animator.enabled = true;
			}
		}

		/// <summary>When any popup button is pressed.</summary>
		private void OnPopupButtonPressed(bool isMainButton) {
			_animator.SetBool("Close", true);
		}
	}
}
