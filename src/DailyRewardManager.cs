/*
 * Keeps the daily reward to once a calendar day, on the cheat-proof clock (UnbiasedTime). The
 * episode map asks DailyRewardAvailable before it opens the "DailyRewards" screen; that screen
 * calls DailyRewardCollected once the picked box has paid out. "LastDailyRewardCollectedDay" holds
 * the number of the day of that collection (days counted from DateTime.MinValue); absent, nothing
 * was collected yet, and DailyRewards reads its default 1, which no real day has, as the first
 * daily reward (only the infinite-life reward). DailyRewardSetNotification, called when the app
 * goes to the background, schedules the reminder for the start of the next day, when the next
 * reward can be collected.
 */
using System;
using UnityEngine;

public class DailyRewardManager : Singleton<DailyRewardManager>
{
    public bool DailyRewardAvailable()
    {
        return Today() > PlayerPrefs.GetInt("LastDailyRewardCollectedDay", 0);
    }

    public void DailyRewardCollected()
    {
        PlayerPrefs.SetInt("LastDailyRewardCollectedDay", Today());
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

    int Today()
    {
        return (UnbiasedTime.Instance.Now().Date - DateTime.MinValue).Days;
    }
}
