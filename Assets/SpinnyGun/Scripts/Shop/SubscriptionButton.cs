/*
 * Button that looks up the shop item named by subscriptionShopItemId when clicked and starts
 * buying it. The result goes to SuccessfullSubscriptionCallback, which subclasses can override;
 * the base version does nothing with either outcome.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit.InApp;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.Events;
using UnityEngine.UI;

public class SubscriptionButton : ButtonController
{
    public string subscriptionShopItemId;

    // Utility pointers
    protected PageView _pageView;

    protected override void Awake()
    {
        base.Awake();

        _button.onClick.AddListener(SubscriptionButtonCallback);

        // Nearest PageView among this object's parents, found once and kept for subclasses.
        _pageView = GetComponentInParent<PageView>();
    }

    private void SubscriptionButtonCallback()
    {
        ShopItem subscriptionShopItem = ShopManager.instance.GetItem(subscriptionShopItemId);
        subscriptionShopItem.Buy(SuccessfullSubscriptionCallback, true);
    }

    protected virtual void SuccessfullSubscriptionCallback(bool result)
    {
        if (!result)
            return;
    }
}
