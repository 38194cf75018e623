namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Serialized fields keep the integer index, so new values belong at the end.
    /// </summary>
    public enum SkinRarity
    {
        Common,
        Rare,
        Epic,
        Legendary,
        Black
    }
}
