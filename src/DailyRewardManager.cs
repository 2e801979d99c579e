/*
 * Keeps the daily reward to once a calendar day, on the cheat-proof clock (UnbiasedTime). The
 * episode map asks DailyRewardAvailable before it opens the "DailyRewards" screen; that screen
 * calls DailyRewardCollected once the picked box has paid out. The date of the last collection is
 * kept in PlayerPrefs, together with "LastDailyRewardCollectedDay", the number of the day in the
 * current run of days in a row on which the reward was collected (1 on the first day, back to 1
 * after a missed day); DailyRewards gives only the infinite-life reward while it is 1.
 * DailyRewardSetNotification, called when the app goes to the background, schedules the reminder
 * for the start of the next day, when the next reward can be collected.
 */
using System;
using System.Globalization;
using UnityEngine;

public class DailyRewardManager : Singleton<DailyRewardManager>
{
    const string LastCollectedDateKey = "LastDailyRewardCollectedDate";
    const string LastCollectedDayKey = "LastDailyRewardCollectedDay";
    const string DateFormat = "yyyy-MM-dd";

    public bool DailyRewardAvailable()
    {
        DateTime lastCollected;
        if (!TryGetLastCollectedDate(out lastCollected))
        {
            return true;
        }
        return UnbiasedTime.Instance.Now().Date > lastCollected;
    }

    public void DailyRewardCollected()
    {
        DateTime today = UnbiasedTime.Instance.Now().Date;
        int day = 1;
        DateTime lastCollected;
        if (TryGetLastCollectedDate(out lastCollected))
        {
            if (lastCollected == today)
            {
                return;
            }
            if (lastCollected == today.AddDays(-1))
            {
                day = PlayerPrefs.GetInt(LastCollectedDayKey, 1) + 1;
            }
        }
        PlayerPrefs.SetInt(LastCollectedDayKey, day);
        PlayerPrefs.SetString(LastCollectedDateKey, today.ToString(DateFormat, CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The daily reward is offered from level 6, so players below it get no reminder.
    /// </summary>
    public void DailyRewardSetNotification()
    {
        if (UserProfile.LastUnlokedLevel < 6)
        {
            return;
        }
        DateTime now = UnbiasedTime.Instance.Now();
        double secondsToNextDay = (now.Date.AddDays(1) - now).TotalSeconds;
        Singleton<NotificationController>.Instance.setNotification((float)secondsToNextDay, Constants.GameName, Singleton<LocaleManager>.Instance.GetTextFromID("txtDailyRewardNotification"), "DailyReward", "1", "L-DailyReward", "lannolin_pastrypop", "Default", 1, false);
    }

    bool TryGetLastCollectedDate(out DateTime lastCollected)
    {
        return DateTime.TryParseExact(PlayerPrefs.GetString(LastCollectedDateKey, string.Empty), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastCollected);
    }
}
