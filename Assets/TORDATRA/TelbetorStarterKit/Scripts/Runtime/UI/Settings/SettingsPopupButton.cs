/*
 * Button that asks PopupView to show the SettingsPopup when clicked.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class SettingsPopupButton : ButtonController {
		protected override void Awake()
		{
			base.Awake();
			this._button.onClick.AddListener(this.ShowSettingsPopup);
		}

		private void ShowSettingsPopup()
		{
			PopupView.ShowPopup<SettingsPopup>();
		}
	}
}
