/*
 * A gun skin asset with a display name, fire rate, gun data, sprite and rarity. Apply puts its
 * sprite on a renderer that must be a SpriteRenderer.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName = "Skin", menuName = "SG/Skin", order = 1)]
public class SGSkinData : SkinData, IRarityClassifiable
{
	public string displayName;
	public float fireRate;
	public GunData gunData;
	public Sprite sprite;
    public SkinRarity Rarity;

    public override void Apply(Renderer renderer)
	{
		var spriteRenderer = renderer as SpriteRenderer;
		spriteRenderer.sprite = sprite;
	}

    #region IRarityClassifiable implementation

    public SkinRarity GetRarity()
    {
        return Rarity;
    }

    #endregion
}
