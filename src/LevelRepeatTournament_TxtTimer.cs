/*
 * Shows the repeat-level tournament countdown in a Text. While enabled, each string from the
 * timer's update event is copied into the label, and on enable zeros are shown if no time remains.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelRepeatTournament_TxtTimer : MonoBehaviour
{
    public Text txtTimer;

    private void OnEnable()
    {
        RepeatLevelTournamentTimer.OnLevelRepeatTournamentTimerUpdateEvent += LevelTournamentTimer_OnLevelTournamentTimerUpdateEvent;
        // Falls back to the Text component on the same object.
        if (txtTimer == null) txtTimer = GetComponent<Text>();
        if (Singleton<RepeatLevelTournamentTimer>.Instance.RemainingTime <= 0)
        {
            txtTimer.text = "00:00:00";
        }
    }

    private void LevelTournamentTimer_OnLevelTournamentTimerUpdateEvent(string obj)
    {
        txtTimer.text = obj;
    }

    private void OnDisable()
    {
        RepeatLevelTournamentTimer.OnLevelRepeatTournamentTimerUpdateEvent -= LevelTournamentTimer_OnLevelTournamentTimerUpdateEvent;
    }
}
