/*
 * Daily gift entry that fills in its day label and reward amount, then colors and toggles its
 * elements by comparing its day with the current reward day and the time left until that reward.
 * Claimable and earlier days get the past colors, while upcoming days get the not-past colors. A
 * secret gift whose gun is not yet rewarded swaps the amount for the secret gun display.
 * GetCurrencyReward and GetCoinPosition give callers the amount and the coin icon position after
 * setup.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using CaldeLin;

public class SGDailyGiftItem : DailyGiftItem
{
    [SerializeField]
    private Image _dayBulletBackground;

    [SerializeField]
    private Image _dailyGiftItemBackground;

    [SerializeField]
    private Image _coinIcone;

    [SerializeField]
    private GameObject _rewardAmount;

    [SerializeField]
    private GameObject _rewardTakenIcon;

    [SerializeField]
    private Color _pastColor;
    
    [SerializeField]
    private Color _pastTextColor; 

    [SerializeField]
    private Color _notPastColor;
    
    [SerializeField]
    private Color _notPastTextColor;

    [SerializeField]
    private GameObject _secretGunObject;
    [SerializeField]
    private Text _secretGunText;
    [SerializeField]
    private Image _secretGunBackground;

    /// <summary>
    /// Amount last read from a currency or secret gift reward; set to 0 when the secret gun display
    /// is shown.
    /// </summary>
    private int _currencyReward;

    public int GetCurrencyReward()
    {
        return _currencyReward;
    }

    /// <summary>
    /// Hidden first so the secret gun only shows when the check at the end turns it on.
    /// </summary>
    public override void SetParameters(int day, DailyGiftReward reward, int currentDayReward, System.TimeSpan timeSpanUntilReward)
    {
        _secretGunObject.SetActive(false);

        SGSecretGiftReward sgReward = reward as SGSecretGiftReward;

        if (_dayText != null)
        {
            string text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_formatLocalizationId);
            _dayText.text = string.Format(text, day);
        }

        CurrencyReward currencyReward = reward as CurrencyReward;

        if (_currencyText != null)
        {
            if (currencyReward != null)
            {
                _currencyText.text = "+ " + currencyReward.amount;
                _currencyReward = currencyReward.amount;
            }
        }

        // Runs after the currency check, so a secret gift reward's amount is the one left in the
        // text and field.
        SGSecretGiftReward secretGiftReward = reward as SGSecretGiftReward;

        if (_currencyText != null)
        {
            if (secretGiftReward != null)
            {
                _currencyText.text = "+ " + secretGiftReward.amount;
                _currencyReward = secretGiftReward.amount;
            }
        }

        // Four cases: a later day is upcoming; today with no time left is ready; today with under
        // a day left is waiting; anything else, an earlier day or today with a day or more left,
        // shows as taken. For example, with current day 3, day 2 is taken and day 4 is upcoming.
        if (day > currentDayReward)
        {
            SetNotPastBackground();
            SetRewardNotReadyElements();
        }
        else if (day == currentDayReward && timeSpanUntilReward <= System.TimeSpan.Zero)
        {
            SetPastBackground();
            SetRewardReadyElements();
        }
        else if (day == currentDayReward && timeSpanUntilReward > System.TimeSpan.Zero && timeSpanUntilReward < System.TimeSpan.FromDays(1))
        {
            SetNotPastBackground();
            SetRewardNotReadyElements();
        }
        else
        {
            SetPastBackground();

            SetRewardTakenElements();
        }

        // Overrides the state chosen above: the amount and taken icon are hidden and the entry
        // counts as 0 coins.
        if(sgReward != null && !sgReward.IsGunGiftRewarded())
        {
            _rewardAmount.SetActive(false);
            _rewardTakenIcon.SetActive(false);
            _secretGunObject.SetActive(true);
            _currencyReward = 0;
        }
    }
    
    private void SetPastBackground()
    {
        _dailyGiftItemBackground.color = _pastColor;
        _dayBulletBackground.color = _pastColor;
        _dayText.color = _pastTextColor;
        _currencyText.color = _pastTextColor;
        _secretGunBackground.color = _pastTextColor;
        _secretGunText.color = _pastTextColor;
    }

    private void SetNotPastBackground()
    {
        _dailyGiftItemBackground.color = _notPastColor;
        _dayBulletBackground.color = _notPastColor;
        _dayText.color = _notPastTextColor;
        _currencyText.color = _notPastTextColor;
        _secretGunBackground.color = _notPastTextColor;
        _secretGunText.color = _notPastTextColor;
    }

    private void SetRewardTakenElements()
    {
        _rewardAmount.SetActive(false);
        _rewardTakenIcon.SetActive(true);
    }

    /// <summary>
    /// Ready and not-ready differ only in the coin icon color.
    /// </summary>
    private void SetRewardReadyElements()
    {
        _rewardAmount.SetActive(true);
        _rewardTakenIcon.SetActive(false);
        _coinIcone.color = _pastTextColor;
    }

    private void SetRewardNotReadyElements()
    {
        _rewardAmount.SetActive(true);
        _rewardTakenIcon.SetActive(false);
        _coinIcone.color = _notPastTextColor;
    }

    public Vector3 GetCoinPosition()
    {
        return _coinIcone.transform.position;
    }
}
