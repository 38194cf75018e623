/*
 * On each show, fills the title and main button with the localized Settings and Close strings,
 * shows only the title and main button, and activates the settings buttons.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// A standard Settings popup, with buttons and title.
/// </summary>
public class SettingsPopup : TORDATRA.TelbetorStarterKit.Popup {
	[SerializeField]
	private GameObject _settingsBtns = null;

	protected override void OnShow() {
		_titleTextUI.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.Common_Settings);
		_mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.Popup_Close);
		SetUIElementsActive(true, false, true, false);

		_settingsBtns.SetActive(true);
	}
}
