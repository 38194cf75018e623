/*
 * Toggle button bound to the static Vibration on/off setting.
 */
namespace TORDATRA.TelbetorStarterKit
{
	public class ToggleVibrationButton : ToggleButton {
		#region Protected methods
		protected override bool GetValue()
		{
			return Vibration.isEnabled;
		}

		protected override void OnToggle()
		{
			Vibration.Toggle();
		}
		#endregion
	}
}
