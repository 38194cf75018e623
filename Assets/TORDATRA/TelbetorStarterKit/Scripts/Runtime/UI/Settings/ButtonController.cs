using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Base of the components driving the Button they sit on.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public abstract class ButtonController : MonoBehaviour {
		protected Button _button;

		/// <summary>
		/// Subclasses overriding Awake must call base.Awake before using _button.
		/// </summary>
		protected virtual void Awake()
		{
			_button = GetComponent<Button>();
		}
	}
}
