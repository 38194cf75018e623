/*
 * Shows the score in a Text, starting at 0, and updates it from StatsManager.onScoreChanged. Awake
 * subscribes the handler that applies _format when a format is set and the plain handler
 * otherwise. Each update also fires the animator trigger when an animator is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit {
	/// <summary>
	/// The texts showing the score in current Game (e.g. during Gameplay).
	/// </summary>
	public class ScoreDisplay : MonoBehaviour {
		[SerializeField]
		private Text _text = null;

		[SerializeField]
		private string _format = null;

		[SerializeField]
		private Animator _animator = null;
		[SerializeField]
		private string _triggerName = null;

		private void Awake() {
			if (string.IsNullOrEmpty(_format)) {
				_text.text = "0";
				StatsManager.onScoreChanged += OnScoreChanged;
			} else {
				_text.text = string.Format(_format, 0);
				StatsManager.onScoreChanged += OnScoreChangedFormat;
			}
		}

		private void OnDestroy() {
			// Both handlers are removed because Awake added only one of them; removing the other
			// has no effect.
			StatsManager.onScoreChanged -= OnScoreChanged;
			StatsManager.onScoreChanged -= OnScoreChangedFormat;
		}

		private void OnScoreChanged(int newScore) {
			_text.text = newScore.ToString();
			if (_animator != null &&
				_animator.gameObject.activeInHierarchy) {
				_animator.SetTrigger(_triggerName);
			}
		}

		private void OnScoreChangedFormat(int newScore) {
			_text.text = string.Format(_format, newScore);

			if (_animator != null) {
				_animator.SetTrigger(_triggerName);
			}
		}
	}
}
