/*
 * Daily gift entry that, after the base setup, tints the day bullet for today's entry and, for a
 * secret gift reward, shows the secret object in place of the currency text.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class DriftDailyGiftItem : DailyGiftItem
{
    [SerializeField]
    private Image _dayBulletBackground;

    [SerializeField]
    private GameObject _secretBallz;

    [SerializeField]
    private Color _todayColor = Color.green;

    public override void SetParameters(int day, DailyGiftReward reward, bool isToday)
    {
        base.SetParameters(day, reward, isToday);

        if (isToday)
        {
            _dayBulletBackground.color = _todayColor;
        }

        // Any other reward type leaves both objects as the base call set them.
        SGSecretGiftReward sgReward = reward as SGSecretGiftReward;
        if (sgReward != null)
        {
            _secretBallz.SetActive(true);
            _currencyText.gameObject.SetActive(false);
        }
    }
}
