using System;

namespace TORDATRA.TelbetorStarterKit {
    [Serializable]
    public class AchievementLevel {
        /// <summary>
        /// Objective is the progression a level needs; Reward (currency) and XPReward are given
        /// when that level is claimed.
        /// </summary>
        public int Objective;
        public int Reward;
        public int XPReward;
    }
}
