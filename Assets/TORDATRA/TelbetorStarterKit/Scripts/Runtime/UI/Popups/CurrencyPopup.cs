/*
 * Popup that announces a currency amount. OnShow formats the localized reward string with the
 * amount last passed to SetAmount, which is 0 if it was never called, and sets the button label.
 * The format string is looked up once and cached in _format, so a later language change does not
 * alter it.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class CurrencyPopup : Popup
	{
		#region Inspector properties
		[SerializeField] protected LocalizationKey _rewardTextId;
		[SerializeField] protected LocalizationKey _buttonTextId;
		#endregion

		protected string _format;
		protected int _currencyAmount;

		#region Public methods
		public void SetAmount (int amount)
		{
			_currencyAmount = amount;
		}
		#endregion

		#region Private methods
		protected string Format ()
		{
			if (_format == null) {
				_format = SingletonMB<LocalizationManager>.instance.GetLocalizedString (_rewardTextId);
			}

			return string.Format(_format, _currencyAmount);
		}
		#endregion

		#region Protected methods
		protected override void OnShow ()
		{
			_contentTextUI.text = Format ();
			_mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_buttonTextId);			
			SetUIElementsActive (false, true, true, false);
		}
		#endregion
	}
}
