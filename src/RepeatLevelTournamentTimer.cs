/*
 * Counts down the wait before a repeat tournament. It uses the same once-a-second ticking,
 * "HH:MM:SS" broadcast and pause compensation as LevelTournamentTimer. When the count reaches
 * zero, it asks LevelTournamentManager to start the repeat and has the episode screen refresh its
 * tournament icon.
 */
using UnityEngine;

using System;

public class RepeatLevelTournamentTimer : Singleton<RepeatLevelTournamentTimer>
{

    #region PRIVATE_VARIABLES
    #endregion

    #region PUBLIC_VARIABLES

    /// <summary>
    /// Seconds left in the wait. Set by CheckForRepeatTournament or InitLevelTournament before
    /// StartTimer.
    /// </summary>
    public double RemainingTime;
    #endregion

    #region UNITY_CALLBACKS
    #endregion

    #region PUBLIC_FUNCTIONS

    float pauseTime;
    float resumeTime;

    /// <summary>
    /// Focus and pause callbacks can both fire for one absence. This flag makes only the first of
    /// each pair act.
    /// </summary>
    bool isPauseCalled = false;
    bool wasTimerRunning = false;

    public static event Action<string> OnLevelRepeatTournamentTimerUpdateEvent;

    /// <summary>
    /// Cancels any running ticks and starts again. The first tick runs at once and already takes
    /// off one second.
    /// </summary>
    public void StartTimer()
    {
        if (IsInvoking("CalculateTimer"))
        {
            CancelInvoke("CalculateTimer");
            InvokeRepeating("CalculateTimer", 0, 1);
        }
        else
        {
            InvokeRepeating("CalculateTimer", 0, 1);
        }
    }

    void CalculateTimer()
    {
        RemainingTime = Math.Max(0, RemainingTime - 1);
        UpdateTimer();
        if (RemainingTime <= 0)
        {
            RemainingTime = 0;
            CancelInvoke("CalculateTimer");

            if (OnLevelRepeatTournamentTimerUpdateEvent != null)
            {
                OnLevelRepeatTournamentTimerUpdateEvent("00:00:00");
            }

            // StartRepeatTournament rebuilds the live tournament from the repeat keys. It reads
            // those keys again here, so they must still exist at expiry.
            LevelTournamentManager.Instance.StartRepeatTournament();
            EpisodeScreenManager.instance.LevelTournamentIconChange();

        }
    }

    void UpdateTimer()
    {
        if (OnLevelRepeatTournamentTimerUpdateEvent != null)
        {
            OnLevelRepeatTournamentTimerUpdateEvent((((int)RemainingTime) / 3600).ToString("00") + ":" + (((int)RemainingTime % 3600) / 60).ToString("00") + ":" + (((int)RemainingTime % 3600) % 60).ToString("00"));
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (isPauseCalled)
            {
                isPauseCalled = false;
                CallFromPause(!focus);
            }
        }
        else
        {
            if (!isPauseCalled)
            {
                isPauseCalled = true;
                CallFromPause(!focus);
            }
        }
    }

    //Callback to handle pausing (screen off)
    void OnApplicationPause(bool ispaused)
    {
        if (!ispaused)
        {
            if (isPauseCalled)
            {
                isPauseCalled = false;
                CallFromPause(ispaused);
            }
        }
        else
        {
            if (!isPauseCalled)
            {
                isPauseCalled = true;
                CallFromPause(ispaused);
            }
        }
    }

    void CallFromPause(bool IsPaused)
    {
        if (!IsPaused)
        {
            resumeTime = Mathf.Floor(Time.realtimeSinceStartup);
            // Subtracts the whole seconds spent away. The result can go below zero, and the next
            // tick clamps it to 0 and ends the wait.
            RemainingTime -= (resumeTime - pauseTime);
            if (wasTimerRunning)
            {
                wasTimerRunning = false;
                InvokeRepeating("CalculateTimer", 1, 1);
            }
        }
        else
        {
            pauseTime = Mathf.Floor(Time.realtimeSinceStartup);
            wasTimerRunning = IsInvoking("CalculateTimer");
            CancelInvoke("CalculateTimer");
        }
    }

    #endregion

    #region PRIVATE_FUNCTIONS
    #endregion

    #region COROUTINES
    #endregion
}
