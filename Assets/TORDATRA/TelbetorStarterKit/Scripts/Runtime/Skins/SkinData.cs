/*
 * Base asset for a skin: subclasses decide how Apply changes a renderer, while this class holds
 * the inventory order, gacha pool, category and pick weight. It also caches whether the save marks
 * the skin unlocked. The cache is read from the save when the asset is enabled and refreshed by
 * SkinManager after each lock or unlock.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class SkinData : ScriptableObject
    {
        /// <summary>
        /// Cached copy of the saved flag; it only changes when UpdateUnlockedStatus runs.
        /// </summary>
        public bool isUnlocked { get; private set; }

        public abstract void Apply(Renderer renderer);

        [Tooltip("Order in which the skin is shown in the inventory (lower is first).")]
        public int order;

        [ContextMenuItem("Use Asset Name for Id", "SetIdFromAssetName")]
        public string id = "skin";
        public void UpdateUnlockedStatus()
        {
            isUnlocked = SkinManager.IsSkinUnlockedInSave(this);
        }

        protected virtual void OnEnable()
        {
            UpdateUnlockedStatus();
        }

        [Tooltip("Category of the skin (in case we have multiple skin categories such (avatar, background...).")]
        public string category = "Default";

        [Tooltip("Name of the gacha pool the skin belongs to.")]
        public string pool = "Default";

        /// <summary>
        /// Passed to WeightedPicker as this skin's weight when SkinPool picks a random locked skin.
        /// </summary>
        [Tooltip("The weight of the skin data : used for random pick.")]
        public float weight = 1;

        protected void SetIdFromAssetName()
        {
            id = name;
        }
    }
}
