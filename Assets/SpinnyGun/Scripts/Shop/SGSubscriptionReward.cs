/*
 * Asset-menu-created subscription reward. When granted, it adds the configured currency amount
 * through the stats manager and then plays an optional sound effect.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SubscriptionReward", menuName = "Subscription Reward/Currency", order = 1)]
public class SGSubscriptionReward : SubscriptionReward
{
    [SerializeField] private int _amount;
    [SerializeField] private string _sound;

    public int amount { get { return _amount; } }

    public override void GiveReward()
    {
        // The second argument of AddCurrency is false here.
        TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.StatsManager>.instance.AddCurrency(_amount, false);
        // Leaving the sound name empty skips the effect.
        if (!string.IsNullOrEmpty(_sound))
        {
            TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.SoundManager>.instance.PlaySfx(_sound);
        }
    }
}
