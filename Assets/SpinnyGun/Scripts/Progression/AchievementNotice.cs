/*
 * Turns achievement level-ups into queued notices. It listens to a static ProgressionManager event
 * from OnAwake until OnDestroy. For each level it builds a localized Achieved line, then the
 * achievement description with the objective count filled in.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using System;

public class AchievementNotice : Notice {
	protected override void OnAwake() {
		ProgressionManager.onAchievementLevelPassed += OnAchievementLevelPassed;
	}

	private void OnDestroy() {
		ProgressionManager.onAchievementLevelPassed -= OnAchievementLevelPassed;
	}

	private void OnAchievementLevelPassed(AchievementData achievementData, int objective) {
		int progression = ProgressionManager.instance.GetAchievementProgression(achievementData);

		LocalizationKey descriptionLocalizationType;
		// An objective of 1 uses the enum member named after the description plus "Singular", so a
		// key X becomes XSingular.
		if (objective == 1) {
			descriptionLocalizationType = (LocalizationKey)Enum.Parse(typeof(LocalizationKey), achievementData.Description + "Singular");
		}
		else {
			descriptionLocalizationType = achievementData.Description;
		}

		string missionAchieved = string.Format(LocalizationManager.instance.GetLocalizedString(descriptionLocalizationType), objective);

		string fullMissionAchieved = $"{LocalizationManager.instance.GetLocalizedString(LocalizationKey.Achieved)}\n{missionAchieved}";

		_noticeView.EnqueueNotice(fullMissionAchieved, this);
	}
}
