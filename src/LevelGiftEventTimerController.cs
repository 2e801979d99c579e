/*
 * Counts the event down once a second with InvokeRepeating and publishes each value as HH:MM:SS.
 * At zero it starts LevelGiftEventController.OnTimerStopped and flags the close screen. Ticking
 * stops while the app is paused or unfocused, and on return the elapsed whole seconds are
 * subtracted.
 */
using System;
using UnityEngine;

public class LevelGiftEventTimerController : Singleton<LevelGiftEventTimerController>
{
    public static event Action<string> OnLevelGiftTimerUpdateEvent;

    /// <summary>
    /// Seconds left, set by LevelGiftEventController before it calls StartTimer.
    /// </summary>
    public double RemainingTime;

    #region Private Fields

    private float pauseTime;
    private float resumeTime;
    /// <summary>
    /// Guards against focus loss and pause both firing for the same suspension, so the elapsed time
    /// is subtracted only once.
    /// </summary>
    private bool isPauseCalled = false;
    private bool wasTicking = false;

    #endregion

    /// <summary>
    /// Restarts the tick if it is already running. The first tick fires immediately and takes one
    /// second off.
    /// </summary>
    public void StartTimer()
    {
        if (IsInvoking("CalculateTimer"))
        {
            CancelInvoke("CalculateTimer");
            InvokeRepeating("CalculateTimer", 0f, 1f);
            return;
        }
        InvokeRepeating("CalculateTimer", 0f, 1f);
    }

    private void CalculateTimer()
    {
        // Clamped at zero, so a negative value left by a resume ends the event on the next tick.
        RemainingTime = Math.Max(0, RemainingTime - 1);
        UpdateTimer();
        if (RemainingTime <= 0)
        {
            RemainingTime = 0;
            CancelInvoke("CalculateTimer");
            StartCoroutine(LevelGiftEventController.Instance.OnTimerStopped());
            LevelGiftEventController.Instance.doShowCloseScreen = true;
        }
    }

    private void UpdateTimer()
    {
        if (OnLevelGiftTimerUpdateEvent != null)
            OnLevelGiftTimerUpdateEvent(((int)RemainingTime / 3600).ToString("00") + ":" + (((int)RemainingTime % 3600) / 60).ToString("00") + ":" + (((int)RemainingTime % 3600) % 60).ToString("00"));
    }


    #region overrided functons

    void OnApplicationFocus(bool focus)
    {
        if (focus)   //Resume
        {
            if (isPauseCalled)
            {
                isPauseCalled = false;
                CallFromPause(!focus);
            }
        }
        else if (!isPauseCalled)
        {
            isPauseCalled = true;
            CallFromPause(!focus);
        }
    }

    void OnApplicationPause(bool ispaused)
    {
        if (ispaused)
        {
            if (!isPauseCalled)
            {
                isPauseCalled = true;
                CallFromPause(ispaused);
            }
        }
        else
        {
            if (isPauseCalled)
            {
                isPauseCalled = false;
                CallFromPause(ispaused);
            }
        }
    }

    void CallFromPause(bool IsPaused)
    {
        if (!IsPaused)
        {
            resumeTime = Mathf.Floor(Time.realtimeSinceStartup);
            RemainingTime -= (resumeTime - pauseTime);
            if (wasTicking)
            {
                wasTicking = false;
                // Ticking resumes after a one second delay, and only if it was running before the
                // pause.
                InvokeRepeating("CalculateTimer", 1f, 1f);
            }
        }
        else
        {
            // Floored seconds since startup, so the resume subtraction works in whole seconds.
            pauseTime = Mathf.Floor(Time.realtimeSinceStartup);
            wasTicking = IsInvoking("CalculateTimer");
            CancelInvoke("CalculateTimer");
        }
    }

    #endregion
}
