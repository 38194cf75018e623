/*
 * Fills a drift skin item view with its car sprite and a rarity-coloured glow, and hides the car
 * while the skin is locked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CaldeLin
{
	public class DriftItemView : TORDATRA.TelbetorStarterKit.SkinItemView
	{
		[SerializeField] Image _carSprite;
		[SerializeField] Image _glowBackground;

		public override void Init(TORDATRA.TelbetorStarterKit.SkinData skinData)
		{
			base.Init(skinData);

			var data = GetData<DriftSkinData>();
			_carSprite.sprite = data.Sprite;
			_glowBackground.color = TORDATRA.TelbetorStarterKit.RarityManager.instance.GetRarityColor(data.Rarity);
		}

		override public void RefreshLockStatus()
		{
			base.RefreshLockStatus();
			// The car sprite is shown only while the skin is unlocked.
			_carSprite.gameObject.SetActive(data.isUnlocked);
		}
	}
}
