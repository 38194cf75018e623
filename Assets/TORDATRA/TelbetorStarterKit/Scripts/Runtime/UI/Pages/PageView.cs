/*
 * Hosts a set of pages that ScrollSnap scrolls between. On initialization it instantiates each
 * page prefab under the container, sizes the pages to this view's width and tells ScrollSnap which
 * page is the default. ScrollSnap then reports focus by index, and PageView raises onPageFocused,
 * hides the page it leaves, switches MainProcess to the new page's mode when it has one, and
 * focuses the new page. It also opens or closes itself on mode changes, and each open focuses a
 * requested or default page.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TORDATRA.TelbetorStarterKit {
	[RequireComponent(typeof(ScrollSnap))]
	public class PageView : View {
		public delegate void PageFocusedDelegate(Page page);
		public event PageFocusedDelegate onPageFocused;

		[SerializeField]
		private Transform _pageContainer = null;

		[SerializeField]
		private List<Page> _pages = null;

		[SerializeField]
		private string _defaultPageId = null;

		[SerializeField]
		private Page[] _pagesToExcludeOnSoftLaunch = null;

		/// <summary>
		/// Page id wanted by the next OnOpen only; that open clears it whether or not a page
		/// matched.
		/// </summary>
		private string _pageOnNextOpen = null;

		[SerializeField, Tooltip("Index of the Mode that will show this view (set to negative if none).")]
		private int _showModeId = -1;

		[SerializeField, Tooltip("Index of the Mode that will close this view (set to negative if none).")]
		private int _closeModeId = -1;

		private ScrollSnap _scrollSnap;
		/// <summary>
		/// Index of the page currently shown; OnPageFocused hides this page before moving to
		/// another index.
		/// </summary>
		private int _lastPageIndex;
		private int _defaultPageIndex;

		public ScrollSnap GetScrollSnap() {
			return _scrollSnap;
		}

		/// <summary>
		/// Runs on SafeAreaAdapter.OnWidthMatched and sets preferredWidth on the pages that have a
		/// LayoutElement, so a layout group can size them to the new width.
		/// </summary>
		private void OnWidthMatched(float newWidth)
		{
			for (int i = 0; i < _pages.Count; i++)
			{
				if (_pages[i].GetComponent<LayoutElement>() != null)
				{
					_pages[i].GetComponent<LayoutElement>().preferredWidth = newWidth;
				}
			}
		}

		protected override void OnInitialize() {
			MainProcess.onModeChanged += OnModeChanged;
			SafeAreaAdapter.OnWidthMatched += OnWidthMatched;

			for (int i = 0; i < _pages.Count; i++) {
				Page newInstance = Instantiate(_pages[i], _pageContainer);
				newInstance.name = _pages[i].name;
				newInstance.Initialize(this, i);
				// From here on _pages holds the scene instances, not the prefabs, so every later
				// index or id lookup reaches the instances.
				_pages[i] = newInstance;
			}

			ResizePages();

			_scrollSnap = GetComponent<ScrollSnap>();
			_scrollSnap.onElementFocused += OnElementFocused;

			// Stays 0 when no page id equals _defaultPageId.
			_defaultPageIndex = 0;
			for (int i = 0; i < _pages.Count; i++) {
				if (_pages[i].id.Equals(_defaultPageId)) {
					_defaultPageIndex = i;
					break;
				}
			}
			// ScrollSnap reads this index only in its Start, so it takes effect only if this runs
			// before that Start.
			_scrollSnap.SetDefaultElement(_defaultPageIndex);
			_scrollSnap.onElementFocused += OnPageFocused;

			// Because this starts at the default index, a later focus event for the default page
			// makes OnPageFocused return without hiding anything.
			_lastPageIndex = _defaultPageIndex;

			ScrollEventRelay[] scrollEventRelays = GetComponentsInChildren<ScrollEventRelay>(true);
			foreach (ScrollEventRelay scrollEventRelay in scrollEventRelays) {
				scrollEventRelay.SetTargetScrollRect(GetComponent<ScrollRect>());
			}
		}

		private void OnElementFocused(int index) {
			if (onPageFocused != null) {
				onPageFocused(_pages[index]);
			}
		}

		private void OnModeChanged(Mode newMode, Mode previousMode) {
			if (_showModeId == newMode.id) {
				Open();
			} else if (_closeModeId == newMode.id) {
				Close();
			}
		}

		private void OnDestroy() {
			MainProcess.onModeChanged -= OnModeChanged;
			SafeAreaAdapter.OnWidthMatched -= OnWidthMatched;
			_scrollSnap.onElementFocused -= OnElementFocused;
		}

		/// <summary>
		/// If the chosen page is already focused, ScrollSnap returns early and no focus event
		/// fires.
		/// </summary>
		protected override void OnOpen() {
			string toFocus = string.IsNullOrEmpty(_pageOnNextOpen) ? _defaultPageId : _pageOnNextOpen;
			for (int i = 0; i < _pages.Count; i++) {
				if (_pages[i].id.Equals(toFocus)) {
					Focus(i);
					_pageOnNextOpen = null;
					return;
				}
			}

			UnityEngine.Debug.LogErrorFormat("The Page of id '{0}' was not found", toFocus);
			_pageOnNextOpen = null;
		}

		public void Focus(string id) {
			for (int i = 0; i < _pages.Count; i++) {
				if (_pages[i].id.Equals(id)) {
					Focus(i);
					return;
				}
			}
			UnityEngine.Debug.LogErrorFormat("The Page of id '{0}' was not found", id);
		}

		public void Focus(int pageNumber) {
			_scrollSnap.FocusElement(pageNumber);
		}

		public void SetPageOnNextOpen(string page) {
			_pageOnNextOpen = page;
		}

		private void OnPageFocused(int index) {
			if (index == _lastPageIndex) return;

			_pages[_lastPageIndex].Hide();

			int relatedModeId = _pages[index].modeId;
			// A negative modeId leaves the current mode unchanged.
			if (relatedModeId >= 0) MainProcess.instance.SetMode(relatedModeId);

			_pages[index].Focus();
			_lastPageIndex = index;
		}

		private void ResizePages() {
			// Uses this view's width at initialization; later width changes reach the pages only
			// through OnWidthMatched.
			float width = (transform as RectTransform).rect.width;

			foreach (Page page in _pages) {
				RectTransform pageRectTransform = page.transform as RectTransform;
				Vector2 newSize = pageRectTransform.sizeDelta;
				newSize.x = width;
				pageRectTransform.sizeDelta = newSize;
			}
		}

		#region Callback triggered by clicking a single footer button
		public void OnButtonFooterClicked(int indexButtonClicked)
		{
			if(indexButtonClicked<0 || indexButtonClicked > _pages.Count)
			{
				UnityEngine.Debug.LogError(indexButtonClicked + " invalid index");
				return;
			}

			// ScrollSnap clamps the index to the range of its children.
			Focus(indexButtonClicked);
		}

		#endregion Callback triggered by clicking a single footer button

		#region Soft Launch

		/// <summary>
		/// Calls to this compile away unless SOFT_LAUNCH is defined. After RemoveAt, j is
		/// decremented so the page shifted into slot j is also checked.
		/// </summary>
		[Conditional("SOFT_LAUNCH")]
		private void RemovePagesFromSoftLaunch() {
			for (int j = 0; j < _pages.Count; j++) {
				foreach (Page page in _pagesToExcludeOnSoftLaunch) {
					if (_pages[j] == page) {
						_pages.RemoveAt(j);
						j--;
					}
				}
			}
		}

		#endregion Soft Launch

		/// <summary>
		/// On the default page Back opens the exit popup; on any other page it returns to the
		/// default page.
		/// </summary>
		public override void OnBackButton() {
			if (_lastPageIndex == _defaultPageIndex) {
				PopupView.ShowPopup<ExitPopup>();
			} else {
				Focus(_defaultPageIndex);
			}
		}
	}
}
