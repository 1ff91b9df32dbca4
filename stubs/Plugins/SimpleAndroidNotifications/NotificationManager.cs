// Stand-in for Simple Android Notifications (namespace Assets.SimpleAndroidNotifications), as the
// game's reminder wrapper calls it: NotificationManager.Send(delay, title, message, iconColor,
// NotificationIcon.Star) and NotificationManager.CancelAll().
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	/// <summary>The small icon a notification shows.</summary>
	public enum NotificationIcon { Star }

	/// <summary>
	/// Local notifications on a device with no notification shade: Send logs the scheduled
	/// notification and keeps it in the pending list, CancelAll logs and empties the list. Nothing
	/// is ever delivered.
	/// </summary>
	public static class NotificationManager
	{
		/// <summary>One scheduled notification.</summary>
		internal struct Scheduled
		{
			public int Id;
			public DateTime DueUtc;
			public string Title;
			public string Message;
		}

		static readonly object s_Lock = new object();
		static readonly List<Scheduled> s_Pending = new List<Scheduled>();
		static int s_NextId = 1;

		/// <summary>The notifications scheduled and not cancelled (for the host and tests).</summary>
		internal static List<Scheduled> Pending
		{
			get { lock (s_Lock) { return new List<Scheduled>(s_Pending); } }
		}

		public static int Send(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
		{
			int id;
			lock (s_Lock)
			{
				id = s_NextId++;
				s_Pending.Add(new Scheduled { Id = id, DueUtc = DateTime.UtcNow + delay, Title = title, Message = message });
			}
			Debug.Log("[Notification] #" + id + " in " + delay.ToString("c") + ": " + title + ": " + message + " (icon " + smallIcon + ")");
			return id;
		}

		public static void CancelAll()
		{
			int count;
			lock (s_Lock)
			{
				count = s_Pending.Count;
				s_Pending.Clear();
			}
			Debug.Log("[Notification] cancelled all (" + count + " pending)");
		}
	}
}
