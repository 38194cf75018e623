using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class EconomyTests
{
	/// <summary>
	/// Read live on each use, so tests take a baseline before a click and compare it with a later
	/// read.
	/// </summary>
	static int Coins => StatsManager.instance.currency;

	static bool Shown<T>() where T : Popup => UnityEngine.Object.FindObjectsOfType<T>().Any(p => p.gameObject.activeInHierarchy);

	// The day number DailyGift keeps in the save (days since its origin date).
	static int Today => Mathf.Abs((int)(new DateTime(2000, 1, 1, 9, 0, 0, DateTimeKind.Local) - DateTime.Now).TotalDays);

	// The player leaves the game (it saves on pause) and starts it again.
	static void Restart()
	{
		Host.Pause(true);
		Game.Start(keepSave: true);
	}

	// The player left the game after claiming the gift `daysAgo` days ago, at the given step of the streak, and starts it again.
	static void StartDaysLater(int daysAgo, int step)
	{
		// The pause comes first so that the game's own save on pause happens before these keys are
		// overwritten, and PlayerPrefs.Save writes them out before the start reads the file.
		Host.Pause(true);
		// Example: daysAgo 1 stores Today - 1, a claim yesterday; daysAgo 3 leaves a gap of two
		// days without a claim.
		PlayerPrefs.SetInt("lastSessionDate", Today - daysAgo);
		PlayerPrefs.SetInt("dailyRewardStep", step);
		PlayerPrefs.SetInt("hasReward", 0);
		PlayerPrefs.Save();
		Game.Start(keepSave: true);
	}

	[Fact]
	public void A_new_day_shows_the_daily_gift_and_its_claim_pays_the_day()
	{
		// A fresh save starts the streak at its first day. The claim pays 50, a restart on the
		// same day shows no gift, and a next-day start at step 1 pays 75, so the total is 125
		// above the baseline.
		Game.Start();
		Assert.True(Shown<SGDailyGiftPopup>());
		Assert.Contains("Daily gift", Scene.Texts());
		Assert.Contains("Day 7", Scene.Texts());
		int coins = Coins;

		Assert.True(Scene.Click("_mainButton"));
		Assert.Equal(coins + 50, Coins);
		Assert.True(Shown<CurrencyPopup>());
		Assert.Contains("You earned 50 coins!", Scene.Texts());

		Restart();
		Assert.False(Shown<SGDailyGiftPopup>());
		StartDaysLater(1, 1);
		Assert.True(Shown<SGDailyGiftPopup>());
		Assert.True(Scene.Click("_mainButton"));
		Assert.Equal(coins + 50 + 75, Coins);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void A_missed_day_resets_the_streak_and_the_secret_gift_gives_its_gun_once()
	{
		Game.Start();
		StartDaysLater(1, 3);
		Assert.Equal(3, PlayerPrefs.GetInt("dailyRewardStep"));
		StartDaysLater(3, 3);
		Assert.Equal(0, PlayerPrefs.GetInt("dailyRewardStep"));
		// The game stays open after the claim and is resumed two days later: the streak starts again with a gift.
		Assert.True(Scene.Click("_mainButton"));
		// Host.Get reads a private field by name, here the gift data held by the open daily gift
		// popup, so its update can be called without a restart.
		DailyGift gift = Host.Get<DailyGift>(PopupView.GetPopup<SGDailyGiftPopup>(), "_dailyGiftData");
		// Moving the last session two days back and then running the regular update by hand stands
		// for the game staying open across those days.
		PlayerPrefs.SetInt("lastSessionDate", Today - 2);
		gift.RegularUpdateDailyGift();
		Assert.True(gift.HasReward());
		Assert.Equal(0, gift.currentStep);

		// Step 6 pays a gun instead of coins: the claim unlocks and selects SecretGun, shows the
		// skin popup and leaves the coins unchanged; the same step with the gun already owned pays
		// 500.
		StartDaysLater(1, 6);
		SkinData secretGun = SkinManager.instance.GetSkin<SkinData>("SecretGun");
		int coins = Coins;
		Assert.True(Scene.Click("_mainButton"));
		Assert.True(secretGun.isUnlocked);
		Assert.Equal(secretGun, SkinManager.instance.GetSelectedSkin("Gun"));
		Assert.True(Shown<SGSkinPopup>());
		Assert.Equal(coins, Coins);

		StartDaysLater(1, 6);
		Assert.True(Scene.Click("_mainButton"));
		Assert.Equal(coins + 500, Coins);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void The_gacha_takes_its_price_unlocks_a_random_locked_gun_and_selects_it()
	{
		Game.Start();
		// Worked numbers: 100 starting coins plus 400 is 500, and the roll costs 250, which leaves
		// 250.
		StatsManager.instance.AddCurrency(400);
		Assert.True(Scene.Click("DriftGachaButton"));
		Assert.Equal(250, Coins);
		Assert.True(Shown<DriftGachaPopup>());
		Host.Run(5f);

		var gun = (SGSkinData)SkinManager.instance.GetSelectedSkin("Gun");
		Assert.True(gun.isUnlocked);
		// The roll unlocks a locked gun of the Default pool, so Pistol, unlocked from the start,
		// is not expected, and the locked count drops from 4 to 3.
		Assert.Equal("Default", gun.pool);
		Assert.NotEqual("Pistol", gun.id);
		Assert.Equal(3, SkinManager.instance.GetLockedSkinsCount());
		Assert.Contains(LocalizationManager.instance.GetLocalizedString(RarityManager.instance.GetRarityLocalizationKey(gun.Rarity)), Scene.Texts());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void No_gacha_roll_without_enough_coins_or_without_a_locked_gun()
	{
		Game.Start();
		// 100 coins are below the 250 price, so the click neither charges anything nor opens the
		// popup.
		Assert.Equal(100, Coins);
		Scene.Click("DriftGachaButton");
		Assert.Equal(100, Coins);
		Assert.Equal(4, SkinManager.instance.GetLockedSkinsCount());
		Assert.False(Shown<DriftGachaPopup>());

		// With every locked gun unlocked, even 1100 coins buy no roll.
		foreach (SkinData gun in SkinManager.instance.GetLockedSkins(null)) SkinManager.instance.UnlockSkin(gun, true);
		StatsManager.instance.AddCurrency(1000);
		Scene.Click("DriftGachaButton");
		Assert.Equal(1100, Coins);
		Assert.False(Shown<DriftGachaPopup>());
		Assert.Empty(Host.Errors);
	}

	// The shop popup's items, in the order of its data (opened from the coin counter, as the player does).
	static List<SGShopItemView> OpenShop()
	{
		Assert.True(Scene.Click("_coinButton"));
		Assert.True(Shown<SGShopPopup>());
		return Host.Get<ShopItemsContainer>(UnityEngine.Object.FindObjectOfType<SGShopPopup>(), "_container").items;
	}

	// The store stand-in keeps paid non-consumables like a store account: forget them so that later tests start unpaid.
	static void ForgetStorePurchases() => ((HashSet<string>)typeof(Sdkbox.IAP).GetField("_paidNonConsumables", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();

	[Fact]
	public void The_shop_sells_coins_and_no_ads_through_the_store_and_gives_coins_for_a_video()
	{
		Game.Start();
		try
		{
			Sdkbox.IAP.AnswerPaidForTests(true);
			OpenShop()[0].OnClick();
			Assert.True(Shown<IapPopup>());
			Assert.Contains("Please wait...", Scene.Texts());
			Host.Run(1f);
			Assert.Equal(600, Coins);
			Assert.Contains("Thank you for your purchase!", Scene.Texts());

			List<SGShopItemView> items = OpenShop();
			Assert.Contains("$0.99", Scene.Texts());
			Assert.Contains("FREE", Scene.Texts());
			// The item views follow the shop data's order: index 0 pays 500 coins (600 in all),
			// index 3 buys no ads, and index 2 is the rewarded video.
			items[3].OnClick();
			Host.Run(1f);
			Assert.True(AdsManager.instance.hasBoughtNoAds);

			// WatchVideo is used because the first press may only fetch an ad; the video then adds
			// 50 to 600, giving 650.
			WatchVideo(() => OpenShop()[2].OnClick());
			Assert.Equal(650, Coins);
			Assert.Contains("You earned 50 coins!", Scene.Texts());
			Assert.Empty(Host.Errors);
		}
		finally { ForgetStorePurchases(); }
	}

	[Fact]
	public void An_unpaid_purchase_is_refused_and_the_popup_says_so()
	{
		// Game.Start leaves the store unpaid, so the shop item is refused: the coins stay at 100
		// and the popup shows the failure text.
		Game.Start();
		OpenShop();
		Assert.True(Scene.Click("ShopItem(Clone)#1"));
		Host.Run(1f);
		Assert.Equal(100, Coins);
		Assert.Contains("Purchase failed. Please try again later.", Scene.Texts());

		Assert.True(Scene.Click("SGSubscriptionButton"));
		Host.Run(1f);
		Assert.False(SkinManager.instance.GetSkin<SkinData>("VipGun").isUnlocked);
		Assert.False(AdsManager.instance.IsAdsDisabled());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void A_new_install_restores_the_bought_non_consumables()
	{
		Game.Start();
		string data = Scene.DataDir;
		try
		{
			Sdkbox.IAP.AnswerPaidForTests(true);
			OpenShop()[3].OnClick();
			Host.Run(1f);

			Game.Start();
			Host.Run(1f);
			Assert.True(AdsManager.instance.hasBoughtNoAds);
			Assert.Empty(Host.Errors);

			// The same with a shop id that differs from the store's id
			Scene.DataDir = Game.DataWith("Shop.json", shop => shop
				.Replace("\"shopId\": \"remove_ads\"", "\"shopId\": \"no_ads\"").Replace("\"shopItemId\": \"remove_ads\"", "\"shopItemId\": \"no_ads\""));
			// This start reads the data copy in which both ids of the no-ads item are renamed, and
			// the restore must still find it; the finally puts the shipped data folder back.
			Game.Start();
			Host.Run(1f);
			Assert.True(AdsManager.instance.hasBoughtNoAds);
			Assert.Empty(Host.Errors);
		}
		finally { ForgetStorePurchases(); Scene.DataDir = data; }
	}

	[Fact]
	public void The_vip_subscription_unlocks_its_guns_stops_ads_and_pays_each_day_while_valid()
	{
		Game.Start();
		try
		{
			SkinData vipGun = SkinManager.instance.GetSkin<SkinData>("VipGun");
			Sdkbox.IAP.AnswerPaidForTests(true);
			Assert.True(Scene.Click("SGSubscriptionButton"));
			Host.Run(1f);
			// Worked coins: the subscription's first daily payment lifts 100 to 200, and the
			// purchase also unlocks both VIP guns and turns ads off.
			Assert.True(vipGun.isUnlocked);
			Assert.True(SkinManager.instance.GetSkin<SkinData>("VipGun2").isUnlocked);
			Assert.True(AdsManager.instance.IsAdsDisabled());
			Assert.Equal(200, Coins);

			// A pause and resume, then a full restart on the same day, keep the unlocks and pay
			// nothing more, so the coins stay at 200.
			Host.Pause(true);
			Host.Pause(false);
			Assert.True(vipGun.isUnlocked);
			Restart();
			Assert.True(vipGun.isUnlocked);
			Assert.True(AdsManager.instance.IsAdsDisabled());
			Assert.Equal(200, Coins);

			// Lowering the saved payout day by one makes the restart see a new day, so it pays
			// another 100, for 300.
			PlayerPrefs.SetInt("day_subscription_reward", PlayerPrefs.GetInt("day_subscription_reward") - 1);
			Restart();
			Assert.Equal(300, Coins);

			// With the store's memory and the saved purchase list both gone, a restart finds no
			// valid subscription and takes back the guns and the ad removal.
			ForgetStorePurchases();
			PlayerPrefs.DeleteKey("gp_purchases");
			Game.Start(keepSave: true);
			Host.Run(1f);
			Assert.False(SkinManager.instance.GetSkin<SkinData>("VipGun").isUnlocked);
			Assert.False(AdsManager.instance.IsAdsDisabled());
			Assert.Empty(Host.Errors);
		}
		finally { ForgetStorePurchases(); }
	}

	// A press shows the video if one is fetched, else fetches one (none is fetched before the ad network starts): press again.
	static void WatchVideo(Action press)
	{
		// At most two presses: the loop ends as soon as a video has been shown, and each press
		// gets half a second to fetch or play.
		for (int i = 0; i < 2 && Heyzap.HZIncentivizedAd.shownCount == 0; i++)
		{
			press();
			Host.Run(0.5f);
		}
	}

	[Fact]
	public void The_rewarded_video_button_pays_coins_after_the_video()
	{
		Game.Start();
		WatchVideo(() => Assert.True(Scene.Click("RewardedVideoButton")));
		Assert.Equal(1, Heyzap.HZIncentivizedAd.shownCount);
		Assert.Equal(150, Coins);
		Assert.Contains("You earned 50 coins!", Scene.Texts());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void The_inventory_shows_guns_by_rarity_locked_ones_as_locked_and_equips_an_unlocked_choice()
	{
		Game.Start();
		var page = UnityEngine.Object.FindObjectOfType<SGInventoryPage>();
		SkinItemView Item(string id) => page.GetComponentsInChildren<SkinItemView>().First(i => i.data != null && i.data.id == id);
		Assert.Equal(RarityManager.instance.GetRarityColor(SkinRarity.Epic), page.GetComponentsInChildren<LocalizedText>().First(t => t.name == "EpicSection").color);
		Assert.Contains("$1.99", Scene.Texts()); // the store's price, though it answers after the page is built
		Assert.False(Host.Get<GameObject>(Item("Pistol"), "_lock").activeSelf);
		Assert.True(Host.Get<GameObject>(Item("Revolver"), "_lock").activeSelf);

		// Pressing a locked gun neither selects it nor shows the description, and the player's gun
		// sprite is drawn black.
		Host.Get<UnityEngine.UI.Button>(Item("Revolver"), "_button").onClick.Invoke();
		Assert.False(Host.Get<GameObject>(page, "_gunDescription").activeSelf);
		Assert.Equal("Pistol", SkinManager.instance.GetSelectedSkin("Gun").id);
		Assert.Equal(Color.black, GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<SpriteRenderer>().Single().color);
		Assert.True(Scene.Click("Play"));
		Host.Run(2f);
		Assert.Equal(6, Game.Find<Gun>().capacity); // the run plays the selected Pistol, not the previewed gun
		MainProcess.instance.GetMode<SpinnyGunMode>().Clear();

		// Unlocking Shotgun outside the page and then pressing it selects it, shows its
		// description with 4 ammo, swaps the player's gun object and draws it white.
		SkinManager.instance.UnlockSkin(Item("Shotgun").data, true);
		Host.Get<UnityEngine.UI.Button>(Item("Shotgun"), "_button").onClick.Invoke();
		Assert.False(Host.Get<GameObject>(Item("Shotgun"), "_lock").activeSelf);
		Assert.True(Host.Get<GameObject>(page, "_gunDescription").activeSelf);
		Assert.Contains("Ammo: 4", Scene.Texts());
		Assert.Equal("Shotgun", SkinManager.instance.GetSelectedSkin("Gun").id);
		Assert.Equal("ShotgunGun", GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<GunData>().Single().name);
		Assert.Equal(Color.white, GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<SpriteRenderer>().Single().color);

		try
		{
			Sdkbox.IAP.AnswerPaidForTests(true);
			Host.Get<UnityEngine.UI.Button>(Item("PremiumGun"), "_buyButton").onClick.Invoke();
			Host.Run(1f);
			Assert.False(Host.Get<GameObject>(Item("PremiumGun"), "_lock").activeSelf);
			Assert.Empty(Host.Errors);
		}
		finally { ForgetStorePurchases(); }
	}

	[Fact]
	public void The_boss_page_counts_killed_bosses_and_claims_the_boss_gun()
	{
		Game.Start();
		var page = UnityEngine.Object.FindObjectOfType<SGBossPage>();
		var claim = Host.Get<CanvasGroup>(page, "_claimCanvas");
		// Two bosses exist and none is beaten; the counter rises with each boss set as fought, and
		// the claim stays unclickable until 2/2.
		Assert.Contains("BOSS KILLED\n0/2", Scene.Texts());
		List<BossStageDatas> bosses = BossManager.GetListBossesAfterAnalyseBeaten();
		Assert.Equal(2, page.GetComponentsInChildren<BossRarityContainer>().Sum(c => c._bossContainer.childCount));
		Assert.Same(bosses[0].stageBoss, StageStaging._bossScript._thisbossData.stageBoss); // the staging behind the page previews the selected boss

		BossManager.SetBossAsFought(bosses[0].stageBoss);
		Assert.Contains("BOSS KILLED\n1/2", Scene.Texts());
		Assert.False(Scene.Click("_claimCanvas"));
		BossManager.SetBossAsFought(bosses[1].stageBoss);
		Assert.Contains("BOSS KILLED\n2/2", Scene.Texts());
		Assert.True(claim.interactable);

		Assert.True(Scene.Click("_claimCanvas"));
		SkinData bossGun = SkinManager.instance.GetSkin<SkinData>("BossGun");
		Assert.True(bossGun.isUnlocked);
		Assert.Equal(bossGun, SkinManager.instance.GetSelectedSkin("Gun"));
		Assert.True(Shown<SGSkinPopup>());
		Assert.True(BossManager.instance.HasUnlockedAllGuns());
		Assert.True(Host.Get<GameObject>(page, "_completedBar").activeSelf);
		Assert.Empty(Host.Errors);

		// Only rare bosses, none beaten: the common section, first in the list and the easiest, holds none
		Game.Start();
		page = UnityEngine.Object.FindObjectOfType<SGBossPage>();
		foreach (var container in page.GetComponentsInChildren<BossRarityContainer>())
			UnityEngine.Object.DestroyImmediate(container._bossContainer.GetChild(0).gameObject);
		MainProcess.instance.GetMode<SpinnyGunMode>().GetBossPools()[0].minStage = 2;
		page.PopulateItems();
		Assert.Same(BossManager.GetListBossesAfterAnalyseBeaten()[0].stageBoss, StageStaging._bossScript._thisbossData.stageBoss);
		Assert.Contains("BOSS KILLED\n0/2", Scene.Texts());
		Assert.Empty(Host.Errors);
	}
}
