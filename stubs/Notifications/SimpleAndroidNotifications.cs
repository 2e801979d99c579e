// Stand-in for the Simple Android Notifications plugin (Assets.SimpleAndroidNotifications): nothing is
// shown. Each notification sent is recorded in NotificationManager.Scheduled with the time it was
// scheduled and the time it is due (now + Delay); CancelAll clears them. The app is never opened from
// a notification, so GetNotificationCallback gives null.
using System;
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Icon_Notification }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string ChannelId;
        public string ChannelName;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public NotificationIcon SmallIcon;
        public string LargeIcon;
        public string CallbackData;
    }

    // The data of the notification the app was opened from.
    public class NotificationCallback
    {
        public string Data;
    }

    // A notification handed to the system: its parameters and when it was sent and is due.
    public class ScheduledNotification
    {
        public NotificationParams Params;
        public DateTime ScheduledAt;
        public DateTime DueAt;
    }

    public static class NotificationManager
    {
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        // Schedules the notification; one with the same id replaces the earlier one, as on Android.
        public static int SendCustom(NotificationParams notificationParams)
        {
            Scheduled.RemoveAll(n => n.Params.Id == notificationParams.Id);
            DateTime now = DateTime.Now;
            Scheduled.Add(new ScheduledNotification { Params = notificationParams, ScheduledAt = now, DueAt = now + notificationParams.Delay });
            return notificationParams.Id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }

        public static NotificationCallback GetNotificationCallback()
        {
            return null;
        }
    }

    public static class NotificationIdHandler
    {
        static int lastId;

        // A new id, not used by any notification given before.
        public static int GetNotificationId()
        {
            lastId++;
            return lastId;
        }
    }
}
