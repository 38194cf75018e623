/*
 * Badge shown while the skin manager can roll the gacha of _poolName. It refreshes on every
 * currency change or skin unlock, since either can change that answer.
 */
using UnityEngine;

// A badge shown while the player can roll the gacha of a skin pool
public class GachaBadge : Badge {
    [SerializeField] private string _poolName = "Default";

    // Unity functions
    void Awake() {
        TORDATRA.TelbetorStarterKit.StatsManager.onCurrencyChanged += OnCurrencyChanged;
        // Both subscriptions are removed in OnDestroy.
        TORDATRA.TelbetorStarterKit.SkinManager.onSkinUnlocked += OnSkinUnlocked;
    }

    void OnDestroy() {
        TORDATRA.TelbetorStarterKit.StatsManager.onCurrencyChanged -= OnCurrencyChanged;
        TORDATRA.TelbetorStarterKit.SkinManager.onSkinUnlocked -= OnSkinUnlocked;
    }

    // Events
    void OnCurrencyChanged(int currency) {
        Refresh();
    }

    /// <summary>
    /// Both arguments are ignored; any unlock triggers a refresh.
    /// </summary>
    void OnSkinUnlocked(TORDATRA.TelbetorStarterKit.SkinData unlockedSkin, bool isGacha) {
        Refresh();
    }

    protected override bool ShouldDisplay() {
        return TORDATRA.TelbetorStarterKit.SkinManager.instance.CanRollGacha(_poolName);
    }
}
