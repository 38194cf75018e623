/*
 * Abstract ScriptableObject base for subscription rewards. Subclasses define GiveReward.
 */
using UnityEngine;

public abstract class SubscriptionReward : ScriptableObject
{
    public abstract void GiveReward();
}
