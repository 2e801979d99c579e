/*
 * Counts down the free-spin cooldown in seconds, ticking once per second and broadcasting hh:mm:ss
 * text while Rescue_New is the top screen. At zero it deletes PaidSpinEndTime, so the free wheel
 * returns, and broadcasts 00:00:00. Pause and focus changes subtract the real seconds spent away.
 */
using System;
using UnityEngine;

public class Spin_Timer : Singleton<Spin_Timer>
{
    public static event Action<string> OnSpinTimerTextUpdate;
    public double SpinTimer;
    private float pauseTime;
    private float resumeTime;
    /// <summary>
    /// Restarts the one-second ticks from now whether or not they were already running, so calling
    /// it twice never doubles the rate.
    /// </summary>
    public void StartSpinTimer()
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
        SpinTimer -= 1;
        // Text is pushed only when Rescue_New is on top; the count runs regardless.
        if (GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name == "Rescue_New")
        {
            UpdateTimer();
        }
        if (SpinTimer <= 0)
        {
            SpinTimer = 0;
            CancelInvoke("CalculateTimer");
            PlayerPrefs.DeleteKey("PaidSpinEndTime");
            if (OnSpinTimerTextUpdate != null)
            {
                OnSpinTimerTextUpdate("00:00:00");
            }
        }
    }
    void UpdateTimer()
    {
        if (OnSpinTimerTextUpdate != null)
        {
            // For 3725 seconds this gives 01:02:05.
            string hours = ((int)(SpinTimer / 3600)).ToString("00");
            string minutes = ((int)((SpinTimer % 3600) / 60)).ToString("00");
            string seconds = ((int)((SpinTimer % 3600) % 60)).ToString("00");
            OnSpinTimerTextUpdate(hours + ":" + minutes + ":" + seconds);
        }
    }
    /// <summary>
    /// Makes a pause and a focus loss count as one absence, since both can fire for the same
    /// switch.
    /// </summary>
    private bool isPausedCalled;
    void OnApplicationPause(bool ispaused)
    {
        if (ispaused)
        {
            if (!isPausedCalled)
            {
                isPausedCalled = true;
                callFromPause(ispaused);
            }
        }
        else
        {
            if (isPausedCalled)
            {
                isPausedCalled = false;
                callFromPause(ispaused);
            };
        }

    }
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (isPausedCalled)
            {
                isPausedCalled = false;
                callFromPause(!focus);
            }
        }
        else
        {
            if (!isPausedCalled)
            {
                isPausedCalled = true;
                callFromPause(!focus);
            }
        }
    }

    void callFromPause(bool isPause)
    {
        if (!isPause)
        {
            // Both times are floored to whole seconds: paused at 100.4 and resumed at 160.9, 60 is
            // subtracted. A result below zero is clamped on the next tick.
            resumeTime = Mathf.Floor(Time.realtimeSinceStartup);
            SpinTimer -= resumeTime - pauseTime;
        }
        else
        {
            pauseTime = Mathf.Floor(Time.realtimeSinceStartup);
        }
    }
}
