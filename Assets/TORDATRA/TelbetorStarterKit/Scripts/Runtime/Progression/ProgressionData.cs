/*
 * Asset holding progression content, namely the achievement, mission and player level arrays plus
 * the reward settings. The Has flags are separate fields, so nothing here keeps them in step with
 * what the arrays contain.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// Stores the Mission and Achievement data
    /// </summary>
    public class ProgressionData : ScriptableObject {
        public AchievementData[] Achievements;
        public MissionData[] Missions;
        public PlayerLevel[] PlayerLevels;
        public int CurrencyRewardPerLevel;
        public GlobalMissionReward GlobalReward;
        public bool DoMissionsOverride;

        public bool HasAchievement;
        public bool HasMissions;
        public bool HasLevels;
    }
}
