/*
 * Schedules localized reminder notifications when the app pauses or quits, and cancels them when
 * it starts or comes back to the foreground. Unity's Start, OnApplicationPause and
 * OnApplicationQuit callbacks drive the whole flow. On leaving, a daily-reward reminder and a
 * common reminder are scheduled. On return, both are cancelled by the same ids. Each delay passes
 * through CheckLocalTime, which moves a delivery that would land between 21:00 and 09:00 local
 * time to 09:00.
 */
using System;
using System.Collections.Generic;
using SmartLocalization;

public class NotificationManager : Singleton<NotificationManager>
{
	public enum NotificationID
	{
		Default = 0,
		Common = 1000,
		DailyReward = 2000
	}

	#region Unity Events
	void Start()
	{
		OnAppStartAndBecomeActive();
	}

	protected void OnApplicationQuit()
	{
		if (PlayerData.NotificationsEnabled && PlayerData.RegisteredForNotifications)
		{
			ScheduleDailyReward();
			ScheduleCommon();
		}
	}

	protected void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			if (PlayerData.NotificationsEnabled && PlayerData.RegisteredForNotifications)
			{
				ScheduleDailyReward();
				ScheduleCommon();
			}
		}
		else
			OnAppStartAndBecomeActive();
	}
	#endregion

	#region Events
	private void OnAppStartAndBecomeActive()
	{
		// The ids come from the same GetHashCode calls that ScheduleDailyReward and ScheduleCommon
		// use, so this cancels exactly the two reminders those methods schedule.
		BraviNor.PlatformUtils.Notifications.CancelAllNotifications(new List<int>{ NotificationID.Common.GetHashCode(), NotificationID.DailyReward.GetHashCode() });
	}
	#endregion

	#region Notifications
	private void ScheduleDailyReward()
	{
		if (!PlayerData.DailyRewardsActivated)
			return;

		// 86400 s is 24 h. For example, leaving at 22:30 lands at 22:30 the next day, which
		// CheckLocalTime moves to 09:00 the day after, about 34.5 h from now.
		int time = 86400;
		time = CheckLocalTime(time);

		ScheduleNotification(NotificationID.DailyReward.GetHashCode(), time,
			LanguageManager.Instance.GetTextValue("notification_DailyReward_Text"));
	}

	private void ScheduleCommon()
	{
		// 259200 s is 72 h after leaving, subject to the same quiet-hours shift.
		int time = 259200;
		time = CheckLocalTime(time);

		ScheduleNotification(NotificationID.Common.GetHashCode(), time,
			LanguageManager.Instance.GetTextValue("notification_Common_Text"));
	}
	#endregion

	#region Common
	private void ScheduleNotification(int notificationId, long timeInSec, string message)
	{
		if (!PlayerData.NotificationsEnabled || !PlayerData.RegisteredForNotifications)
			return;

		string title = LanguageManager.Instance.GetTextValue("notification_Title");
		BraviNor.PlatformUtils.Notifications.ScheduleNotification(notificationId, timeInSec, title, message);
	}
    #endregion

    #region Local time checking
    private int CheckLocalTime(int timeSeconds)
	{
		System.DateTime localTime = System.DateTime.Now.AddSeconds(timeSeconds);
		if (IsLocalTimeTooLate(localTime))
			return OffsetLocalTime(localTime);
		return timeSeconds;
	}

	private bool IsLocalTimeTooLate(System.DateTime localTime)
	{
		return localTime.Hour >= 21 || localTime.Hour < 9;
	}

	private int OffsetLocalTime(System.DateTime localTime)
	{
		// Hours 21 to 23 roll over to the next day's 09:00. Hours 0 to 8 are already on the right
		// day, so a target of 03:00 becomes 09:00 that same day.
		if (localTime.Hour >= 21)
			localTime = localTime.AddDays(1);

		var sendingTime = new System.DateTime(localTime.Year, localTime.Month, localTime.Day, 9, 0, 0);
		return (int)(sendingTime - System.DateTime.Now).TotalSeconds;
	}
	#endregion
}
