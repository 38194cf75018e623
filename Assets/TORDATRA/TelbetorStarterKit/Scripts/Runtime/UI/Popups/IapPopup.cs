/*
 * Popup shown during IAP purchase and restore. _type decides what OnShow shows: Error shows the
 * error text, any other type the loading text. ShowErrorPopup sets Error before asking PopupView
 * to show the popup. OnClose resets the type to Purchase, so the next plain show is a loading
 * popup again. UpdatePopup replaces the text of a popup that is already open with the text for the
 * given outcome and activates the main button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Popup which appears when purchasing IAP or restoring IAP.
	/// By default has an error state which can be shown with ShowErrorPopup(), which defines _type, shows the popup, and
	/// allows the user to close it
	/// </summary>
	public class IapPopup : Popup
	{
		#region Inspector properties
		[SerializeField] protected LocalizationKey _loadingTextId;
		[SerializeField] protected LocalizationKey _errorTextId;
		[SerializeField] protected LocalizationKey _restoreTextId;
		[SerializeField] protected LocalizationKey _purchaseTextId;
		[SerializeField] protected LocalizationKey _buttonTextId;
		[SerializeField] protected LocalizationKey _restoreFailedId;
		#endregion

		private IapPopupType _type;

		#region Public methods

		public void ShowErrorPopup()
		{
			_type = IapPopupType.Error;
			PopupView.ShowPopup<IapPopup>();
		}
		#endregion

		#region Protected methods
		
		protected override void OnShow ()
		{
			var isErrorPopup = _type == IapPopupType.Error;
			
			_contentTextUI.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(isErrorPopup ? _errorTextId : _loadingTextId);
			_mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_buttonTextId);
			
			SetUIElementsActive (false, true, isErrorPopup, false);
		}

		

		public void UpdatePopup(IapPopupType type)
		{
			var popupText = String.Empty;
			switch (type)
			{
				case IapPopupType.Purchase:
					popupText = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_purchaseTextId);
					break;
				case IapPopupType.Restore:
					popupText = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_restoreTextId);
					break;
				case IapPopupType.Error:
					popupText = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_errorTextId);
					break;
				case IapPopupType.RestoreFailed:
					popupText = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_restoreFailedId);
					break;
				// An unlisted type leaves the content text empty.
				default:
					break;
			}

			_contentTextUI.text = popupText;
			// The button is activated for every type, including an unlisted one.
			_mainButton.gameObject.SetActive(true);
			
		}

        public override void OnClose()
        {
	        _type = IapPopupType.Purchase;
        }
        #endregion
    }


}
