/*
 * Counts the level tournament's remaining seconds down once a second with InvokeRepeating and
 * broadcasts the time as "HH:MM:SS". At zero it fires the manager's close event and reacts to the
 * top UI screen. Over a tournament episode view it shows a closed popup. Over a start screen it
 * dismisses that screen. On the plain episode screen it hides the tournament buttons. Otherwise it
 * flags GameController to run its close flow. Pause and focus callbacks stop the ticking and, on
 * return, subtract the whole seconds spent away.
 */
using UnityEngine;

using System;

public class LevelTournamentTimer : Singleton<LevelTournamentTimer>
{

    #region PRIVATE_VARIABLES
    #endregion

    #region PUBLIC_VARIABLES

    /// <summary>
    /// Seconds left. LevelTournamentManager sets it before calling StartTimer.
    /// </summary>
    public double RemainingTime;
    #endregion

    #region UNITY_CALLBACKS
    #endregion

    #region PUBLIC_FUNCTIONS

    float pauseTime;
    float resumeTime;

    /// <summary>
    /// Focus loss and pause can both fire for one absence. This flag makes only the first of each
    /// pair record the pause and only the first return apply it.
    /// </summary>
    bool isPauseCalled = false;
    bool wasTicking = false;

    public static event Action<string> OnLevelTournamentTimerUpdateEvent;

    /// <summary>
    /// Restarts any running ticks. The first tick runs at once and subtracts a second, so 3600
    /// first shows "00:59:59".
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
        // Clamping also absorbs a negative value left behind by CallFromPause.
        RemainingTime = Math.Max(0, RemainingTime - 1);
        UpdateTimer();
        if (RemainingTime <= 0)
        {
            RemainingTime = 0;
            CancelInvoke("CalculateTimer");

            // Becomes true once a screen-specific reaction has run. Only when none ran is
            // GameController's close flow flagged.
            bool IsCheckNeeded = false;
            if (OnLevelTournamentTimerUpdateEvent != null)
            {
                OnLevelTournamentTimerUpdateEvent("00:00:00");
            }
            if (LevelTournamentManager.Instance != null)
            {
                LevelTournamentManager.Instance.InvokeTournamentCloseEvent(LevelTournamentManager.Instance.CurrentTournamentDetails.tournamentType);
            }
          

            if (GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name.Equals("EpisodeScreen"))
            {
                if (EpisodeScreenManager.instance._container_episodeContent.name.Equals("EpisodeScreen-Content-1-Level_5")
                   || EpisodeScreenManager.instance._container_episodeContent.name.Equals("EpisodeScreen-Content-1-Level_10"))
                {
                    IsCheckNeeded = true;

                    if (!GameController.instance.PeekScreen().name.Equals("LevelTournament_Closed"))
                        GameController.instance.SpawnUIScreen("LevelTournament_Closed", false, 1.75f);
                 
                }
            }


            if (!IsCheckNeeded && GameController.instance.PeekScreen() != null)
            {
                GameObject ScreenName = GameController.instance.PeekScreen();

                if (ScreenName.name == "LevelTournament_5_Start" || ScreenName.name == "LevelTournament_10_Start")
                {
                    IsCheckNeeded = true;
                    GameController.instance.DespawnUIScreen(true);
                }
                else if(ScreenName.name== "EpisodeScreen")
                { 
                    if(UserProfile.instance.GetCurrentRunningSpecialTheme() == String.Empty)
                    {
                        EpisodeScreenManager.instance.btn_5LevelTournament.gameObject.SetActive(false);
                        EpisodeScreenManager.instance.btn_10LevelTournament.gameObject.SetActive(false);

                    }
                }
            }

            if(!IsCheckNeeded)
                GameController.instance.DoCheckTournamentCloseFlow = true;

        }
    }

    void UpdateTimer()
    {
        if (OnLevelTournamentTimerUpdateEvent != null)
        {
            // Hours are not capped at 24. For example, 3725 gives "01:02:05" and 90000 gives
            // "25:00:00".
            OnLevelTournamentTimerUpdateEvent((((int)RemainingTime) / 3600).ToString("00") + ":" + (((int)RemainingTime % 3600) / 60).ToString("00") + ":" + (((int)RemainingTime % 3600) % 60).ToString("00"));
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
            // Uses whole seconds from realtimeSinceStartup. A pause at 100.7 that resumes at 160.2
            // subtracts 160 − 100 = 60.
            resumeTime = Mathf.Floor(Time.realtimeSinceStartup);
            RemainingTime -= (resumeTime - pauseTime);
            if (wasTicking)
            {
                wasTicking = false;
                // Restarts only if ticks were running at pause, with a 1 s delay so no extra
                // second is taken at once.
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

    #endregion

    #region PRIVATE_FUNCTIONS
    #endregion

    #region COROUTINES
    #endregion
}
