using System;
using UnityEngine;
using UnityEngine.UI;

public class TimerController : MonoBehaviour
{
    public static event Action<string> OfferTimerUpdateEvent;
    private float pauseTime;
    private float resumeTime;
    public double OfferRemainingTime;

    private void Awake()
    {
#if ENABLE_LOGS
        DebugLogConsole.AddDebugLog("Validate Now Command");
#endif
    }

    public void StartTimer()
    {
        if (IsInvoking("CalculateTimer"))
        {
            CancelInvoke("CalculateTimer");
            InvokeRepeating("CalculateTimer", 0, 1f);
        }
        else
        {
            InvokeRepeating("CalculateTimer", 0, 1f);
        }
    }

    private void CalculateTimer()
    {
        OfferRemainingTime -= 1;
        UpdateTimer();
        if (OfferRemainingTime <= 0)
        {
            OfferRemainingTime = 0;
            CancelInvoke("CalculateTimer");
#if ENABLE_LOGS
            DebugLogConsole.AddDebugLog("Destroy  Offer Timer");
#endif
            Destroy(gameObject);
        }
    }

    private void OnDisable()
    {
        if (OfferRemainingTime == 0)
        {
            DataBaseManager.Instance.ResetOfferData();
        }
    }

    private void UpdateTimer()
    {
        if (OfferTimerUpdateEvent != null)
        { 
            OfferTimerUpdateEvent(
                ((int) OfferRemainingTime / 3600).ToString("00") + ":" +
                ((int) (OfferRemainingTime % 3600) / 60).ToString("00") + ":" +
                ((int) (OfferRemainingTime % 3600) % 60).ToString("00"));
        }
    }

    #region Pause Methods

    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            pauseTime = Time.realtimeSinceStartup;
#if ENABLE_LOGS
            DebugLogConsole.AddDebugLog("Application Paused Set Notificaton");
#endif
            OfferController.Instance.SetOfferNotification(OfferRemainingTime);
        }
        else
        {
            resumeTime = Time.realtimeSinceStartup;
#if ENABLE_LOGS
            DebugLogConsole.AddDebugLog("Application Resume");
#endif
            if (pauseTime > 0)
            {
                OfferRemainingTime -= Mathf.Floor(resumeTime - pauseTime);
            }
        }
    }

    #endregion
}
