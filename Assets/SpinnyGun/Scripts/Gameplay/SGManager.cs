public static class SGManager
{
    // Ids of the MainProcess modes seen from SpinnyGun
    public enum Mode
    {
        /// <summary>
        /// 0 is the id passed to SetMode when leaving play.
        /// </summary>
        kSoftlaunch = 0
    }
}
