// Stand-in for the Unity Ads, Nice Vibrations and Game Center namespaces: the game imports them and uses nothing from them
namespace UnityEngine.Advertisements
{
	internal static class Placeholder { }
}

namespace MoreMountains.NiceVibrations
{
	internal static class Placeholder { }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	internal static class Placeholder { }
}
