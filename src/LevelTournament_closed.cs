/*
 * Shows the tournament-closed notice. Enabling it raises the close event for the current
 * tournament type, clears the pending close check and shows the Level_5 image or, for any other
 * type, the Level 10 one. Disabling it while the episode screen is present and active stops the
 * tournament, sets the episode number to 0 and restarts the episode state flow behind a 1.5 s
 * loading screen.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class LevelTournament_closed : MonoBehaviour
{
	public Image img_level5;

	public Image img_Level10;

	/// <summary>
	/// Unlike the other popups, this one closes at once rather than after a delay.
	/// </summary>
	public void OnClosePressed(Transform clickedButton)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			OnClose();
		}
	}

	private void OnEnable()
	{
		Singleton<LevelTournamentManager>.Instance.InvokeTournamentCloseEvent(Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType);
		GameController.instance.DoCheckTournamentCloseFlow = false;
		if (Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType == TournamentTypes.Level_5)
		{
			img_level5.gameObject.SetActive(true);
			img_Level10.gameObject.SetActive(false);
		}
		else
		{
			img_Level10.gameObject.SetActive(true);
			img_level5.gameObject.SetActive(false);
		}
	}

	private void OnClose()
	{
		GameController.instance.DespawnUIScreen(true);
	}

	private void OnDisable()
	{
		if (EpisodeScreenManager.instance != null && EpisodeScreenManager.instance.transform.gameObject.activeSelf)
		{
			Singleton<TournamentManager>.Instance.IsTournamentLevelRunning = false;
			Singleton<LevelTournamentManager>.Instance.StopTournament();
			EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber = 0;
			EpisodeScreenManager.instance.StartCoroutine("StateManager");
			GameUIController.instance.ShowLoadingScreen(1.5f, false);
		}
	}
}
