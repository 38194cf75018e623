/*
 * Tracks how many rewarded videos the player has watched toward unlocking this skin, reading the
 * count from PlayerPrefs under a key built from the prefix and the shop id.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.Advertisements;

[CreateAssetMenu (fileName = "SGPremiumGunItem", menuName = "Shop/SG Premium Item")]
public class SGPremiumGunItem : SkinItem{
    [Tooltip("Number of video to watch to unlock the skin.")]
    public int videoAmount;

    private const string VIDEO_REWARD_PREFIX = "VIDEO_PRODUCT_";

    public int GetCurrentVideoProgression(){
        return PlayerPrefs.GetInt(VIDEO_REWARD_PREFIX + shopId, 0);
    }

    public int GetRemainingVideoAmount(){
        // Stored progress defaults to 0, so videoAmount 5 with 2 stored views returns 3.
        return videoAmount - GetCurrentVideoProgression();
    }
}
