/*
 * Fills a ball skin item view with its texture and picks the glow colour from rarityColors by the
 * rarity's integer value.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class BallzItemView : SkinItemView 
{
	[SerializeField] RawImage _ballzImage;
	[SerializeField] Image _glowBackground;

	/// <summary>
	/// Needs an entry for every rarity value used as an index.
	/// </summary>
	public Color[] rarityColors;

	public override void Init(SkinData skinData)
	{
		base.Init(skinData);

		_ballzImage.texture = GetData<BallzSkinData>().Texture;
		SkinRarity rarity = GetData<BallzSkinData>().Rarity;
		_glowBackground.color = rarityColors[(int)rarity];
	}
}
