/*
 * Daily gift reward asset that adds a fixed currency amount, queues a CurrencyPopup showing that
 * amount and plays an optional sound; the step argument is not used.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "CurrencyDailyReward", menuName = "Daily Reward/Currency", order = 1)]
    public class CurrencyReward : DailyGiftReward
    {
        [SerializeField] private int _amount;
        [SerializeField] private string _sound;

        public int amount { get { return _amount; } }

        public override void GiveReward(int step)
        {
            // Passing true sets StatsManager.preventDisplayUpdate for this change, so
            // onCurrencyChanged listeners can tell it apart from ordinary pickups.
            SingletonMB<StatsManager>.instance.AddCurrency(_amount, true); // Don't update the display!

            CurrencyPopup rewardPopup = PopupView.GetPopup<CurrencyPopup>();
            rewardPopup.SetAmount(_amount);
            
            PopupView.QueuePopup(rewardPopup);
            
            if (!string.IsNullOrEmpty(_sound))
            {
                SingletonMB<SoundManager>.instance.PlaySfx(_sound);
            }
        }
    }
}
