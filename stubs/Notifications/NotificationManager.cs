// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications): scheduled notifications are kept in a list with their ids and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications {
	public enum NotificationIcon { Bell, Coin }

	public class ScheduledNotification {
		public int id;
		public TimeSpan delay;
		public string title, message;
		public NotificationIcon smallIcon;
		public bool appIcon;
	}

	public static class NotificationManager {
		static int lastId;
		public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();
		static NotificationManager() { Host.OnReset += () => { Scheduled.Clear(); lastId = 0; }; }

		static int Add(TimeSpan delay, string title, string message, NotificationIcon icon, bool appIcon) {
			var n = new ScheduledNotification { id = ++lastId, delay = delay, title = title, message = message, smallIcon = icon, appIcon = appIcon };
			Scheduled.Add(n);
			Debug.Log("Notification " + n.id + " scheduled in " + delay + ": " + title + " - " + message + " [" + icon + "]");
			return n.id;
		}
		/// <summary>
		/// smallIconColor is ignored here and nothing is posted to a device, while the plugin
		/// schedules a real Android notification after the delay.
		/// </summary>
		public static int Send(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = 0) => Add(delay, title, message, smallIcon, false);
		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = 0) => Add(delay, title, message, smallIcon, true);
		public static void Cancel(int id) {
			int n = Scheduled.RemoveAll(s => s.id == id);
			Debug.Log("Notification " + id + (n > 0 ? " cancelled" : " cancelled (none scheduled with that id)"));
		}
	}
}
