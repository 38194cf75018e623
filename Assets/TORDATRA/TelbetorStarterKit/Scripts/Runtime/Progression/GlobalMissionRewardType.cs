namespace TORDATRA.TelbetorStarterKit {
    public enum GlobalMissionRewardType {
        /// <summary>
        /// Additive sums today's mission rewards times the multiplier; the other types pick from
        /// GlobalReward.Rewards.
        /// </summary>
        Additive,
        Fixed,
        Loop,
        Random
    }
}
