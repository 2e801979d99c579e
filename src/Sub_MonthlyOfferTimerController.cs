using System;
using UnityEngine;

/// <summary>
/// Counts the monthly subscription offer's remaining seconds down once per second and sends the
/// time left as "hh:mm:ss" to the static event (the VIP gift pack shows it on its rescue reward).
/// It stops at zero.
/// </summary>
public class Sub_MonthlyOfferTimerController : Singleton<Sub_MonthlyOfferTimerController>
{
    public static event Action<string> OnTournamentTimerUpdateEvent;

    public double TournamentRemainingTime;
    private float pauseTime;
    private float resumeTime;

    public void StartTimer()
    {
        if (IsInvoking("CalculateTimer"))
        {
            CancelInvoke("CalculateTimer");
            InvokeRepeating("CalculateTimer", 0f, 1f);
        }
        else
        {
            InvokeRepeating("CalculateTimer", 0f, 1f);
        }
    }

    void CalculateTimer()
    {
        TournamentRemainingTime--;
        if (TournamentRemainingTime <= 0)
        {
            TournamentRemainingTime = 0;
            CancelInvoke("CalculateTimer");
        }
        UpdateTimer();
    }

    void UpdateTimer()
    {
        if (OnTournamentTimerUpdateEvent != null)
            OnTournamentTimerUpdateEvent((((int)TournamentRemainingTime / 3600)).ToString("00") + ":" + (((int)TournamentRemainingTime % 3600) / 60).ToString("00") + ":" + (((int)TournamentRemainingTime % 3600) % 60).ToString("00"));
    }

    void OnApplicationFocus(bool isFocus)
    {
        if (!isFocus)
        {
            pauseTime = (float)Math.Floor(Time.realtimeSinceStartup);
        }
        else
        {
            resumeTime = (float)Math.Floor(Time.realtimeSinceStartup);
            TournamentRemainingTime -= (resumeTime - pauseTime);
        }
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            pauseTime = (float)Math.Floor(Time.realtimeSinceStartup);
        }
        else
        {
            resumeTime = (float)Math.Floor(Time.realtimeSinceStartup);
            TournamentRemainingTime -= (resumeTime - pauseTime);
        }
    }
}
