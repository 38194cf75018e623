/*
 * Shop entry that adds amount to the player's currency through StatsManager once a purchase
 * succeeds; because it is a consumable, ShopItem.Restore skips it, so a restore never grants the
 * currency again.
 */
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	[CreateAssetMenu(fileName = "CurrencyItem", menuName = "Shop/Currency Item")]
	public class CurrencyItem : ShopItem
	{
		public int amount = 0;
		public bool shouldPreventUpdateDisplay = false;

		public override ShopItemType GetItemType()
		{
			return ShopItemType.Consumable;
		}

		protected override void OnBought()
		{
			StatsManager.instance.AddCurrency(amount, shouldPreventUpdateDisplay);
		}
	}
}
