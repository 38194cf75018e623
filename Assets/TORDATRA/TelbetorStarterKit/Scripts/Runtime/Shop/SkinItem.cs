/*
 * Non-consumable shop entry that unlocks its skin for free once bought; on restore, SkinManager
 * skips the unlock when the save already marks the skin as unlocked.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "SkinItem", menuName = "Shop/Skin Item")]
    public class SkinItem : ShopItem
    {
        public SkinData skin;

        public override ShopItemType GetItemType()
        {
            return ShopItemType.NonConsumable;
        }

        protected override void OnBought()
        {
            SkinManager.instance.UnlockSkin(skin, true);
        }
    }
}
