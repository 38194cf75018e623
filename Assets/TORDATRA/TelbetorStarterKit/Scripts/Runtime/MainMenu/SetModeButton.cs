/*
 * Button that asks MainProcess to switch to the mode index set in the inspector when clicked.
 */
using UnityEngine;

public class SetModeButton : TORDATRA.TelbetorStarterKit.ButtonController {
	#region Inspector properties
	[SerializeField] private int _modeId;
	#endregion

	protected override void Awake()
	{
		base.Awake();
		_button.onClick.AddListener(() => TORDATRA.TelbetorStarterKit.MainProcess.instance.SetMode(_modeId));
	}		
}
