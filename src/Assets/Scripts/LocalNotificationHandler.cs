/*
 * Schedules local notifications through an Android notifications plugin. One is a daily chest
 * reminder, one day out and sent only on Android. The other is a four-day return reminder whose id
 * is persisted, so each new call can cancel the previous reminder before scheduling the next.
 */
using UnityEngine;
using GameAnalyticsSDK;

using System;
using Assets.SimpleAndroidNotifications;
using TMPro;

public class LocalNotificationHandler
{
	public void LoadDailyNotification()
	{
		Debug.Log("LocalNotificationHandler::LoadDailyNotification");
		if (Application.platform == RuntimePlatform.Android)
		{
			Debug.Log("Loaded for Android");
			Assets.SimpleAndroidNotifications.NotificationManager.Send(new System.TimeSpan(1,0,0,0), "Daily Chest", "You have a new Daily Chest available in Hidden Scenes!",
                default(Color), Assets.SimpleAndroidNotifications.NotificationIcon.Coin);
		}
	}

	public void ResetFourDayNotification()
	{
		//only display the notification once in a 4 day span
		if (GamePersistence.current.longTermNotificationId > 0)
		{
			Assets.SimpleAndroidNotifications.NotificationManager.Cancel(GamePersistence.current.longTermNotificationId);
		}
		GamePersistence.current.longTermNotificationId = Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(new System.TimeSpan(4,0,0,0), "Hidden Scenes", "Cmon back and play a couple more puzzles!",
            default(Color), NotificationIcon.Bell);
        SaveLoad.Save();
	}
}
