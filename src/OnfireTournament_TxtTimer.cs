/*
 * Shows the Onfire tournament's remaining time as HH:MM:SS. The text is set once on enable and
 * then on each timer update event while enabled.
 */
using UnityEngine;
using UnityEngine.UI;


public class OnfireTournament_TxtTimer : MonoBehaviour
{

    public Text txtTimer;
    void OnEnable()
    {
        OnfireTournamentTimerController.OnTournamentTimerUpdateEvent += OnTournamentTimerUpdateEvent;
        if (txtTimer == null)
        {
            // Falls back to a Text on this same GameObject when none is assigned.
            txtTimer = GetComponent<Text>();
        }
        double timeToDisplay = Singleton<OnfireTournamentTimerController>.Instance.TournamentRemainingTime;


        // Converts seconds to hours, minutes and seconds, so 3725 gives "01:02:05". Hours are not
        // wrapped at 24.
        OnTournamentTimerUpdateEvent((((int)timeToDisplay) / 3600).ToString("00") + ":" //h
            + ((int)(timeToDisplay % 3600) / 60).ToString("00") + ":"   // m
            + (((int)(timeToDisplay % 3600)) % 60).ToString("00"));// s
    }

    void OnDisable()
    {
        OnfireTournamentTimerController.OnTournamentTimerUpdateEvent -= OnTournamentTimerUpdateEvent;
    }

    void OnTournamentTimerUpdateEvent(string obj)
    {
        txtTimer.text = obj;
    }
}
