/*
 * xUnit tests that drive the game through the Host, Game and Scene harness and check the
 * progression manager: daily missions, achievements, XP and levels, menu badges, saving across
 * restarts, the day change, the global bonus and refused claims. Each test starts a fresh game
 * with Game.Start and opens a menu page through Page<T>. It moves counters with
 * SGAchievements.Increment or the manager's setters, then reads the manager or private UI fields
 * through Host.Get. Restart reloads the game from the JSON kept in PlayerPrefs and can shift its
 * mission day back to act as a later start. Every test ends by asserting that Host.Errors is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class ProgressionTests
{
	/// <summary>
	/// Expression-bodied, so each use reads the singleton again and follows the new instance made
	/// by every Game.Start.
	/// </summary>
	static ProgressionManager PM => ProgressionManager.instance;
	static int Coins => StatsManager.instance.currency;

	// The page as the menu's PageView joins it: its prefab's claim button canvas and tab labels, then Initialize and Focus.
	static T Page<T>() where T : Page
	{
		// The page is picked by its class name, so T's name must match the page's name in the
		// PageView.
		Game.Find<PageView>().Focus(typeof(T).Name);
		// Gives the page half a second of simulated time before it is looked up.
		Host.Run(0.5f);
		return Game.Find<T>();
	}

	/// <summary>
	/// Invokes the private Button field's onClick directly, then runs one frame so that work
	/// deferred by the handlers is done before the caller asserts.
	/// </summary>
	static void Press(Component owner, string button) { Host.Get<Button>(owner, button).onClick.Invoke(); Host.Frame(); }

	[Fact]
	public void Daily_missions_progress_in_play_count_down_skip_for_a_video_and_pay_with_the_global_bonus()
	{
		Game.Start();
		var page = Page<SGMissionPage>();
		var items = Host.Get<MissionItem[]>(page, "_missionItems");
		Assert.Equal(new[] { "ShootEnemyTargets", "PlayGames", "ReachStage" }, PM.GetCachedDailyMissions().Select(m => m.Name));
		// The countdown label is parsed back into a TimeSpan and compared with the manager's own
		// countdown. The three-second margin absorbs the simulated time that has passed since the
		// label was written.
		Assert.True(Math.Abs((TimeSpan.Parse(Host.Get<Text>(items[0], "_timeRemainingAmount").text) - PM.GetTimeBeforeNextDailyMission()).TotalSeconds) < 3);

		Assert.True(Scene.Click("Play"));
		Host.Run(2f);
		Assert.Equal(1, PM.GetMissionProgression(PM.GetMission("PlayGames")));
		// Ends the run so the menu comes back, and the page is fetched again before its labels are
		// read.
		MainProcess.instance.GetMode<SpinnyGunMode>().Clear();
		page = Page<SGMissionPage>();
		// One played game against an objective of 3 gives "1/3" on the PlayGames item, which is
		// the second of the three.
		Assert.Equal("1/3", Host.Get<Text>(Host.Get<MissionFillBar>(items[1], "_fillBar"), "_text").text);

		// Each skip shows one rewarded video and completes its mission, so three items give three
		// shown videos.
		foreach (MissionItem item in items) item.skipButton().onClick.Invoke();
		Assert.Equal(3, Heyzap.HZIncentivizedAd.shownCount);
		Assert.True(PM.GetCachedDailyMissions().All(m => PM.GetMissionProgression(m) == PM.GetMissionObjective(m)));
		Assert.True(Host.Get<CanvasGroup>(page, "_claimBtnCanvas").interactable);

		int coins = Coins;
		// The claim button works in two stages: this first press pays the three completed missions
		// (30 coins, 15 XP) and leaves the global bonus for the next press.
		Press(page, "_claimButton");
		Assert.Equal(coins + 30, Coins);
		Assert.Equal(15, PM.GetXP());
		Assert.True(Host.Get<GameObject>(items[0], "_claimedObject").activeSelf);
		Assert.False(items[0].skipButton().gameObject.activeInHierarchy); // hidden with the unclaimed part

		// The second press pays the global bonus of 50 coins and 25 XP on top of the first press:
		// 30 + 50 coins and 15 + 25 = 40 XP.
		Press(page, "_claimButton");
		Assert.True(PM.GetMissionGlobalClaim());
		Assert.Equal(coins + 30 + 50, Coins);
		Assert.Equal(15 + 25, PM.GetXP());
		Host.Run(2f);
		Assert.Equal(Coins.ToString(), Host.Get<Text>(Game.Find<SGCurrencyView>(), "_currencyText").text); // the counter shows what the bonus paid
		Assert.True(Host.Get<GameObject>(Host.Get<MissionBonus>(page, "_bonusMission"), "_claimedObj").activeInHierarchy);
		// Once the bonus is claimed there is nothing left, so the claim button's canvas turns
		// non-interactable.
		Assert.False(Host.Get<CanvasGroup>(page, "_claimBtnCanvas").interactable);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Counts claimed levels over every achievement: an achievement with three levels whose first
	/// two are claimed adds 2.
	/// </summary>
	static int ClaimedLevels => PM.GetAchievements().Sum(a => Enumerable.Range(0, a.Levels.Length).Count(l => PM.GetAchievementClaimed(a, l)));

	[Fact]
	public void Achievements_progress_toast_each_level_passed_claim_all_and_skip_a_level_for_a_video()
	{
		Game.Start();
		var page = Page<SGAchievementsPage>();
		Assert.Contains("Defeat 1 boss", Scene.Texts());
		Assert.True(Scene.Click("Play"));
		Host.Run(2f);
		Assert.Equal(1, PM.GetAchievementProgression(PM.GetAchievement("PlayGames")));

		// Five boss kills pass the "Defeat 1 boss" and "Defeat 5 bosses" levels. Two more games
		// plus the one already played reach 3 and complete the "Play 3 games" mission.
		SGAchievements.Increment(SGAchievements.AchievementType.Bosses, 5);
		SGAchievements.Increment(SGAchievements.AchievementType.Games, 2);
		Text toast = Host.Get<Text>(Game.Find<AchievementNotice>(), "_text");
		Assert.Equal("Achievement unlocked!\nDefeat 1 boss", toast.text);
		// Notices come one at a time, so each 2.1-second run moves on to the next one: the two
		// achievement levels first, then the mission. After the third run the active list is
		// empty.
		Host.Run(2.1f);
		Assert.Equal("Achievement unlocked!\nDefeat 5 bosses", toast.text);
		Host.Run(2.1f);
		Assert.Equal("Mission complete!\nPlay 3 games", Host.Get<Text>(Game.Find<MissionNotice>(), "_text").text);
		Host.Run(2.1f);
		Assert.Empty(Host.Get<List<Notice>>(Game.Find<NoticeView>(), "_activeNotices"));

		MainProcess.instance.GetMode<SpinnyGunMode>().Clear();
		page = Page<SGAchievementsPage>();
		Assert.True(Host.Get<CanvasGroup>(page, "_claimButtonCanvas").interactable);
		int coins = Coins;
		ProgressionReward paid = default;
		// The static onClaim event reports the total paid by one claim press: 60 coins and 30 XP
		// for the two boss levels.
		SGAchievementsPage.onClaim += reward => paid = reward;
		Press(page, "_claimButton");
		Assert.Equal(new ProgressionReward(60, 30), paid);
		Assert.Equal(coins + 60, Coins);
		Assert.Equal(30, PM.GetXP());
		Assert.Equal(2, ClaimedLevels);
		// Each claimed level moves one item into the completed container, so two levels give two
		// children.
		Assert.Equal(2, Host.Get<Transform>(page, "_completedContainer").childCount);
		Assert.False(Host.Get<CanvasGroup>(page, "_claimButtonCanvas").interactable);

		// Skipping the third item's level costs one video and makes that level claimable, which
		// turns the claim button on again.
		Host.Get<AchievementItem[]>(page, "_achievementItems")[2].skipButton().onClick.Invoke();
		Assert.Equal(1, Heyzap.HZIncentivizedAd.shownCount);
		Assert.True(Host.Get<CanvasGroup>(page, "_claimButtonCanvas").interactable);
		Press(page, "_claimButton");
		Assert.Equal(3, ClaimedLevels);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Rewards_give_xp_level_ups_pay_coins_show_the_level_badge_and_unlock_the_level_gun()
	{
		Game.Start();
		var badges = LevelBadgeManager.instance.GetLevelBadges();
		Assert.All(badges, b => Assert.NotNull(b.badge)); // the placeholder art of the data
		var popup = PopupView.GetPopup<SGLevelPopup>();
		var bar = Host.Get<PlayerXPBar>(Game.Find<SGXpView>(), "_xpBar");
		Assert.Equal("1", Host.Get<Text>(bar, "_level").text);
		int coins = Coins;

		// Twenty boss kills make the boss levels claimable. Claiming them gives 60 XP, which
		// reaches level 2, and pays 120 coins from the achievements plus 100 for the level-up.
		SGAchievements.Increment(SGAchievements.AchievementType.Bosses, 20);
		PM.ClaimAllAchievements();
		Assert.Equal(60, PM.GetXP());
		Assert.Equal(2, PM.GetLevel());
		Assert.Equal(coins + 120 + 100, Coins);
		Assert.True(popup.gameObject.activeInHierarchy);
		Assert.Equal("2", Host.Get<Text>(popup, "_levelNumber").text);
		Assert.Equal("Gunner", Host.Get<Text>(popup, "_levelText").text);
		// Level 2 shows the first badge entry, and level 3 shows the second one.
		Assert.Same(badges[0].badge, Host.Get<Image>(popup, "_badgeIcon").sprite);
		// The XP bar's level label changes only after two seconds of simulated time.
		Host.Run(2f);
		Assert.Equal("2", Host.Get<Text>(bar, "_level").text);

		// The next unlockable skin is locked in the save until level 3 is reached through the
		// bullet and coin achievements.
		SkinData levelGun = PM.GetNextUnlockableSkin();
		Assert.False(SkinManager.IsSkinUnlockedInSave(levelGun));
		SGAchievements.Increment(SGAchievements.AchievementType.Bullets, 1000);
		SGAchievements.Increment(SGAchievements.AchievementType.Coins, 1000);
		PM.ClaimAllAchievements();
		Assert.Equal(3, PM.GetLevel());
		Assert.True(SkinManager.IsSkinUnlockedInSave(levelGun));
		Assert.True(Host.Get<Image>(popup, "_gunImage").gameObject.activeSelf);
		Assert.Equal("3", Host.Get<Text>(popup, "_levelNumber").text);
		Assert.Same(badges[1].badge, Host.Get<Image>(popup, "_badgeIcon").sprite);
		Host.Run(2f);
		Assert.Same(badges[1].badge, Host.Get<Image>(bar, "_badge").sprite);
		// The XP view's button opens the level recap. Levels already reached show their badge
		// colour, and the next one is gray.
		Press(Game.Find<SGXpView>(), "_button");
		var recap = Host.Get<List<SGLevelRecapItem>>(PopupView.GetPopup<SGLevelRecapPopup>(), "_items");
		Assert.Equal(new[] { badges[0].color, badges[1].color, Color.gray }, recap.Select(i => Host.Get<Image>(i, "_maskColor").color));
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// A badge counts as beating only when its badge object is active and its animator's ShouldBeat
	/// flag is set.
	/// </summary>
	static bool Beats(Badge badge) => Host.Get<GameObject>(badge, "_badge").activeSelf && Host.Get<Animator>(badge, "_claimAnimator").GetBool("ShouldBeat");

	[Fact]
	public void Menu_badges_beat_while_a_mission_or_the_gacha_can_be_claimed()
	{
		Game.Start();
		Page<SGMissionPage>();
		var missions = Game.Find<SGMissionBadge>();
		var gacha = Game.Find<SGGachaBadge>();
		Assert.False(Beats(missions));
		Assert.False(Beats(gacha));

		// Three games complete the PlayGames mission, and that alone makes the missions badge
		// beat.
		SGAchievements.Increment(SGAchievements.AchievementType.Games, 3);
		Assert.True(Beats(missions));
		PM.ClaimAllMissions();
		Assert.False(Host.Get<GameObject>(missions, "_badge").activeSelf);

		// Sets the balance to exactly 250 coins, which makes the gacha badge beat. One coin fewer,
		// 249, stops it.
		StatsManager.instance.AddCurrency(250 - Coins);
		Assert.True(Beats(gacha));
		StatsManager.instance.AddCurrency(-1);
		Assert.False(Beats(gacha));
		Assert.Empty(Host.Errors);
	}

	// Quits and starts again with the saved game; daysLater moves the saved mission day back, as a start on a later day finds it.
	static void Restart(int daysLater = 0)
	{
		int day = PM.GetDailyMissionID();
		// Quits before the save is edited, so the JSON being rewritten is the one the quit wrote.
		Host.Quit();
		// A plain text replace that only matches when the save writes the field as "MissionDay":
		// followed directly by the number. For example, day 12 with daysLater 1 becomes 11.
		PlayerPrefs.SetString("JSON_Data", PlayerPrefs.GetString("JSON_Data").Replace("\"MissionDay\":" + day, "\"MissionDay\":" + (day - daysLater)));
		PlayerPrefs.Save();
		Game.Start(keepSave: true);
	}

	[Fact]
	public void Progress_claims_skips_and_xp_are_saved_and_found_again_the_same_day()
	{
		Game.Start();
		Page<SGMissionPage>();
		string[] missions = PM.GetCachedDailyMissions().Select(m => m.Name).ToArray();
		SGAchievements.Increment(SGAchievements.AchievementType.Games, 3);
		PM.ClaimAllMissions();
		SGAchievements.Increment(SGAchievements.AchievementType.EnemyTargets, 4);
		// Skips level 1 of the ShootBullets achievement.
		PM.SkipAchievement(PM.GetAchievement("ShootBullets"), 1);

		Restart();
		Assert.Equal(missions, PM.GetCachedDailyMissions().Select(m => m.Name));
		Assert.True(PM.GetMissionClaimed(PM.GetMission("PlayGames")));
		// One EnemyTargets counter moves both the mission and the achievement of that name, so
		// both read 4 after the reload.
		Assert.Equal(4, PM.GetMissionProgression(PM.GetMission("ShootEnemyTargets")));
		Assert.Equal(4, PM.GetAchievementProgression(PM.GetAchievement("ShootEnemyTargets")));
		Assert.True(PM.GetAchievementSkipped(PM.GetAchievement("ShootBullets"), 1));
		// The 5 XP come only from claiming the PlayGames mission.
		Assert.Equal(5, PM.GetXP());

		// A start whose data asks for more missions a day than it has leaves the manager uninitialized; its quit keeps the save.
		string data = Scene.DataDir;
		Scene.DataDir = Game.DataWith("Scene.json", scene => scene.Replace("\"MissionsPerDay\": 3", "\"MissionsPerDay\": 99"));
		// The finally block restores the normal data folder, so the next Restart loads the usual
		// scene data.
		try { Restart(); Assert.False(PM.IsInitialized); }
		finally { Scene.DataDir = data; }
		// A normal restart after the failed one finds the claims and progress intact.
		Restart();
		Assert.True(PM.GetMissionClaimed(PM.GetMission("PlayGames")));
		Assert.Equal(4, PM.GetMissionProgression(PM.GetMission("ShootEnemyTargets")));
		Assert.Equal(4, PM.GetAchievementProgression(PM.GetAchievement("ShootEnemyTargets")));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void A_new_day_levels_up_claimed_missions_replaces_them_keeps_unfinished_progress_and_reopens_the_bonus()
	{
		Game.Start();
		Page<SGMissionPage>();
		string[] firstDay = PM.GetCachedDailyMissions().Select(m => m.Name).ToArray();
		SGAchievements.Increment(SGAchievements.AchievementType.Games, 3);
		SGAchievements.Increment(SGAchievements.AchievementType.EnemyTargets, 10);
		PM.SetMissionProgression("ReachStage", 3);
		PM.ClaimAllMissions();
		// All three missions are claimed, so the global bonus can be paid.
		Assert.True(PM.ClaimMissionGlobalReward());
		int today = PM.GetDailyMissionID();

		// The start finds a saved day one earlier than today and stores today's id again.
		Restart(daysLater: 1);
		Assert.Equal(today, PM.GetDailyMissionID());
		AchievementData[] missions = PM.GetCachedDailyMissions();
		// None of the new day's missions is one of yesterday's missions.
		Assert.All(missions, m => Assert.DoesNotContain(m.Name, firstDay));
		var played = PM.GetMission("PlayGames");
		// The claimed PlayGames mission moves up to level 1, with an objective of 5 instead of 3,
		// and starts unclaimed at 0. The global bonus reopens.
		Assert.Equal(1, PM.GetMissionLevel(played));
		Assert.Equal(5, PM.GetMissionObjective(played));
		Assert.False(PM.GetMissionClaimed(played));
		Assert.Equal(0, PM.GetMissionProgression(played));
		Assert.False(PM.GetMissionGlobalClaim());
		Assert.False(PM.HasClaimableMissions());

		// Picks a mission whose objective is above 1, so progress of 1 leaves it unfinished across
		// the next day change.
		AchievementData unfinished = missions.First(m => PM.GetMissionObjective(m) > 1);
		PM.SetMissionProgression(unfinished, 1);
		Restart(daysLater: 1);
		Assert.Equal(1, PM.GetMissionProgression(unfinished));
		Assert.False(PM.GetMissionClaimed(unfinished));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void A_new_day_keeps_yesterdays_missions_when_too_few_others_are_enabled()
	{
		Game.Start();
		Page<SGMissionPage>();
		string[] firstDay = PM.GetCachedDailyMissions().Select(m => m.Name).ToArray();
		foreach (AchievementData m in PM.GetCachedDailyMissions()) PM.SetMissionProgression(m, PM.GetMissionObjective(m));
		PM.ClaimAllMissions();
		// Leaves only yesterday's three missions enabled, so the day change has no others to
		// choose from.
		foreach (AchievementData m in PM.Data.Missions) PM.SetMissionEnable(m.Name, firstDay.Contains(m.Name));

		// The day changes while the game runs.
		object saved = Host.Get<object>(PM, "_inGameData");
		Host.Set(saved, "MissionDay", PM.GetDailyMissionID() - 1);
		Host.Set(PM, "_inGameData", saved);
		PM.CheckMissionDay();
		Assert.Equal(firstDay, PM.GetCachedDailyMissions().Select(m => m.Name));
		Assert.Equal(1, PM.GetMissionLevel(PM.GetMission("PlayGames")));
		Assert.False(PM.GetMissionClaimed(PM.GetMission("PlayGames")));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void The_global_bonus_is_fixed_looped_or_random_among_the_data_rewards()
	{
		Game.Start();
		Page<SGMissionPage>();
		GlobalMissionReward bonus = PM.Data.GlobalReward;
		bonus.Rewards = new[] { new ProgressionReward(50, 25), new ProgressionReward(80, 40) };
		// In Loop mode the offered reward moves to the next entry after each claim: first the
		// 50-coin reward, then the 80-coin one.
		bonus.RewardType = GlobalMissionRewardType.Loop;
		Assert.Equal(bonus.Rewards[0], PM.GetGlobalMissionReward());
		foreach (AchievementData m in PM.GetCachedDailyMissions()) PM.SetMissionProgression(m, PM.GetMissionObjective(m));
		PM.ClaimAllMissions();
		int coins = Coins;
		Assert.True(PM.ClaimMissionGlobalReward());
		Assert.Equal(coins + 50, Coins);
		Assert.Equal(bonus.Rewards[1], PM.GetGlobalMissionReward());

		// Fixed always offers the first entry, and Random offers one of the entries.
		bonus.RewardType = GlobalMissionRewardType.Fixed;
		Assert.Equal(bonus.Rewards[0], PM.GetGlobalMissionReward());
		bonus.RewardType = GlobalMissionRewardType.Random;
		Assert.Contains(PM.GetGlobalMissionReward(), bonus.Rewards);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Nothing_is_paid_before_its_objective_is_reached_without_a_video_or_twice()
	{
		Game.Start();
		var page = Page<SGMissionPage>();
		int coins = Coins;
		var games = PM.GetMission("PlayGames");
		SGAchievements.Increment(SGAchievements.AchievementType.Games, 2);
		// With no video fill the skip does nothing, so the two played games stay at 2.
		Heyzap.HeyzapAds.noFill = true;
		Host.Get<MissionItem[]>(page, "_missionItems")[1].skipButton().onClick.Invoke();
		Assert.Equal(2, PM.GetMissionProgression(games));
		// A boss kill leaves the DefeatBosses mission at 0.
		SGAchievements.Increment(SGAchievements.AchievementType.Bosses, 1);
		Assert.Equal(0, PM.GetMissionProgression(PM.GetMission("DefeatBosses")));
		Assert.False(PM.HasClaimableMissions());
		Assert.False(PM.ClaimMission(games));
		Assert.False(PM.ClaimAllMissions());
		Assert.False(PM.ClaimMissionGlobalReward());

		SGAchievements.Increment(SGAchievements.AchievementType.Games, 1);
		Assert.True(PM.ClaimMission(games));
		// A second claim of the same mission is refused, and so is a skip of a mission already
		// claimed. Only the single 10-coin payment is made.
		Assert.False(PM.ClaimMission(games));
		Assert.False(PM.SkipMission((MissionData)games));
		Assert.Equal(coins + 10, Coins);

		// The first ClaimAllAchievements pays 20 coins and 10 XP, and a repeat call finds nothing
		// left to pay.
		Assert.Equal(new ProgressionReward(20, 10), PM.ClaimAllAchievements());
		Assert.Equal(new ProgressionReward(0, 0), PM.ClaimAllAchievements());
		Assert.False(PM.SkipAchievement(PM.GetAchievement("DefeatBosses"), 0));
		Assert.False(PM.HasClaimableAchievements());
		Assert.Equal(coins + 10 + 20, Coins);
		Assert.Empty(Host.Errors);
	}
}
