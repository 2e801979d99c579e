/*
 * Screen that shows the tournament score for the current level's stars, lets the player toggle
 * whether the tournament rescue prompt appears again, and on closing routes either to the rescue
 * flow or to a fail screen. The route is chosen in OnDisable from whether Continue was pressed
 * before the screen was despawned.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRescueScreen : MonoBehaviour
{
    public Text txtScore;

    private bool isContinueButtonClicked;

    /// <summary>
    /// Stars already saved for this level from an earlier play; they are subtracted so only new
    /// stars count toward the shown score.
    /// </summary>
    private int deductStarCount;

    private void OnEnable()
    {
        InputController.Instance.DisableInputForDelay(1);

        LevelData levelData = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, string.Empty);
        if (levelData != null && levelData.LevelScore > 0)
        {
            deductStarCount = levelData.LevelStar;
        }
    }
    private void Update()
    {
        // Recomputed every frame: 3 stars in play with 1 saved star shows (3 - 1) × 5 = 10.
        txtScore.text = ((GamePlay_UI.instance.starsInLevel - deductStarCount) * TournamentController.Instance.ScoreMultiplier).ToString();
    }

    /// <summary>
    /// Flips the TournamentShowRescue preference between 0 and 1; the state argument is not read.
    /// </summary>
    public void OnSelectAllButtonPressed(bool state)
    {
        if (InputController.canInput) { InputController.Instance.DisableInputForDelay(0.5f); }

        if (PlayerPrefs.GetInt("TournamentShowRescue", 0) == 0)
        {
            PlayerPrefs.SetInt("TournamentShowRescue", 1);
        }
        else
        {
            PlayerPrefs.SetInt("TournamentShowRescue", 0);
        }
    }

    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(.5f);

            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button);

            // Despawning waits half a second after the tap, whereas Continue despawns at once.
            Invoke(nameof(OnClose), .5f);
        }
    }
    public void OnContinuePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            isContinueButtonClicked = true;
            InputController.Instance.DisableInputForDelay(.5f);

            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1);

            OnClose();
        }

    }
    void OnClose()
    {
        GameController.instance.DespawnUIScreen();
    }
    /// <summary>
    /// Continue opens the rescue; otherwise a fail screen is shown for the active special-theme
    /// tournament, or the regular level fail screen when no theme is running.
    /// </summary>
    private void OnDisable()
    {
        if(isContinueButtonClicked)
        {
            GamePlay.instance.OpenRescue();
        }
        else
        {
            if(UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
            {
                // A five-level tournament also deletes its saved progress before its fail screen;
                // other types keep it.
                if(LevelTournamentManager.Instance.CurrentTournamentDetails.tournamentType == TournamentTypes.Level_5)
                {
                    UserProfile.instance.DeleteLevelProgress_Tournament(LevelTournamentManager.Instance.CurrentTournamentDetails.tournamentType);
                    GameController.instance.SpawnUIScreenWithDealy("LevelTournament_5_LevelFailed");
                }
                else
                {
                    GameController.instance.SpawnUIScreenWithDealy("LevelTournament_10_LevelFailed");
                }
            }
            else
            {
                GameController.instance.SpawnUIScreenWithDealy("LevelFail");
            }
        }
    }
}
