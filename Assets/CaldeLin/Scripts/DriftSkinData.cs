/*
 * Defines a sprite skin asset that carries a rarity, plus a comparer that orders such skins by
 * rarity. Apply swaps the sprite on the given renderer, which must be a SpriteRenderer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

namespace CaldeLin
{
    public class SkinDataComparer : IComparer
    {
        public int Compare(System.Object x, System.Object y)
        {
            // Clamping the rarity difference keeps only its sign: rarities 3 and 1 give 1. Both
            // arguments must be DriftSkinData, or the cast throws.
            return Mathf.Clamp((int)((DriftSkinData)x).Rarity - (int)((DriftSkinData)y).Rarity, -1, 1);
        }

    }

    [CreateAssetMenu(fileName = "Skin", menuName = "Drift/Skin", order = 1)]
    public class DriftSkinData : SkinData, IRarityClassifiable
    {
        public Sprite Sprite;

        public SkinRarity Rarity;

        public override void Apply(Renderer renderer)
        {
            // A renderer that is not a SpriteRenderer yields null here, so callers must pass a
            // SpriteRenderer.
            var spriteRenderer = renderer as SpriteRenderer;
            spriteRenderer.sprite = Sprite;
        }

        public SkinRarity GetRarity()
        {
            return Rarity;
        }
    }
}
