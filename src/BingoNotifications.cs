/*
 * Schedules localized local notifications for the daily reward, and skips any device whose
 * operating system string contains API-15. One-off notifications take fresh ids from a counter
 * kept in PlayerPrefs, while the repeating notification always reuses the fixed id 100000.
 */
using I2.Loc;
using System;
using UnityEngine;

public class BingoNotifications
{
	public static void SendDaylyRewardNotification(double seconds)
	{
		string Title = LocalizationManager.GetTermTranslation("notification.dailyreward.title");
		string Message = LocalizationManager.GetTermTranslation("notification.dailyreward.message");
        Debug.Log("SendDaylyRewardNotification " + Title + " " + Message + " " + UnityEngine.SystemInfo.operatingSystem);
        if (!UnityEngine.SystemInfo.operatingSystem.Contains("API-15"))
		{
			// Fractional seconds are dropped before converting to milliseconds, so 90.7 seconds
			// becomes 90000 ms.
			LocalNotification.SendNotification(GetIdNotification(), ((long)seconds) * 1000, Title, Message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, "app_icon", null, "default");
		}
    }

	public static void  ScheduleRepeatingNotification()
	{
		string Title = LocalizationManager.GetTermTranslation("notification.dailyreward.title");
		string Message = LocalizationManager.GetTermTranslation("notification.repeating.message");
		Debug.Log("ScheduleRecursiveNotification " + Title + " " + Message + " " + UnityEngine.SystemInfo.operatingSystem);
        if (!UnityEngine.SystemInfo.operatingSystem.Contains("API-15"))
		{
			// The delay and the repeat interval are both 86,400,000 ms, which is one day.
			LocalNotification.SendRepeatingNotification(100000, 1 * 24 * 3600 * 1000,  1 * 24 * 3600 * 1000, Title, Message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, "app_icon", null, "default");
		}
	}

	private static int GetIdNotification()
	{
		int newId = 1;
		// The first call returns 1. Each later call returns the stored value plus one and saves
		// that value back.
		if (PlayerPrefs.HasKey("NOTIFICATION_ID"))
		{
			newId = PlayerPrefs.GetInt("NOTIFICATION_ID") + 1;
		}
		PlayerPrefs.SetInt("NOTIFICATION_ID", newId);

		return newId;
	}
}
