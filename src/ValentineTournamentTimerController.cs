using System;
using UnityEngine;

/// <summary>
/// Counts the season (valentine) tournament's remaining seconds down once per second, sends the
/// time left as "hh:mm:ss" to the static event, and at zero tells
/// ValentineTournamentController that the tournament is over.
/// </summary>
public class ValentineTournamentTimerController : Singleton<ValentineTournamentTimerController>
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

        //Update Timer
        UpdateTimer();

        //check time
        if (TournamentRemainingTime <= 0)
        {
            TournamentRemainingTime = 0;

            CancelInvoke("CalculateTimer");

            Singleton<ValentineTournamentController>.Instance.CallAfterTimerStop();
        }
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
