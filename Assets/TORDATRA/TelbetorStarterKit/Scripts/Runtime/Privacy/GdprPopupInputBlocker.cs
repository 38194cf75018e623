/*
 * Enables this object's Canvas while the SDK shows its GDPR popup and disables it again on
 * consent, so the Image covers the UI beneath it only during that time. On Android the object
 * destroys itself instead.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	[RequireComponent(typeof(Image))]
	public class GdprPopupInputBlocker : MonoBehaviour
	{
		private Canvas _canvas;

		private void Awake()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				Destroy(gameObject);
				return;
			}

			_canvas = GetComponent<Canvas>();
			_canvas.enabled = false;

			TelbetorSdkManager.onShowGdprPopup += BlockInputs;
			TelbetorSdkManager.onGdprConsent += AllowInputs;
			
			// Catches a popup that was already showing before this Awake subscribed to the event.
			if (SingletonMB<TelbetorSdkManager>.instance.isShowingGdprPopup)
			{
				BlockInputs();
			}
		}

		private void OnDestroy()
		{
			TelbetorSdkManager.onShowGdprPopup -= BlockInputs;
			TelbetorSdkManager.onGdprConsent -= AllowInputs;
		}
		
		private void AllowInputs(bool obj)
		{
			_canvas.enabled = false;
		}

		private void BlockInputs()
		{
			_canvas.enabled = true;
		}
	}
}
