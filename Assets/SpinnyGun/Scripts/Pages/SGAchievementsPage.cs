/*
 * Extends the achievements page so that claiming raises a static event carrying the reward before
 * the page refreshes, and exposes a coin spawn point's world position.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGAchievementsPage : AchievementsPage
{
    [SerializeField]
    private Transform _coinSpawn = null;

    public static event Action<ProgressionReward> onClaim;

    protected override void OnClaim()
    {
        ProgressionReward reward = ProgressionManager.instance.ClaimAllAchievements();

        if (onClaim != null)
        {
            onClaim(reward);
        }
        OnFocused();
    }

    public Vector3 GetCoinOriginalPosition()
    {
        return _coinSpawn.position;
    }
}
