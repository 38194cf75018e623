/*
 * Declares a gacha button tied to the DriftGachaPopup type.
 */
using TORDATRA.TelbetorStarterKit;

namespace CaldeLin
{
	public class DriftGachaButton : GachaButton<DriftGachaPopup> { }
}
