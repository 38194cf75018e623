/*
 * Popup for trying a gun. On show it raises onShow with the gun's position. Its fire button raises
 * onFire on pointer down and onFireStop on pointer up. Closing stops firing, hides the gun UI and
 * raises onClose.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGPremiumSkinTestPopup : Popup
{
    public static event Action<Vector3> onShow;
    public static event Action onClose;
    public static event Action onFire;
    public static event Action onFireStop;

    [SerializeField] private Transform _gunPosition;
    [SerializeField] private GunUI _gunUI;

    protected override void OnShow()
    {
        SetUIElementsActive(false, false, true, false);
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.LKEY_OK);

        onShow?.Invoke(_gunPosition.position);
    }

    // Fire button (pointer down / up)
    public void OnPointerDownFire()
    {
        onFire?.Invoke();
    }

    public void OnPointerUpFire()
    {
        onFireStop?.Invoke();
    }

    public override void OnClose()
    {
        base.OnClose();
        // Stops firing even if the pointer never came up before the close.
        onFireStop?.Invoke();
        _gunUI.Hide();
        onClose?.Invoke();
    }
}
