/*
 * A daily gift reward that gives one gun skin the first time and plain currency on every later
 * claim. A PlayerPrefs flag records whether the gun has been given. The PageView is found the
 * first time it is needed, so the gun path can switch to the inventory page.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName = "SGSecretGiftReward", menuName = "Daily Reward/Spinny Gun Secret Reward", order = 1)]
public class SGSecretGiftReward : DailyGiftReward
{
	/// <summary>
	/// A value of 0 means the gun is still due; 1 means it has been given.
	/// </summary>
	private const string HAS_GUN_REWARD = "hasRewardGun";

	public SkinData skinToUnlock;
	private PageView _pageView;
	private InventoryPage _inventoryPage;
	[SerializeField] private int _amount;
	[SerializeField] private string _sound;

	public int amount { get { return _amount; } }

	public override void GiveReward(int step)
	{
		if (_pageView == null)
		{
			_pageView = Object.FindObjectOfType<PageView>();
		}

		// Writing 0 for a missing key sends a first-time claim down the gun branch.
		if (!PlayerPrefs.HasKey(HAS_GUN_REWARD))
		{
			PlayerPrefs.SetInt(HAS_GUN_REWARD, 0);
		}

		if (PlayerPrefs.GetInt(HAS_GUN_REWARD) == 0)
		{
			UnlockSkinAndGoToStore();
		}
		else
		{
			GiveNormalReward();
		}
	}

	public bool IsGunGiftRewarded()
	{
		// A missing key reads as 0, so this returns false.
		return PlayerPrefs.GetInt(HAS_GUN_REWARD) != 0;
	}

	private void GiveNormalReward()
	{
		SingletonMB<StatsManager>.instance.AddCurrency(_amount);
		CurrencyPopup popup = PopupView.GetPopup<CurrencyPopup>();
		popup.SetAmount(_amount);
		PopupView.QueuePopup(popup);

		if(!string.IsNullOrEmpty(_sound))
		{
			SingletonMB<SoundManager>.instance.PlaySfx(_sound);
		}
	}

	private void UnlockSkinAndGoToStore()
	{
		SingletonMB<SkinManager>.instance.UnlockSkin(skinToUnlock);
		SingletonMB<SkinManager>.instance.SetSelectedSkin(skinToUnlock);
		//set popup
		SGSkinPopup popup = PopupView.GetPopup<SGSkinPopup>();
		popup.SetParameters(skinToUnlock);
		PopupView.QueuePopup(popup);

		_pageView.Focus("SGInventoryPage");

		// The flag is set only after the unlock, the popup and the page switch.
		PlayerPrefs.SetInt(HAS_GUN_REWARD, 1);
	}

}
