/*
 * Pauses the current game mode when the popup opens and continues it on close, but only for a
 * SpinnyGunMode game. While open, it shows only the pause buttons and hides the credits,
 * restore-purchase, GDPR and rate-us objects. OnClose switches those objects back on before
 * base.OnClose runs.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGPausePopup : Popup
{
    [SerializeField] private GameObject _pauseBtns;
    [SerializeField] private GameObject _credits;
    [SerializeField] private GameObject _restorePurchase;
    [SerializeField] private GameObject _GDPR;
    [SerializeField] private GameObject _rateUs;
    
    
    protected override void OnShow()
    {
        // The cast gives null for any other mode, and then nothing is paused.
        GameMode<SpinnyGunMode> gameMode = MainProcess.instance.currentMode() as GameMode<SpinnyGunMode>;
        if (gameMode != null)
        {
            gameMode.Pause();
        }

        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.LKEY_PAUSE);
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.LKEY_OK);
        
        SetUIElementsActive(
            title:true,
            text:false,
            mainButton:true,
            additionalButton:true);
        
        _pauseBtns.SetActive(true);
        _credits.SetActive(false);
        _restorePurchase.SetActive(false);
        _GDPR.SetActive(false);
        _rateUs.SetActive(false);
    }
    public override void OnClose()
    {
        _credits.SetActive(true);
        _restorePurchase.SetActive(true);
        _GDPR.SetActive(true);
        _rateUs.SetActive(true);
        base.OnClose();
        // Continue is called only when the current mode passes the same type check used in OnShow.
        GameMode<SpinnyGunMode> gameMode = MainProcess.instance.currentMode() as GameMode<SpinnyGunMode>;
        if (gameMode != null)
        {
            gameMode.Continue();
        }
    }
}
