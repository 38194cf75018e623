/*
 * Enum with no members, declared in the kit's in-app namespace.
 */
namespace TORDATRA.TelbetorStarterKit.InApp
{
    public enum IapType
    {
    }
}
