using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class GachaButton<T> : ButtonController where T : GachaPopup
	{
		[SerializeField] protected string _poolName = "Default";

		protected override void Awake()
		{
			base.Awake();
			_button.onClick.AddListener(OnClick);
		}

		private void OnClick()
		{
			if (!SingletonMB<SkinManager>.instance.CanRollGacha(_poolName))
				return;

			SkinData skin = SingletonMB<SkinManager>.instance.UnlockRandomSkin(_poolName);
			// The parameters go in before ShowPopup, so the popup opens with the rolled skin.
			PopupView.GetPopup<T>().SetParameters(skin);
			PopupView.ShowPopup<T>();
		}
	}
}
