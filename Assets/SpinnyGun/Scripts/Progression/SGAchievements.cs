/*
 * Routes each gameplay event type to the mission and achievement counters it feeds in
 * ProgressionManager, using fixed string ids. Several types feed both a mission and an achievement
 * under the same id. Bosses, Coins and EnemyTargets also feed a per-run mission. Some types feed
 * only missions (Stages, DifferentGuns, ReachScore, ReachShotstreak) and some only achievements
 * (DoShotstreak, DoMissions).
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public static class SGAchievements
{
	public enum AchievementType
	{
		Coins,
		Bullets,
		Bosses,
		EnemyTargets,
		Stages,
		Games,
		DifferentGuns,
		UnlockSkin,
		ReachScore,
		ReachShotstreak,
		DoShotstreak,
		DoMissions,
	}
	/// <summary>
	/// Every counter a type maps to gets the same amount. Coins with 5 adds 5 to the CollectCoins
	/// mission, the CollectCoins achievement and the CollectCoinsInARun mission.
	/// </summary>
	public static void Increment(AchievementType missionType, int amount = 1)
	{
		switch (missionType)
		{
			case AchievementType.Bosses:
				ProgressionManager.instance.IncrementMission("DefeatBosses", amount);
				ProgressionManager.instance.IncrementAchievement("DefeatBosses", amount);
				ProgressionManager.instance.IncrementMission("DefeatBossesInARun", amount);
				break;
			case AchievementType.Bullets:
				ProgressionManager.instance.IncrementMission("ShootBullets", amount);
				ProgressionManager.instance.IncrementAchievement("ShootBullets", amount);
				break;
			case AchievementType.Coins:
				ProgressionManager.instance.IncrementMission("CollectCoins", amount);
				ProgressionManager.instance.IncrementAchievement("CollectCoins", amount);
				ProgressionManager.instance.IncrementMission("CollectCoinsInARun", amount);
				break;
			case AchievementType.EnemyTargets:
				ProgressionManager.instance.IncrementMission("ShootEnemyTargets", amount);
				ProgressionManager.instance.IncrementAchievement("ShootEnemyTargets", amount);
				ProgressionManager.instance.IncrementMission("ShootEnemyTargetsInARun", amount);
				break;
			case AchievementType.Games:
				ProgressionManager.instance.IncrementMission("PlayGames", amount);
				ProgressionManager.instance.IncrementAchievement("PlayGames", amount);
				break;
			case AchievementType.Stages:
				// The streak mission's id is the only counter this type feeds.
				ProgressionManager.instance.IncrementMission("FinishStagesInARowWithoutMissingAShot", amount);
				break;
			case AchievementType.DifferentGuns:
				ProgressionManager.instance.IncrementMission("PlayWithDifferentGuns", amount);
				break;
			case AchievementType.UnlockSkin:
				ProgressionManager.instance.IncrementMission("UnlockGuns", amount);
				ProgressionManager.instance.IncrementAchievement("UnlockGuns", amount);
				break;
			case AchievementType.ReachScore:
				ProgressionManager.instance.IncrementMission("ReachScore", amount);
				break;
			case AchievementType.ReachShotstreak:
				ProgressionManager.instance.IncrementMission("ReachShotstreak", amount);
				break;
			case AchievementType.DoShotstreak:
				// The achievement id here does not match the enum name.
				ProgressionManager.instance.IncrementAchievement("NbShotstreak", amount);
				break;
			case AchievementType.DoMissions:
				ProgressionManager.instance.IncrementAchievement("CompleteMissions", amount);
				break;
		}
	}
}
