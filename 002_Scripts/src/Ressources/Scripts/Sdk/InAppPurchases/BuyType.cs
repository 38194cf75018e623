namespace TORDATRA.TelbetorStarterKit.InApp
{
    public enum BuyType
    {
        Iap,
        Video
    }
}
