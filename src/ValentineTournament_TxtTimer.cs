/*
 * Keeps a Text label in step with the Valentine tournament countdown. On enable it subscribes to
 * the timer's tick event and immediately writes the current remaining time, so the label is
 * correct before the first tick arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValentineTournament_TxtTimer : MonoBehaviour
{
    public Text txtTimer;

    void OnEnable()
    {
        ValentineTournamentTimerController.OnTournamentTimerUpdateEvent += OnTournamentTimerUpdateEvent;
        if (txtTimer == null)
        {
            txtTimer = GetComponent<Text>();
        }
        double time = Singleton<ValentineTournamentTimerController>.Instance.TournamentRemainingTime;

        // Formats as HH:MM:SS with hours not wrapped at 24. For example, 3725 s becomes 01:02:05.
        OnTournamentTimerUpdateEvent(((int)time / 3600).ToString("00") + ":" + ((int)(time % 3600) / 60).ToString("00") + ":" + ((int)(time % 3600) % 60).ToString("00"));
    }

    void OnDisable()
    {
        ValentineTournamentTimerController.OnTournamentTimerUpdateEvent -= OnTournamentTimerUpdateEvent;
    }

    void OnTournamentTimerUpdateEvent(string obj)
    {
        txtTimer.text = obj;
    }
}
