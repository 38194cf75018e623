/*
 * Picks a color for a number from a list of threshold-and-color pairs, either as a step (the pair
 * with the highest threshold not above the number) or as a blend between the nearest thresholds
 * below and above it. Empty or null lists, and blending with fewer than two pairs, log an error
 * and give black.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpinnyGun
{
    /// <summary>
    /// A color associated with a threshold value.
    /// </summary>
    [System.Serializable]
    public class FloatedColor
    {
        /// <summary>
        /// Threshold compared against the looked-up number; pairs are matched by this value, so
        /// list order only matters when thresholds repeat.
        /// </summary>
        [SerializeField]
        public float value = -1f;
        [SerializeField]
        public Color color = Color.black;

        /// <summary>
        /// Get the color matching the given value.
        /// Without lerp, the color with the highest threshold not above the value is returned.
        /// With lerp, the color is interpolated between the surrounding thresholds.
        /// </summary>
        public static Color GetColorFromFloat(float value, List<FloatedColor> colors, bool shouldLerp)
        {
            if (colors == null || colors.Count == 0)
            {
                Debug.LogError("No colors");
                return Color.black;
            }

            if (!shouldLerp)
            {
                FloatedColor lower = new FloatedColor();
                // Starting at float.MinValue lets any real threshold at or below the value replace
                // this placeholder; if none qualifies, its default black color is what gets
                // returned.
                lower.value = float.MinValue;

                foreach (FloatedColor floatedColor in colors)
                {
                    // The strict greater-than means that when two entries share a threshold, the
                    // one earlier in the list is kept.
                    if (floatedColor.value <= value && floatedColor.value > lower.value)
                    {
                        lower = floatedColor;
                    }
                }

                if (lower != null)
                {
                    return lower.color;
                }

                Debug.LogError("Cant find " + value);
            }
            else
            {
                if (colors.Count < 2)
                {
                    Debug.LogError("Not enough colors");
                    return Color.black;
                }

                FloatedColor lower = new FloatedColor();
                lower.value = float.MinValue;
                FloatedColor upper = new FloatedColor();
                // Mirrors the lower placeholder: any threshold at or above the value is smaller
                // than float.MaxValue and replaces it.
                upper.value = float.MaxValue;

                foreach (FloatedColor floatedColor in colors)
                {
                    if (floatedColor.value <= value && floatedColor.value > lower.value)
                    {
                        lower = floatedColor;
                    }
                    if (floatedColor.value >= value && floatedColor.value < upper.value)
                    {
                        upper = floatedColor;
                    }
                }

                if (lower != null && upper != null)
                {
                    float ratio = 0f;
                    // A value exactly on a threshold makes both bounds the same entry, so the
                    // ratio stays 0 rather than dividing by zero.
                    if (lower.value != upper.value)
                    {
                        // Example: thresholds 0 (red) and 10 (blue) with value 5 give lower 0,
                        // upper 10, ratio (5 - 0) / (10 - 0) = 0.5, a color halfway between red
                        // and blue.
                        ratio = (value - lower.value) / (upper.value - lower.value);
                    }
                    return Color.Lerp(lower.color, upper.color, ratio);
                }

                Debug.LogError("Cant find " + value);
            }

            return Color.black;
        }
    }
}
