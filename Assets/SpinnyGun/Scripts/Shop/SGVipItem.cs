/*
 * A subscription shop item that unlocks two skins, turns off ads and pays a daily reward while the
 * subscription is valid. Buying the item, or a valid subscription check, goes through
 * EnableSubscription, which stamps a local day count in PlayerPrefs and grants the reward once per
 * day count. An invalid check turns ads back on and locks both skins. The subscription and reward
 * flags are static, so they are shared by all instances and can be read without one.
 * CheckSubscriptionReward only raises the reward flag, and HasReceiveDailySubscriptionReward
 * clears it and stamps today.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using System;
using UnityEngine.Advertisements;

[CreateAssetMenu (fileName = "VipItem", menuName = "Shop/SG VIP Item")]
public class SGVipItem : SkinItem
{
    private const string DAY_SUBSCRIPTION_KEY = "day_subscription_reward";

    public int currencyPerDay;
    public SkinData skin2;
    [SerializeField] private SubscriptionReward _subscriptionReward;

    public override void Restore()
    {
        base.Restore();
    }

    protected override void OnBought()
    {
        base.OnBought();

        SingletonMB<SkinManager>.instance.UnlockSkin(skin2, true);

        EnableSubscription();
    }

    /// <summary>
    /// The isUnlocked guards mean repeated valid checks do not unlock the same skin twice, and
    /// repeated invalid checks do not lock it twice.
    /// </summary>
    public override void OnCheckSubscription(bool isValid)
    {
        isSubscribed = isValid;
        subscriptionID = iapId;

        if(isValid)
        {
            SingletonMB<AdsManager>.instance.DisableAds(false);

            if(!skin.isUnlocked)
            {
                SingletonMB<SkinManager>.instance.UnlockSkin(skin, true);
            }

            if(!skin2.isUnlocked)
            {
                SingletonMB<SkinManager>.instance.UnlockSkin(skin2, true);
            }

            EnableSubscription();
        }
        else
        {
            SingletonMB<AdsManager>.instance.EnableAds();
            if (skin.isUnlocked)
            {
                SingletonMB<SkinManager>.instance.LockSkin(skin);
            }

            if (skin2.isUnlocked)
            {
                SingletonMB<SkinManager>.instance.LockSkin(skin2);
            }
        }
    }

    public override ShopItemType GetItemType()
    {
        return ShopItemType.Subscription;
    }

    public void EnableSubscription()
    {
        isSubscribed = true;

        SingletonMB<AdsManager>.instance.DisableAds(false);

        // On the first enable, today is stamped and the flag is set directly.
        // CheckSubscriptionReward would otherwise see a stamp equal to today and give nothing on
        // the first day.
        if (!PlayerPrefs.HasKey(DAY_SUBSCRIPTION_KEY))
        {
            // This is the number of whole local days since originOfTime, truncated, so the count
            // changes at local midnight.
            int daySince = (int)(DateTime.Now - originOfTime).TotalDays;
            PlayerPrefs.SetInt(DAY_SUBSCRIPTION_KEY, daySince);
            shouldReceiveSubscriptionReward = true;
            PlayerPrefs.Save();
        }

        CheckSubscriptionReward();

        if (shouldReceiveSubscriptionReward)
        {
            _subscriptionReward.GiveReward();
            // Stamping today and clearing the flag keeps a second enable on the same day from
            // paying again.
            HasReceiveDailySubscriptionReward();
        }
    }

    private PageView _pageView;
    private FooterButtonManager _footerButtonMgr;

    private static DateTime originOfTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);

    public static bool shouldReceiveSubscriptionReward { get; private set; }

    public static string subscriptionID { get; private set; }

    public static bool isSubscribed{get; private set;}

    public static void HasReceiveDailySubscriptionReward()
    {
        int daySince = (int)(DateTime.Now - originOfTime).TotalDays;
        PlayerPrefs.SetInt(DAY_SUBSCRIPTION_KEY, daySince);
        shouldReceiveSubscriptionReward = false;
        PlayerPrefs.Save();
    }

    public static void CheckSubscriptionReward()
    {
        // The flag keeps its previous value for non-subscribers.
        if (!isSubscribed)
        {
            return;
        }

        // Without a stamp, EnableSubscription has never run, so no reward is owed.
        if (!PlayerPrefs.HasKey(DAY_SUBSCRIPTION_KEY))
        {

            shouldReceiveSubscriptionReward = false;
            return;
        }

        // An unclaimed reward stays flagged until HasReceiveDailySubscriptionReward clears it.
        if (shouldReceiveSubscriptionReward)
            return;

        int daySince = (int)(DateTime.Now - originOfTime).TotalDays;

        int lastReceivedDay = PlayerPrefs.GetInt(DAY_SUBSCRIPTION_KEY);

        // For example, a stamp of 100 with today at 101 raises the flag, while today at 100 leaves
        // it unset.
        if (lastReceivedDay < daySince)
        {
            shouldReceiveSubscriptionReward = true;
        }

    }

    public void Debug_BoughtSubscription()
    {
    }
}
