using System;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A leaderboard, by name, with its Google Play Games and Game Center ids.
    /// </summary>
    [Serializable]
    public class Leaderboard
    {
        /// <summary>
        /// The key for ReportScore; must be unique, as the id table throws on a duplicate at
        /// startup.
        /// </summary>
        public string name;
        public string gpgsId;
        public string gameCenterId;
    }
}
