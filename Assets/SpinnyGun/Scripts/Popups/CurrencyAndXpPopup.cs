/*
 * Reward popup whose text names XP, coins or both, chosen from the amounts given to SetAmounts,
 * which must be called before the popup is shown.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using CaldeLin;

public class CurrencyAndXpPopup : Popup
{
    [SerializeField]
    protected LocalizationKey _currencyRewardTextId;
    [SerializeField]
    protected LocalizationKey _xpRewardTextId;
    [SerializeField]
    protected LocalizationKey _xpAndCoinsRewardTextId;
    [SerializeField]
    protected LocalizationKey _buttonTextId;

    protected string _format;
    protected int _currencyAmount;
    protected int _xpAmount;

    public void SetAmounts(int currencyAmount, int xpAmount)
    {
        _currencyAmount = currencyAmount;
        _xpAmount = xpAmount;
    }

    /// <summary>
    /// When both amounts are non-zero, the combined text is used with XP as {0} and coins as {1}.
    /// XP alone uses the XP text. Otherwise the coin text is used, even when both amounts are 0.
    /// </summary>
    protected string Format()
    {
        if (_xpAmount != 0 && _currencyAmount != 0)
        {
            _format = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_xpAndCoinsRewardTextId);
            return string.Format(_format,_xpAmount, _currencyAmount);
        }
        if (_xpAmount != 0)
        {
            _format = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_xpRewardTextId);
            return string.Format(_format, _xpAmount);
        }
        _format = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_currencyRewardTextId);
        return string.Format(_format, _currencyAmount);
    }

    /// <summary>
    /// Builds the content text from the stored amounts each time the popup is shown.
    /// </summary>
    protected override void OnShow()
    {
        _contentTextUI.text = Format();
        _mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_buttonTextId);
        SetUIElementsActive(false, true, true, false);
    }
}
