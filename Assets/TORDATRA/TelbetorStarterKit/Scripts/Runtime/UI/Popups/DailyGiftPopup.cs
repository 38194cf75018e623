/*
 * Popup that lists each daily gift reward as a row and lets the user claim today's.
 * SetDailyGiftData must be called before the popup shows. OnShow fills the title and description,
 * labels the main button as claim or close depending on HasReward, and creates one DailyGiftItem
 * per reward under the layout group. OnClose destroys those rows, so the next show builds them
 * fresh.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Generates a list of rewards rewards days as necessary to populate a
	/// daily gift popup and give the user an incentive to login every day.
	/// </summary>
	public class DailyGiftPopup : Popup
	{
		#region Inspector properties
		[SerializeField] protected LocalizationKey _titleTextId;
		[SerializeField] protected LocalizationKey _descriptionTextId;
		[SerializeField] protected LocalizationKey _buttonTextId;
		[SerializeField] protected LocalizationKey _closeButtonTextId;
		[SerializeField] protected DailyGiftItem _dailyGiftItemPrefab;
		[SerializeField] protected Transform _verticalLayoutGroup;
		#endregion

		protected DailyGift _dailyGift;
		protected DailyGiftItem[] _items;

		#region Public methods
		public void SetDailyGiftData(DailyGift dailyGift)
		{
			this._dailyGift = dailyGift;
		}
		#endregion

		#region Protected methods
		protected override void OnShow()
		{
			_titleTextUI.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_titleTextId);
			_contentTextUI.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_descriptionTextId);

			if (_dailyGift.HasReward())
			{
				_mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_buttonTextId);
			}
			else
			{
				_mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_closeButtonTextId);
			}
			
			SetUIElementsActive (true, true, true, false);

			_items = new DailyGiftItem[_dailyGift.dailyGiftRewards.Length];
			
			for (int i = 0; i < _items.Length; i++)
			{
				_items[i] = Instantiate(_dailyGiftItemPrefab, _verticalLayoutGroup);
				// Days are numbered from 1, and the row whose index equals currentStep is marked
				// as today; with step 0 the first row is today.
				_items[i].SetParameters(i + 1, _dailyGift.dailyGiftRewards[i], i == _dailyGift.currentStep);
			}
			
			_verticalLayoutGroup.gameObject.SetActive(true);
		}

		public override void OnMainButtonPressed()
		{
			// Claims only when the button shows the claim label, which OnShow set only when a
			// reward was available.
			if (_mainBtnText.text == SingletonMB<LocalizationManager>.instance.GetLocalizedString(_buttonTextId))
			{
				_dailyGift.GiveReward();
			}
		}
		
        public override void OnClose()
        {
            foreach (var item in _items)
            {
                 Destroy(item.gameObject);
			}	
			
			_items = null;
		}
		#endregion
	}
}
