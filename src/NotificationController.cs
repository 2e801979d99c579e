/*
 * Wraps NotificationManager to read the data of the notification a player opened and to schedule
 * local notifications outside late-night and early-morning hours. InitNotification runs once when
 * Constants.LOADRESOURCELEVEL is set and stores the callback data, which GetRewardData returns.
 * setNotification packs the tag, reward and reward type into the callback data and passes the
 * delay through setTime, which moves delivery into a daytime window. Both paths are gated on the
 * UserProfile flags IsOreo26 and IsOreo27.
 */
using UnityEngine;
using Assets.SimpleAndroidNotifications;

public class NotificationController : Singleton<NotificationController>
{
    bool isInitOver = false;

    [HideInInspector]
    public bool isNotificationRegistered = false;
    /// <summary>
    /// Stays "NA" unless InitNotification found a callback.
    /// </summary>
    string NotificationReward = "NA";

    public void InitNotification()
    {
        // isInitOver makes the body run once; calling before Constants.LOADRESOURCELEVEL is set
        // does nothing and leaves init pending for a later call.
        if (Constants.LOADRESOURCELEVEL && !isInitOver)
        {
            if (!UserProfile.instance.IsOreo26)
            {
                isNotificationRegistered = true;
                var callback = NotificationManager.GetNotificationCallback();
                if (callback != null)
                {
                    NotificationReward = callback.Data;
                }
            }
            if (UserProfile.instance.IsOreo27)
            {
                isNotificationRegistered = true;
                var callback = NotificationManager.GetNotificationCallback();
                if (callback != null)
                {
                    NotificationReward = callback.Data;
                }
            }
            isInitOver = true;
            GetRewardData();
        }
    }

    /// <summary>
    /// Every branch returns the same field, so the result is NotificationReward whatever the flags
    /// are.
    /// </summary>
    public string GetRewardData()
    {
        if (!UserProfile.instance.IsOreo26)
        {
            return NotificationReward;
        }
        if (UserProfile.instance.IsOreo27)
        {
            return NotificationReward;
        }
        return NotificationReward;

    }

    public void resetNotification()
    {
    }

    public void CancelAllNotification()
    {
        NotificationManager.CancelAll();
    }

    public void setNotification(float timeInSeconds, string title, string message, string tag, string reward, string rewardType, string notification_channel_id, string notification_channel_name, int noti_id = 1, bool allowBadge = false)
    {
        if (Constants.LOADRESOURCELEVEL)
        {
            if (!UserProfile.instance.IsOreo26)
            {
                bool IsChangeTime = false;
                // Day7, Day15, Day30 and ENERGY notifications may only be pushed to the next
                // morning; other tags may also be pulled earlier to 20:xx, as setTime describes.
                if (!(tag == "Day7" || tag == "Day15" || tag == "Day30" || tag == "ENERGY"))
                {
                    IsChangeTime = true;
                }
                float timeToRun = setTime((int)timeInSeconds, IsChangeTime);
                // The three values are joined with |, e.g. "OFFER|1|OFFER".
                string callbackData = tag + "|" + reward + "|" + rewardType;
                int id = NotificationIdHandler.GetNotificationId();
                var notificationParams = new NotificationParams
                {
                    Id = id,
                    Delay = System.TimeSpan.FromSeconds(timeToRun),
                    ChannelId = notification_channel_id,
                    ChannelName = notification_channel_name,
                    Title = title,
                    Message = message,
                    Sound = true,
                    Vibrate = true,
                    Light = true,
                    SmallIcon = NotificationIcon.Icon_Notification,
                    Ticker = message,
                    LargeIcon = "app_icon",
                    CallbackData = callbackData
                };
                NotificationManager.SendCustom(notificationParams);
            }
            if (UserProfile.instance.IsOreo27)
            {
                bool IsChangeTime = false;
                if (!(tag == "Day7" || tag == "Day15" || tag == "Day30" || tag == "ENERGY"))
                {
                    IsChangeTime = true;
                }
                float timeToRun = setTime((int)timeInSeconds, IsChangeTime);
                string callbackData = tag + "|" + reward + "|" + rewardType;
                int id = NotificationIdHandler.GetNotificationId();
                var notificationParams = new NotificationParams
                {
                    Id = id,
                    Delay = System.TimeSpan.FromSeconds(timeToRun),
                    ChannelId = notification_channel_id,
                    ChannelName = notification_channel_name,
                    Title = title,
                    Message = message,
                    Sound = true,
                    Vibrate = true,
                    Light = true,
                    SmallIcon = NotificationIcon.Icon_Notification,
                    Ticker = message,
                    LargeIcon = "app_icon",
                    CallbackData = callbackData
                };
                NotificationManager.SendCustom(notificationParams);
            }
        }
    }

    /// <summary>
    /// Works on the device's local clock: it finds the hour the delay would land on and adds whole
    /// hours so delivery falls between 9:00 and 20:59, keeping the minutes. Hours 10 to 20 are left
    /// alone, and earlier hours move forward to 9, e.g. landing at 03:40 adds 6 hours for 09:40.
    /// </summary>
    float setTime(int timeToRun, bool isChangeTime = false)
    {
        var currentTime = System.DateTime.Now.AddSeconds(timeToRun);
        var dt = currentTime;
        int Hours = dt.Hour;
        int extraHR = 0;

        if (Hours > 20)
        {
            if (isChangeTime)
            {
                // At hour 21 or 22, a delay that may be changed is pulled back to 20:xx if the
                // result stays positive: a 10800 s delay landing at 22:15 becomes 10800 - 7200 =
                // 3600 and fires at 20:15. A 7200 s delay landing at 22:15 would reach 0, so it
                // gets 24 - 22 + 9 = 11 more hours and fires at 09:15 the next day. Hour 23 always
                // goes to the next morning.
                if (Hours < 23 && timeToRun + (3600 * (20 - Hours)) > 0)
                {
                    extraHR = 20 - Hours;
                }
                else
                {
                    extraHR = 24 - Hours + 9;
                }
            }
            else
            {
                // Exempt tags landing after 20:59 always move to 09:xx the next day.
                extraHR = 24 - Hours + 9;
            }
        }
        else if (Hours < 10)
        {
            extraHR = 9 - Hours;
        }
        timeToRun = timeToRun + (3600 * extraHR);
        return timeToRun;
    }
}
