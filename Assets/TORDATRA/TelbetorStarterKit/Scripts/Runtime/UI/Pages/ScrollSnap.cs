/*
 * Snaps a ScrollRect's content onto one child of a layout group and reports each new focus by
 * child index. FocusElement clamps the index, measures the child, and moves the group and the
 * content by opposite amounts, using the child's offset from the group's top-left corner. Drags
 * move the content freely with inertia off. OnEndDrag compares the content's displacement since
 * Awake with the current child's size and steps one child when the threshold is passed. Start
 * focuses the default index, which SetDefaultElement can change beforehand.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit {
	[RequireComponent(typeof(ScrollRect))]
	public sealed class ScrollSnap : UIBehaviour, IEndDragHandler {
		/// <summary>Index of the element in the content's list of children.</summary>
		public delegate void ElementFocusedDelegate(int index);

		public event ElementFocusedDelegate onElementFocused;

		[SerializeField]
		private ScrollRect _scrollRect = null;

		[SerializeField, Tooltip("Layout Group which contains the element to snap onto.")]
		private HorizontalOrVerticalLayoutGroup _layoutGroup = null;

		[SerializeField, Tooltip("Index of the default element in the layout group's child elements to snap onto.")]
		private uint _defaultElementIndex = 0;

		private RectTransform _content;
		private RectTransform _layoutGroupTransform;
		private Vector2 _initialAnchoredPosition;
		private Vector2 _currentElementSize;
		private int _currentElementIndex;
		private bool _isHorizontal;

		[SerializeField, Tooltip("Threshold from which the content snaps to the adjacent element (in terms of content's position/size ratio).")]
		private float _offsetRatioThreshold = .3f;

		protected override void Awake() {
			base.Awake();

			_content = _scrollRect.content;
			_isHorizontal = _layoutGroup as HorizontalLayoutGroup != null;
			_layoutGroupTransform = _layoutGroup.transform as RectTransform;
			_initialAnchoredPosition = _content.anchoredPosition;

			// We only want to snap onto elements once we release the drag
			_scrollRect.inertia = false;
		}

		protected override void Start() {
			base.Start();
			_currentElementIndex = -1;  // Start from -1 funnels down to the expected index of 0
			FocusElement((int)_defaultElementIndex);
		}

		public void OnEndDrag(PointerEventData eventData) {
			Vector2 posOffset = _content.anchoredPosition - _initialAnchoredPosition;

			if (_isHorizontal) {
				// Example: with 1000-wide elements and a threshold of 0.3, dragging the content
				// right by 350 gives 0.35 and focuses the previous element, and dragging left by
				// 350 gives -0.35 and focuses the next one. Vertical groups never step.
				float normalizedOffset = posOffset.x / _currentElementSize.x;
				if (normalizedOffset >= _offsetRatioThreshold) {
					FocusElement(_currentElementIndex - 1);
				} else if (normalizedOffset <= -_offsetRatioThreshold) {
					FocusElement(_currentElementIndex + 1);
				}
			}
		}

		public void FocusElement(int index) {
			// bound element index
			index = Mathf.Clamp(index, 0, _layoutGroupTransform.childCount - 1);

			// Refocusing the current element returns without raising onElementFocused.
			if (index == _currentElementIndex) return;

			// Forces a layout pass so the child size and positions read below are current.
			Canvas.ForceUpdateCanvases();

			_currentElementIndex = index;
			RectTransform currentElement = _layoutGroupTransform.GetChild(index) as RectTransform;
			_currentElementSize = currentElement.sizeDelta;

			Vector2 refToLeftTop = _layoutGroupTransform.anchoredPosition;
			Vector2 sizeDelta = _layoutGroupTransform.sizeDelta;
			Vector2 pivot = _layoutGroupTransform.pivot;
			refToLeftTop.x -= pivot.x * sizeDelta.x;
			refToLeftTop.y += (1 - pivot.y) * sizeDelta.y;

			Vector2 targetAnchoredPos = refToLeftTop + currentElement.anchoredPosition;

			_layoutGroupTransform.anchoredPosition -= targetAnchoredPos;
			_content.anchoredPosition += targetAnchoredPos;

			if (onElementFocused != null)
				onElementFocused(index);
		}

		public void SetDefaultElement(int index) {
			// Stored as uint and read only by Start.
			_defaultElementIndex = (uint)index;
		}
	}
}
