/*
 * Popup in an on-fire tournament that shows the current level score every frame, lets the player
 * flip a saved preference and offers Close or Continue. The outcome is decided in OnDisable: if
 * Continue was pressed the game's rescue is opened, otherwise a level-failed screen is spawned,
 * with the tournament type choosing which one when a special theme is running.
 */
using UnityEngine;
using LannoLin.Controllers;
using UnityEngine.UI;

public class OnFireTournamentRescueScreen : MonoBehaviour
{
    public Text txtScore;

    private bool isContinueButtonClicked;

    private void OnEnable()
    {
        Singleton<InputController>.Instance.DisableInputForDelay(1.0f);
    }

    void Update()
    {
        // Recomputed each frame from the on-fire use count, so the label follows any change while
        // the popup is open.
        txtScore.text = Singleton<OnfireTournamentController>.Instance.GetLevelScore(GamePlay.instance.OnFireUseCount).ToString();
    }

    /// <summary>
    /// Each call flips the stored "OnFireTournamentShowRescue" value between 0 and 1; an unset key
    /// reads as 0 and becomes 1.
    /// </summary>
    public void OnSelectAllButtonPressed(bool state)
    {
        // Unlike the other buttons, the toggle still runs while input is blocked; it only starts a
        // new delay when input was open.
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        }

        if (PlayerPrefs.GetInt("OnFireTournamentShowRescue", 0) == 0)
        {
            PlayerPrefs.SetInt("OnFireTournamentShowRescue", 1);
        }
        else
        {
            PlayerPrefs.SetInt("OnFireTournamentShowRescue", 0);
        }
    }

    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            // Despawns after 0.5 s, the same span input stays blocked.
            Invoke("OnClose", 0.5f);
        }
    }

    public void OnContinuePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            // Set before OnClose so that OnDisable, which runs when the screen is disabled, takes
            // the rescue path.
            isContinueButtonClicked = true;
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1, true);
            OnClose();
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    private void OnDisable()
    {
        if (isContinueButtonClicked)
        {
            GamePlay.instance.OpenRescue();
        }
        else
        {
            // With a special theme running, Level_5 tournaments delete their tournament progress
            // and show their own fail screen, and every other type shows the 10-level fail screen.
            if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
            {
                if (Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType == TournamentTypes.Level_5)
                {
                    UserProfile.instance.DeleteLevelProgress_Tournament(Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType, true);
                    GameController.instance.SpawnUIScreenWithDealy("LevelTournament_5_LevelFailed", 0.3f, 1f, false);
                    return;
                }
                GameController.instance.SpawnUIScreenWithDealy("LevelTournament_10_LevelFailed", 0.3f, 1f, false);
                return;
            }

            GameController.instance.SpawnUIScreenWithDealy("LevelFail", 0.3f, 1f, false);
        }
    }
}
