/*
 * Popup listing every level badge. On show it instantiates one item per badge, with its level,
 * badge sprite and the gun sprite unlocked at that level. Each item gets the badge color, or the
 * locked color when the player's level is lower. On close it destroys the items.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGLevelRecapPopup : Popup
{
	[SerializeField] private SGLevelRecapItem _itemPrefab;
	[SerializeField] private Transform _itemsContainer;
	[SerializeField] private Color _lockedColor = Color.gray;

	private List<SGLevelRecapItem> _items = new List<SGLevelRecapItem>();

	protected override void OnShow()
	{
		SetUIElementsActive(true, false, true, false);
		_titleTextUI.text = ProgressionManager.instance.GetLevelTitle();
		_mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.LKEY_OK);

		int currentLevel = ProgressionManager.instance.GetLevel();
		LevelBadgeManager.LevelBadge[] levelBadges = LevelBadgeManager.instance.GetLevelBadges();

		for (int i = 0; i < levelBadges.Length; i++)
		{
			SGLevelRecapItem item = Instantiate(_itemPrefab, _itemsContainer);
			// At level 5, a badge unlocking at 5 shows its color and one unlocking at 6 shows
			// _lockedColor.
			item.SetParameters(
				levelBadges[i].levelToUnlock,
				levelBadges[i].badge,
				GetGunSprite(levelBadges[i].levelToUnlock),
				currentLevel >= levelBadges[i].levelToUnlock ? levelBadges[i].color : _lockedColor);
			_items.Add(item);
		}
	}

	private Sprite GetGunSprite(int level)
	{
		foreach (ProgressionManager.XpSkin xpSkin in ProgressionManager.instance.skinsToUnlock)
		{
			if (xpSkin.levelToUnlock == level)
			{
				return (xpSkin.skin as SGSkinData).sprite;
			}
		}

		// A level with no skin to unlock gets a null gun sprite.
		return null;
	}

	public override void OnClose()
	{
		base.OnClose();
		foreach (SGLevelRecapItem item in _items)
		{
			Destroy(item.gameObject);
		}
		// OnShow only adds items, so clearing here keeps the next show from listing badges twice.
		_items.Clear();
	}
}
