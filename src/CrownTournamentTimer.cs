/*
 * Counts down the crown tournament's remaining seconds once per second and broadcasts them as
 * HH:MM:SS text to any CrownTournament_TxtTimer labels subscribed to the static event. At zero it
 * stops and closes the tournament through CrownTournamentManager, or hides the episode screen's
 * tournament button when no manager exists. Pausing or losing focus stops the ticking, and on
 * return the elapsed real time is subtracted.
 */
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
using System;

public class CrownTournament_TxtTimer : MonoBehaviour {
    public Text txtTimer;
    /// <summary>
    /// Subscribes only while the label is enabled. Once the countdown has ended no further events
    /// arrive, so the zero text is set here.
    /// </summary>
    private void OnEnable()
    {
        CrownTournamentTimer.OnCrownTimerUpdateEvent += CrownTournamentTimer_OnCrownTournamentTimerUpdateEvent;
        if (txtTimer == null)
        {
            txtTimer = GetComponent<Text>();
        }
        if (CrownTournamentTimer.Instance.RemainingTime <= 0)
        {
            txtTimer.text = "00:00:00";
        }
    }

    private void CrownTournamentTimer_OnCrownTournamentTimerUpdateEvent(string obj)
    {
        txtTimer.text = obj;
    }

    private void OnDisable()
    {
        CrownTournamentTimer.OnCrownTimerUpdateEvent -= CrownTournamentTimer_OnCrownTournamentTimerUpdateEvent;
    }

}

public class CrownTournamentTimer : Singleton<CrownTournamentTimer>
{
    public double RemainingTime;
    public static event Action<string> OnCrownTimerUpdateEvent;
    private float pauseTime;
    private float resumeTime;
    bool isPauseCalled;
    bool wasTicking = false;
    /// <summary>
    /// Cancels any running schedule first so repeated calls never double the tick rate; the first
    /// tick runs at once and takes one second off.
    /// </summary>
    public void StartTimer()
    {
      
      if(IsInvoking("CalculateTimer"))
      {
          CancelInvoke("CalculateTimer");
          InvokeRepeating("CalculateTimer", 0.0f, 1.0f);
      }
      else
      {
           InvokeRepeating("CalculateTimer", 0.0f, 1.0f);
      }
    }


     void CalculateTimer()
    {
         // Clamped at zero because the pause handling can leave RemainingTime negative.
         RemainingTime = Math.Max(0, RemainingTime - 1);
          UpdateTimer();
        if (RemainingTime <= 0)
        {
            RemainingTime = 0;
            CancelInvoke("CalculateTimer");
            if (OnCrownTimerUpdateEvent != null)
            {
                OnCrownTimerUpdateEvent("00:00:00");
            }
            if(CrownTournamentManager.Instance != null)
            {
                CrownTournamentManager.Instance.CloseTournamentProgress();
                CrownTournamentManager.Instance.InvokeTournamentCloseEvent();
            }
            else if(GameController.instance.PeekScreen()!=null)
            {
                GameObject ScreenName = GameController.instance.PeekScreen();
                if(ScreenName.name == "EpisodeScreen")
                {
                    EpisodeScreenManager.instance.CrownTournamentButtom.gameObject.SetActive(false);
                }
            }
        }
    }

    void UpdateTimer()
    {
        if (OnCrownTimerUpdateEvent != null)
        {
            // Example: 3725 seconds gives 3725 / 3600 = 1 hour, 125 / 60 = 2 minutes and 125 % 60
            // = 5 seconds, shown as 01:02:05. Hours are not wrapped at 24.
            OnCrownTimerUpdateEvent(((int)RemainingTime / 3600).ToString("00") + ":" + ((int)(RemainingTime % 3600) / 60).ToString("00") + ":" + ((int)(RemainingTime % 3600) % 60).ToString("00"));
        }
    }

    /// <summary>
    /// Focus loss and pause can both arrive for one trip to the background; isPauseCalled lets only
    /// the first of each pair reach CallFromPause.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if(focus)
        {
            if (isPauseCalled)
            {
               isPauseCalled = false;
                CallFromPause(!focus);
            }
        }
        else
        {
            if(!isPauseCalled)
            {
                isPauseCalled = true;
                CallFromPause(!focus);
            }
        }
    }
    void OnApplicationPause(bool ispaused)
    {
        if(!ispaused)
        {
            if (isPauseCalled)
            {
               isPauseCalled = false;
                CallFromPause(ispaused);
            }
        }
        else
        {
            if(!isPauseCalled)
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
        // Subtracts the whole seconds elapsed: paused at 100.7 (floored to 100) and resumed at
        // 160.2 (160) removes 60. Ticking restarts after one second only if it was running before
        // the pause.
        RemainingTime -= (resumeTime - pauseTime);
        if (wasTicking)
        {
            wasTicking = false;
            InvokeRepeating("CalculateTimer", 1, 1);
        }
       }
       else
       {
           pauseTime = Mathf.Floor(Time.realtimeSinceStartup);
           wasTicking = IsInvoking("CalculateTimer");
           CancelInvoke("CalculateTimer");
       }
      
    }
}
