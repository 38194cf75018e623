using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit {
	/// <summary>
	/// Hands the drags made on this element (e.g. a nested list) on to a parent ScrollRect and its handlers (ScrollSnap).
	/// </summary>
	public class ScrollEventRelay : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
		private ScrollRect _targetScrollRect;

		/// <summary>
		/// Must be called before the first drag reaches this element; the handlers below read the
		/// target without a null check.
		/// </summary>
		public void SetTargetScrollRect(ScrollRect scrollRect) {
			_targetScrollRect = scrollRect;
		}

		public void OnBeginDrag(PointerEventData eventData) {
			// Every handler on the target's GameObject gets the event, the ScrollRect itself
			// included.
			foreach (IBeginDragHandler handler in _targetScrollRect.GetComponents<IBeginDragHandler>()) {
				handler.OnBeginDrag(eventData);
			}
		}

		public void OnDrag(PointerEventData eventData) {
			foreach (IDragHandler handler in _targetScrollRect.GetComponents<IDragHandler>()) {
				handler.OnDrag(eventData);
			}
		}

		public void OnEndDrag(PointerEventData eventData) {
			foreach (IEndDragHandler handler in _targetScrollRect.GetComponents<IEndDragHandler>()) {
				handler.OnEndDrag(eventData);
			}
		}
	}
}
