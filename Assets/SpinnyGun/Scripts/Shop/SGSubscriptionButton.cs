/*
 * Subscription button whose success callback override only forwards the result to the base
 * implementation.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;

public class SGSubscriptionButton : SubscriptionButton
{
    protected override void SuccessfullSubscriptionCallback(bool result)
    {
        base.SuccessfullSubscriptionCallback(result);
    }
}
