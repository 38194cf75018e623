/*
 * Extends the base social item view to show an SGSkinData sprite and to tint the mask fill image
 * with the skin's rarity color from RarityManager.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.UI;

public sealed class SGSocialItemView : SocialItemView {
	[SerializeField]
	private Image _icon;
    [SerializeField]
    private Image _maskFillImage;

	public override void Init (SkinData skinData)
	{
		base.Init (skinData);

		var skin = skinData as SGSkinData;

		_icon.sprite = skin.sprite;

        _maskFillImage.color = SingletonMB<RarityManager>.instance.GetRarityColor(skin.Rarity);
	}
}
