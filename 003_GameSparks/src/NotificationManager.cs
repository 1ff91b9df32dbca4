/*
 * Lazily created singleton around the Android notifications plugin: it schedules one local
 * notification after a delay, in black with a star icon, or cancels all pending ones.
 */
using System;

using UnityEngine;
using Assets.SimpleAndroidNotifications;

public class NotificationManager
{
    private static NotificationManager s_Instance;
    public static NotificationManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NotificationManager();
            }
            return s_Instance;
        }
    }

    public void ClearPendingLocal()
    {
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
    }

    public void ScheduleLocal(TimeSpan delay, string titleText, string bodyText)
    {
        // Logs fractional total hours and the minutes component, so a 90-minute delay prints as
        // "1.5:30".
        Debug.LogFormat("Schedule Notification: '{0}' {1}:{2} from now.", titleText, delay.TotalHours, delay.Minutes);
        Assets.SimpleAndroidNotifications.NotificationManager.Send(delay, titleText, bodyText, Color.black, NotificationIcon.Star);
    }
}
