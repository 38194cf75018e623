/*
 * Quit confirmation popup: a localized question with yes and no buttons, where yes calls
 * Application.Quit.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class ExitPopup : Popup
	{
        protected override void OnShow ()
		{
			_contentTextUI.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.Common_Quit);
            _mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.Common_Yes);
            _additionalBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.Common_No);
			SetUIElementsActive (false, true, true, true);
		}

		public override void OnMainButtonPressed ()
		{
			// Application.Quit has no effect in the editor.
			Application.Quit ();
		}
	}
}
