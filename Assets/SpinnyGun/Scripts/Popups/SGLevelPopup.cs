/*
 * Shows a level-up popup: one of the two SetParameters overloads fills the texts, badge and skin
 * state, and OnShow then uses that state to choose which elements appear. A temporary popup hides
 * the additional button and closes itself after two seconds. While a skin-unlock popup is showing,
 * the static isPlayerUnlockingASkin flag is raised, and OnClose lowers it.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGLevelPopup : Popup
{
	/// <summary>
	/// Static, so every instance shares it; only OnShow sets it, and only for a skin unlock.
	/// </summary>
	public static bool isPlayerUnlockingASkin = false;
	private SkinData _nextSkinToUnlock;
	[SerializeField]
	private Text _levelNumber;
	[SerializeField]
	private Text _levelText;
	/// <summary>
	/// Set by whichever SetParameters overload ran last; OnShow uses it to show or hide the gun
	/// image.
	/// </summary>
	private bool _isUnlockingSkin = false;
	
	[SerializeField] private Image _gunImage;
	[SerializeField]
	private LocalizationKey _youEarn;
	[SerializeField]
	private LocalizationKey _levelUpTitle;
	[SerializeField]
	private GameObject _sgLevelUpGameObject;
	[SerializeField]
	private Image _badgeIcon;

	private bool _temporaryDisplay = false;
    
	protected override void OnShow()
	{
		SetUIElementsActive(
			title:true,
			text:false,
			mainButton:true,
			additionalButton:!_temporaryDisplay);
        
		Canvas.ForceUpdateCanvases();

		if (_isUnlockingSkin)
		{
			isPlayerUnlockingASkin = true;
			_gunImage.gameObject.SetActive(true);
		}
		else
		{
			_gunImage.gameObject.SetActive(false);
		}

		_sgLevelUpGameObject.SetActive(true);

		if (_temporaryDisplay)
		{
			StartCoroutine(DelayedClose());
		}
	}

	/// <summary>
	/// A levelBeforeNextSkin of -1 means there is no next skin, so the stored skin is cleared even
	/// if nextSkin is passed.
	/// </summary>
	public void SetParameters(int levelBeforeNextSkin, SGSkinData nextSkin, bool temporaryDisplay = false)
	{
		_isUnlockingSkin = false;
		SetCommonParameters(temporaryDisplay);
		
		RefreshBadge();
		if (levelBeforeNextSkin != -1)
		{
			_nextSkinToUnlock = nextSkin;			
		}
		else
		{
			_nextSkinToUnlock = null;
		}
	}

	private void SetCommonParameters(bool temporaryDisplay = false)
	{
		_mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.LKEY_OK);
		_titleTextUI.text = LocalizationManager.instance.GetLocalizedString(_levelUpTitle);
		_levelText.text = ProgressionManager.instance.GetLevelTitle();
		_levelNumber.text = ProgressionManager.instance.GetLevel().ToString();
		_temporaryDisplay = temporaryDisplay;
	}
	
	
	public void SetParameters(SGSkinData unlockedSkin, bool temporaryDisplay = false)
	{
		_isUnlockingSkin = true;
		SetCommonParameters(temporaryDisplay);
		RefreshBadge();
		_nextSkinToUnlock = unlockedSkin;
		_gunImage.sprite = unlockedSkin.sprite;
	}
	
	
	private System.Collections.IEnumerator DelayedClose()
	{
		yield return new WaitForSeconds(2f);
		popupView.ClosePopup();
	}
	
	/// <summary>
	/// Walks the badges from last to first and takes the first whose unlock level is reached; with
	/// unlock levels 1, 5, 10 and level 7, it skips 10 and picks 5. If no badge is reached, the
	/// icon keeps its previous sprite.
	/// </summary>
	private void RefreshBadge()
	{
		int currentLevel = ProgressionManager.instance.GetLevel();
		LevelBadgeManager.LevelBadge[] levelBadges = LevelBadgeManager.instance.GetLevelBadges();
        
		for (int i = levelBadges.Length - 1; i >= 0; i--)
		{
			if (currentLevel >= levelBadges[i].levelToUnlock)
			{
				_badgeIcon.sprite = levelBadges[i].badge;
				return;
			}
		}
	}
	
	public override void OnClose()
	{
		base.OnClose();
		if (isPlayerUnlockingASkin)
		{
			isPlayerUnlockingASkin = false;
		}
		_sgLevelUpGameObject.SetActive(false);
	}
}
