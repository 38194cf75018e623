/*
 * Schedules reminder notifications when the app is paused and cancels them when it resumes. On
 * pause it clears any pending notifications, then schedules a daily-missions reminder timed by
 * ProgressionManager and, if SetDataDailyReward has supplied a DailyGift, a daily-gift reminder.
 * IDs already used are passed along, so Send draws a different one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class LocalNotificationManager : MonoBehaviour
	{
		/// <summary>
		/// Static and set from outside; stays null until SetDataDailyReward is called, and then the
		/// gift reminder is skipped.
		/// </summary>
		private static DailyGift _dailyGift = null;

		public static void SetDataDailyReward(DailyGift data)
		{
			_dailyGift = data;
		}

		void SendNotifications()
		{
			List<int> forbiddenIDs = new List<int>();

			// Cancelling first keeps repeated pauses from stacking duplicate reminders.
			CancelNotifications();
			int notClaimedMissionCount = SingletonMB<ProgressionManager>.instance.GetNotClaimedMissionsNumber();
			System.TimeSpan remainingTimeDaily = SingletonMB<ProgressionManager>.instance.GetTimeBeforeNextDailyMission();


			//Daily notification
			forbiddenIDs.Add(NotificationManager.Send(remainingTimeDaily, "New daily missions available!", "New daily missions available!\u00A0Play now!",
				new Color32(10, 120, 200, 255), true, forbiddenIDs));

			if (_dailyGift != null)
			{

				System.TimeSpan dailyGiftRemainingTime = _dailyGift.GetTimeSpanUntilNextReward();

				forbiddenIDs.Add(NotificationManager.Send(dailyGiftRemainingTime, "Your daily gift is ready!", "Your daily gift is ready! Claim it now!",
					new Color32(10, 120, 200, 255), true, forbiddenIDs));
			}
		}

	    void CancelNotifications()
		{
			NotificationManager.CancelAllNotifications();

		}

		void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				// On quitte le jeu
				SendNotifications();
			}
			else
			{
				// Le joueur revient
				CancelNotifications();
			}
		}
	}
}
