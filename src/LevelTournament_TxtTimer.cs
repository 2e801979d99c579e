/*
 * Shows the level tournament countdown in a Text label, updated from the timer's event while this
 * object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTournament_TxtTimer : MonoBehaviour {

	public Text txtTimer;

	void OnEnable()
	{
		LevelTournamentTimer.OnLevelTournamentTimerUpdateEvent += LevelTournamentTimer_OnLevelTournamentTimerUpdateEvent;

		if (txtTimer == null)
		{
			txtTimer = GetComponent<Text>();
		}

		// Without this, an expired timer would leave whatever text the label last held.
		if (Singleton<LevelTournamentTimer>.Instance.RemainingTime <= 0)
		{
			txtTimer.text = "00:00:00";
		}
	}

	private void LevelTournamentTimer_OnLevelTournamentTimerUpdateEvent(string obj)
	{
		txtTimer.text = obj;
	}

	void OnDisable()
	{
		LevelTournamentTimer.OnLevelTournamentTimerUpdateEvent -= LevelTournamentTimer_OnLevelTournamentTimerUpdateEvent;
	}

}
