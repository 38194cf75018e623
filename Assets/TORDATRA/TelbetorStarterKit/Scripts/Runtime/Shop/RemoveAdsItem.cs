/*
 * Non-consumable shop entry that turns ads off by calling AdsManager.DisableAds with true, both
 * when bought and when restored through ShopItem.Restore.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "RemoveAdsItem", menuName = "Shop/Remove Ads Item")]
    public class RemoveAdsItem : ShopItem
    {
        public override ShopItemType GetItemType()
        {
            return ShopItemType.NonConsumable;
        }

        protected override void OnBought()
        {
            AdsManager.instance.DisableAds(true);
        }
    }
}
