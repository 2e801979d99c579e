/*
 * Shows the tournament countdown in a Text by taking the strings pushed by the
 * TournamentTimerController update event while enabled, and writes the current remaining time once
 * on enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentTimer : MonoBehaviour
{
    public Text txtTimer;

    private void OnEnable()
    {
        TournamentTimerController.OnTournamentTimerUpdateEvent += OnTournamentTimerUpdateEvent;

        if (txtTimer == null)
            txtTimer = GetComponent<Text>();

        double remainingTime = Singleton<TournamentTimerController>.Instance.TournamentRemainingTime;
        // Seconds are shown as hours:minutes:seconds, so 3725 gives 01:02:05; hours never wrap, so
        // 90000 gives 25:00:00.
        if (remainingTime<=0)
        {
            OnTournamentTimerUpdateEvent("00:00:00");
        }
        else
        {
            //show time with seconds
            OnTournamentTimerUpdateEvent(((int)(remainingTime / 3600)).ToString("00") + ":" + ((int)((remainingTime % 3600) / 60)).ToString("00") + ":" + ((int)((remainingTime % 3600) % 60)).ToString("00"));
        }
    }

    private void OnDisable()
    {
        TournamentTimerController.OnTournamentTimerUpdateEvent -= OnTournamentTimerUpdateEvent;
    }

    private void OnTournamentTimerUpdateEvent(string obj)
    {
        txtTimer.text = obj;
    }
}
