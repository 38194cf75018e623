using UnityEngine;
using UnityEngine.UI;

// A badge in the UI (the red circle with a number that appears to inform
// the player that he achieved something in a mission for instance)
public class MissionBadge : Badge {
    // Unity functions
    void Awake() {
        // Both OnPossibleMissionAchievement overloads simply refresh. onGameEnded and onDayChanged
        // call Refresh directly.
        TORDATRA.TelbetorStarterKit.ProgressionManager.onMissionClaimed += OnPossibleMissionAchievement;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onMissionIncremented += OnPossibleMissionAchievement;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onMissionSkipped += OnPossibleMissionAchievement;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onGameEnded += Refresh;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onGlobalMissionClaimed += OnPossibleMissionAchievement;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onDayChanged += Refresh;
    }

    void OnDestroy() {
        // This list must match Awake one for one, otherwise a destroyed badge keeps receiving
        // events.
        TORDATRA.TelbetorStarterKit.ProgressionManager.onMissionClaimed -= OnPossibleMissionAchievement;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onMissionIncremented -= OnPossibleMissionAchievement;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onMissionSkipped -= OnPossibleMissionAchievement;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onGameEnded -= Refresh;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onGlobalMissionClaimed -= OnPossibleMissionAchievement;
        TORDATRA.TelbetorStarterKit.ProgressionManager.onDayChanged -= Refresh;
    }

    // Functions
    // Events
    void OnPossibleMissionAchievement(TORDATRA.TelbetorStarterKit.AchievementData mission) {
        Refresh();
    }

    void OnPossibleMissionAchievement(TORDATRA.TelbetorStarterKit.GlobalMissionReward missionReward) {
        Refresh();
    }

    protected override bool ShouldDisplay() {
        // In case the progression has not been loaded or if the progression
        // has changed and has not been reloaded
        if(TORDATRA.TelbetorStarterKit.ProgressionManager.instance.IsInitialized == false)
            return false;

        // Shows the badge while any mission can be claimed.
        return TORDATRA.TelbetorStarterKit.ProgressionManager.instance.HasClaimableMissions();
    }
}
