/*
 * Page listing the skins of one category and marking the selected one. On initialization the
 * subclass creates the items, every SkinItemView child is cached, the page subscribes to skin
 * selected, unlocked and locked events, and the selection marker moves to the current skin. A lock
 * change refreshes only the matching item, and hiding or focusing scrolls the marker to the
 * vertical centre.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public abstract class InventoryPage : Page
	{
		[SerializeField] protected string _category;
		[SerializeField] protected SkinItemView _skinItemPrefab;
		[SerializeField] protected RectTransform _itemSelection;
		[SerializeField] protected ScrollRect _scrollRect;
		[SerializeField] protected Transform _socialItemsContainer;

		/// <summary>
		/// Filled after OnPopulateWithItems, so it includes the items the subclass created; it
		/// stays null until OnInitialize runs.
		/// </summary>
		private SkinItemView[] _skinItems;

		#region Protected methods
		protected override void OnInitialize()
		{
			OnPopulateWithItems();
			_skinItems = GetComponentsInChildren<SkinItemView>();
			SkinManager.onSkinSelected += SkinSelectionCallback;
			SkinManager.onSkinUnlocked += OnSkinUnlocked;
			SkinManager.onSkinLocked += OnSkinLocked;
			
			// Forces a layout pass so item positions are current before the marker moves.
			Canvas.ForceUpdateCanvases();
			SkinSelectionCallback(SingletonMB<SkinManager>.instance.GetSelectedSkin(_category), _category);
		}

		private void OnSkinUnlocked(SkinData unlockedSkin, bool isGacha)
		{
			foreach (var skinItem in _skinItems) 
			{
				if (skinItem.data == unlockedSkin)
				{
					skinItem.RefreshLockStatus();
					break;
				}	
			}
		}
		
		private void OnSkinLocked(SkinData lockedSkin)
		{
			foreach (var skinItem in _skinItems) 
			{
				if (skinItem.data == lockedSkin)
				{
					skinItem.RefreshLockStatus();
					break;
				}
			}
		}

		protected override void OnHide()
		{
			CenterOnSelectedItem();
		}

		protected override void OnFocused()
		{
			CenterOnSelectedItem();
		}

		protected virtual void Start()
		{
			
			// The selection is repeated only once OnInitialize has filled the items.
			if (_skinItems == null)
			{
				return;
			}

			Canvas.ForceUpdateCanvases();
			SkinSelectionCallback(SingletonMB<SkinManager>.instance.GetSelectedSkin(_category), _category);
		}

		protected virtual void OnDestroy()
		{
			SkinManager.onSkinSelected -= SkinSelectionCallback;
			SkinManager.onSkinUnlocked -= OnSkinUnlocked;
			SkinManager.onSkinLocked -= OnSkinLocked;
		}
		
		private void SkinSelectionCallback(SkinData selectedSkin, string skinCategory)
		{
			// The event is shared by all inventory pages, so selections in other categories are
			// ignored.
			if (skinCategory != _category)
				return;
			foreach (var skinItem in _skinItems) 
			{
				if (skinItem.data == selectedSkin)
				{
					OnSkinSelected(skinItem);
					return;
				}
			}

			Debug.LogError("Could not find item view of the selected skin.");
		}

		protected virtual void OnSkinSelected(SkinItemView item)
		{
			item.RefreshLockStatus();
			// Reparents the marker under the item and draws it last, so it sits on top at the
			// item's origin.
			_itemSelection.SetParent(item.transform);
			_itemSelection.SetAsLastSibling();
			_itemSelection.localPosition = Vector3.zero;
		}
		protected abstract void OnPopulateWithItems();
		#endregion

		#region Public methods
		protected void CenterOnItem(RectTransform itemToCenter)
		{
			_scrollRect.verticalNormalizedPosition = GetNormalizedPosition(itemToCenter, _scrollRect);
		}

		public virtual void CenterOnSelectedItem()
		{
			if(_itemSelection != null && _scrollRect != null)
				CenterOnItem(_itemSelection);
		}

		public static float GetNormalizedPosition(RectTransform itemToCenter, ScrollRect scrollrect)
		{
			if (itemToCenter == null || scrollrect == null)
				return 0f;
			// The distance is the item's vertical offset from the content pivot, and the scroll
			// range is the content height minus the viewport height. For content 1000 and viewport
			// 400 the range is 600; an item 500 down gives (600 - 500 + 200) / 600 = 0.5.
			float distanceFromContentOrigin = Mathf.Abs(scrollrect.content.transform.InverseTransformPoint(itemToCenter.position).y);
			float maxScrollableDistanceFromContentOrigin = scrollrect.content.rect.height - scrollrect.viewport.rect.height;
			// Content no taller than the viewport can't scroll, so the top position 1 is returned.
			if (maxScrollableDistanceFromContentOrigin <= 0f)
				return 1f;
			float normalizedPosition = (maxScrollableDistanceFromContentOrigin - distanceFromContentOrigin + scrollrect.viewport.rect.height / 2) / maxScrollableDistanceFromContentOrigin;
			normalizedPosition = Mathf.Clamp01 (normalizedPosition);
			return normalizedPosition;
		}
		#endregion
	}
}
