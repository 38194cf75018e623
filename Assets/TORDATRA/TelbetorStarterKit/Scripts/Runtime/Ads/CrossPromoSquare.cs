/*
 * Places a cross-promotion square at this UI element's screen position through the SDK manager,
 * and hides it while a popup is open. It listens for popup show. On show it hides the square and
 * switches to listening for popup close. On close it switches back and shows the square again only
 * if the game-over manager's last ad was the cross promo. _isShowingSquare keeps Hide from calling
 * the SDK when no square is up.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public class CrossPromoSquare : MonoBehaviour
    {
	    private bool _isShowingSquare;
	    private Camera _uiCamera;

        private void Awake()
        {
	        // The root canvas's world camera converts this element's position to screen space in
	        // Show; it is null for a screen-space overlay canvas.
	        var canvas = GetComponentInParent<Canvas>().rootCanvas;
	        _uiCamera = canvas.worldCamera;
        }

        private void OnEnable()
        {
	        PopupView.onPopupShow += OnPopupShow;
        }

        private void OnPopupShow()
        {
	        Hide();
            // Only one of the two handlers is subscribed at a time, so repeated popup shows don't
            // stack close handlers.
            PopupView.onPopupShow -= OnPopupShow;
	        PopupView.onPopupClose += OnPopupClose;
        }

        private void OnPopupClose()
        {
            PopupView.onPopupClose -= OnPopupClose;
            PopupView.onPopupShow += OnPopupShow;
            if (SingletonMB<GameOverManager>.instance.lastAd == GameOverAd.CrossPromo)
            {
	            Show();
            }
        }
        
        private void OnDisable()
        {
	        PopupView.onPopupShow -= OnPopupShow;
	        PopupView.onPopupClose -= OnPopupClose;
			Hide();
        }

        public void Show()
        {
	        if (SingletonMB<AdsManager>.instance.IsAdsDisabled())
	        {
		        return;
	        }

	        _isShowingSquare = true;
	        
	        // With no camera, as on an overlay canvas, the world position is already in screen
	        // pixels, so it is passed unchanged.
	        Vector2 where = _uiCamera != null ? _uiCamera.WorldToScreenPoint(transform.position) : transform.position;
	        SingletonMB<TelbetorSdkManager>.instance.ShowSquare(where);
        }

        public void Hide()
        {
	        if (_isShowingSquare)
	        {
		        _isShowingSquare = false;
		        var sdkManager = SingletonMB<TelbetorSdkManager>.instance;
				if (sdkManager != null)
				{
					sdkManager.HideSquare();
				}
	        }
        }
    }
}
