/*
 * Looks up the display color and localization key set in the inspector for each skin rarity. Both
 * lookups scan the serialized array in order and use the first entry whose rarity matches.
 */
using UnityEngine;
namespace TORDATRA.TelbetorStarterKit
{

    public class RarityManager : SingletonMB<RarityManager>
    {

        [System.Serializable]
        public struct SkinRarityProperties
        {
            public SkinRarity rarity;
			public LocalizationKey localizationKey;
            public Color color;
        }

        [SerializeField] private SkinRarityProperties[] _rarityProperties = null;

        public Color GetRarityColor(SkinRarity rarity)
        {
            // An empty or unset table, or a rarity with no entry, gives white.
            if (_rarityProperties == null || _rarityProperties.Length == 0)
            {
                return Color.white;
            }

            foreach (var srp in _rarityProperties)
            {
                if (srp.rarity == rarity)
                {
                    return srp.color;
                }
            }

            return Color.white;
        }
		
		public LocalizationKey GetRarityLocalizationKey(SkinRarity rarity)
        {
            // Same fallback rules as GetRarityColor, returning LocalizationKey.None instead of
            // white.
            if (_rarityProperties == null || _rarityProperties.Length == 0)
            {
                return LocalizationKey.None;
            }

            foreach (var srp in _rarityProperties)
            {
                if (srp.rarity == rarity)
                {
                    return srp.localizationKey;
                }
            }

            return LocalizationKey.None;
        }


    }
}
