/*
 * Notice that queues a message when a daily mission reaches its objective. On each mission
 * increment it reads the progression and objective from the progression manager and ignores
 * non-daily or unfinished missions. It then builds the text from a completion header line and the
 * mission description formatted with the objective.
 */
using System;
using TORDATRA.TelbetorStarterKit;

public class MissionNotice : Notice
{
	#region Protected methods
	protected override void OnAwake()
	{
		ProgressionManager.onMissionIncremented += OnMissionIncremented;
	}

	private void OnDestroy()
	{
		ProgressionManager.onMissionIncremented -= OnMissionIncremented;
	}

	private void OnMissionIncremented(AchievementData achievementData)
	{
		var progression = SingletonMB<ProgressionManager>.instance.GetMissionProgression(achievementData);
		var objective = SingletonMB<ProgressionManager>.instance.GetMissionObjective(achievementData);

		if (!SingletonMB<ProgressionManager>.instance.IsDailyMission(achievementData))
		{
			return;
		}

		if (progression != objective)
		{
			return;
		}

		LocalizationKey localizationKey;
		// For an objective of 1 it parses the key named by the description plus "Singular";
		// Enum.Parse throws if no such key exists.
		if (objective == 1)
		{
			localizationKey = (LocalizationKey) Enum.Parse(typeof(LocalizationKey), achievementData.Description + "Singular");
		}
		else
		{
			localizationKey = achievementData.Description;
		}
			
		var descriptionFormat = SingletonMB<LocalizationManager>.instance.GetLocalizedString(localizationKey);
		string message = string.Format(descriptionFormat, objective);
		var notice = string.Format("{0}\n{1}", SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.BallzRushChallenges_NotificationComplete), message);
		
		_noticeView.EnqueueNotice(notice, this);
	}
	#endregion
}
