namespace TORDATRA.TelbetorStarterKit {
    // Ids of the MainProcess modes (index in MainProcess._modes)
    public static class ApplicationMgr {
        public enum Mode {
            /// <summary>
            /// With value 1, _modes needs at least two entries; index 0 is the mode selected at
            /// startup.
            /// </summary>
            kGame = 1
        }
    }
}
