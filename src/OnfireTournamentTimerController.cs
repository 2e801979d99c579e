/*
 * Once-per-second countdown of TournamentRemainingTime in seconds, shown as HH:MM:SS through a
 * static event and an optional Text. StartTimer starts the repeating tick; each tick subtracts
 * one, publishes the text and at zero cancels itself and calls TimerStopped, which notifies the
 * on-fire tournament controller unless overridden. While the app is unfocused or paused the tick
 * is cancelled, and on return the real elapsed seconds are subtracted, so time keeps passing in
 * the background.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Closes the generic type over itself so the singleton base is typed to this component.
/// </summary>
public class OnfireTournamentTimerController : OnfireTournamentTimerController<OnfireTournamentTimerController> { }

public class OnfireTournamentTimerController<T> : Singleton<T> where T : Component
{
    public static event Action<string> OnTournamentTimerUpdateEvent;

    public double TournamentRemainingTime;
    private float pauseTime;
    private float resumeTime;
    private bool wasTicking = false;

    public Text txtTimer;
    public void StartTimer()
    {
        // Cancelling first keeps a single repeating tick; both branches then tick at once and
        // every second after.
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
        // Clamped so a tick never leaves the value below zero.
        TournamentRemainingTime = Math.Max(0, TournamentRemainingTime - 1);

        //Update Timer
        UpdateTimer();

        //check time
        if (TournamentRemainingTime <= 0)
        {
            TournamentRemainingTime = 0;

            CancelInvoke("CalculateTimer");

            TimerStopped();
        }
    }

    /// <summary>
    /// Override to change what happens when the countdown reaches zero.
    /// </summary>
    protected virtual void TimerStopped()
    {
        Singleton<OnfireTournamentController>.Instance.CallAfterTimerStop();
    }

    void UpdateTimer()
    {
        // For 3725 seconds: 3725 / 3600 = 1 hour, 125 / 60 = 2 minutes, 125 % 60 = 5 seconds,
        // giving "01:02:05"; 100 hours or more print with more than two digits.
        if (OnTournamentTimerUpdateEvent != null)
            OnTournamentTimerUpdateEvent((((int)TournamentRemainingTime / 3600)).ToString("00") + ":" + (((int)TournamentRemainingTime % 3600) / 60).ToString("00") + ":" + (((int)TournamentRemainingTime % 3600) % 60).ToString("00"));

        if (txtTimer != null)
            txtTimer.text = (((int)TournamentRemainingTime / 3600)).ToString("00") + ":" + (((int)TournamentRemainingTime % 3600) / 60).ToString("00") + ":" + (((int)TournamentRemainingTime % 3600) % 60).ToString("00");
    }

    void OnApplicationFocus(bool isFocus)
    {
        if (!isFocus)
        {
            pauseTime = (float)Math.Floor(Time.realtimeSinceStartup);
            // OR-assigned so that when a pause follows an unfocus, which already cancelled the
            // tick, the earlier running state is still remembered.
            wasTicking |= IsInvoking("CalculateTimer");
            CancelInvoke("CalculateTimer");
        }
        else
        {
            resumeTime = (float)Math.Floor(Time.realtimeSinceStartup);
            // Paused at 100 s and resumed at 160 s subtracts 60; the value may drop below zero
            // here and is only clamped on a later tick.
            TournamentRemainingTime -= (resumeTime - pauseTime);
            // Resetting pauseTime means a second resume, when focus and pause both report it,
            // subtracts nothing more.
            pauseTime = resumeTime;
            if (wasTicking)
            {
                wasTicking = false;
                // The first tick after resuming comes after 1 s, not immediately as in StartTimer.
                InvokeRepeating("CalculateTimer", 1f, 1f);
            }
        }
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            pauseTime = (float)Math.Floor(Time.realtimeSinceStartup);
            wasTicking |= IsInvoking("CalculateTimer");
            CancelInvoke("CalculateTimer");
        }
        else
        {
            resumeTime = (float)Math.Floor(Time.realtimeSinceStartup);
            TournamentRemainingTime -= (resumeTime - pauseTime);
            pauseTime = resumeTime;
            if (wasTicking)
            {
                wasTicking = false;
                InvokeRepeating("CalculateTimer", 1f, 1f);
            }
        }
    }

}
