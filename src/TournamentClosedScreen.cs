/*
 * Shows the tournament-closed screen. On start it clears the controller's show flag and blocks
 * input for a second, and closing it despawns the screen. When the screen is disabled, it resets
 * the tournament data.
 */
using UnityEngine;
using LannoLin.Controllers;

public class TournamentClosedScreen : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Singleton<TournamentController>.Instance.doShowCloseScreen = false;
		Singleton<InputController> .Instance.DisableInputForDelay (1f);
	}

	#region Public Functions
	public void OnClosePressed (Transform clickedButton)
	{
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.close_button);
			OnClose ();
		}
	}
	#endregion

	#region Private Functions
	void OnClose ()
	{
		GameController.instance.DespawnUIScreen ();
	}
	#endregion

	private void OnDisable()
	{
		Singleton<TournamentController>.Instance.ResetTournamentData ();
		// If the level gift close screen is also pending, it is opened next, so the two close
		// screens appear one after the other.
		if (Singleton<LevelGiftEventController>.Instance.doShowCloseScreen)
		{
			GameController.instance.SpawnUIScreen ("LevelGiftEventClose");
		}
	}
}
