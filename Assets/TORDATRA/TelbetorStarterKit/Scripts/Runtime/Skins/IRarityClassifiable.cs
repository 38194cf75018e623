namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Implemented by anything that is given a SkinRarity.
    /// </summary>
    public interface IRarityClassifiable
    {
        SkinRarity GetRarity();
    }
}
