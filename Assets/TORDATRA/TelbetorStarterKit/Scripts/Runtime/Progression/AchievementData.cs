/*
 * Serializable progression records: an achievement with ordered levels, a mission variant with
 * first-day and skippable flags, player level thresholds, and rewards that pair currency with XP.
 * The indexer reads Levels directly, so a null array or an index out of range throws.
 */
using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    [Serializable]
    public class AchievementData {
        public string Name = string.Empty;
        public LocalizationKey Description = LocalizationKey.None;
        public AchievementLevel[] Levels;
        public bool ResetOnLaunch;
        public bool Enabled = true;

        public AchievementLevel this[int i] { get { return Levels[i]; } }
    }

    [Serializable]
    public class MissionData : AchievementData {
        public bool FirstDayMission;
        public bool Skippable;
    }

    [Serializable]
    public class PlayerLevel {
        public int XP;
        public LocalizationKey TitleKey = LocalizationKey.None;
    }

    [Serializable]
    public class GlobalMissionReward {
        public GlobalMissionRewardType RewardType;
        public ProgressionReward[] Rewards;
        public float Multiplier;
    }

    [Serializable]
    public struct ProgressionReward {
        public int CurrencyReward;
        public int XpReward;

        /// <summary>
        /// The arguments are taken in order, currency first and XP second.
        /// </summary>
        public ProgressionReward(int _currencyReward, int _XpReward) {
            CurrencyReward = _currencyReward;
            XpReward = _XpReward;
        }
    }
}
