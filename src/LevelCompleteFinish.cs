/*
 * The level-complete screen ("LevelCompleteFinish"), spawned by GamePlay once the level's result
 * is saved. It shows the level, the score and stars the level earned and the best score kept for
 * it, and gives back the life the level took at its start (as the level tournament's complete
 * screen does). Next goes back to the episode map with pressedNext set, and the map then opens the
 * Boost screen of the next level. Close only goes back to the map. Either way the map plays the level's
 * unlock and its popups on return (rate us, connect to Facebook, daily reward). Finishing the last level sets
 * IsCalledCongartulations, and the map then shows its congratulations. Its board (LeaderBoardRow's copies) lists
 * the level's scores of the players ahead that LeaderBoardManager_LC fetched, ranked with the player's own.
 */
using System.Collections;
using System.Collections.Generic;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class LevelCompleteFinish : MonoBehaviour
{
    public static bool pressedNext = false;
    public static bool IsCalledCongartulations = false;

    public Text LevelText, ScoreText, BestScoreText;
    public LeaderBoardContainer LeaderBoardRow;

    [SerializeField]
    private AudioClip Star_1, Star_2, Star_3;

    private int StarCount;
    private int completedLevel;

    void OnEnable()
    {
        GamePlay.IsLevelComplete = true;
        GamePlay.isFire = false;
        pressedNext = false;
        completedLevel = UserProfile.CurrentLevel;
        IsCalledCongartulations = completedLevel == UserProfile.TotalLevels;
        InputController.Instance.DisableInputForDelay(1f);
        LifeController.Instance.AddLife(1);
        LifeController.Instance.RefreshTimerData();

        StarCount = GamePlay_UI.instance.starsInLevel;
        LevelData data = UserProfile.instance.GetLevelData(completedLevel, string.Empty);
        LevelText.text = "" + completedLevel;
        ScoreText.text = "" + GamePlay_UI.instance.levelScore;
        BestScoreText.text = "" + (data != null ? data.LevelScore : GamePlay_UI.instance.levelScore);
        if (LeaderBoardManager_LC.Instance.isLeaderboardEneabled)
        {
            List<LevelScoreDetails> board = LeaderBoardManager_LC.Instance.GetLevelDetailsOnLevelComplete(completedLevel, GamePlay_UI.instance.levelScore);
            for (int i = 0; i < board.Count; i++)
            {
                LeaderBoardContainer row = Instantiate(LeaderBoardRow, LeaderBoardRow.transform.parent);
                row.gameObject.SetActive(true);
                board[i].rank = i + 1;
                row.currentUserDetails = board[i];
                row.UpdateUserDetailsWithRank();
            }
        }
        StartCoroutine("StarAnimation");
        GameUIController.instance.StopGameMusic(GameUIController.ScreenType.GamePlay);
    }

    IEnumerator StarAnimation()
    {
        AudioClip[] sounds = { Star_1, Star_2, Star_3 };
        for (int i = 1; i <= StarCount && i <= 3; i++)
        {
            yield return new WaitForSeconds(0.4f);
            transform.Find("Main-Content/BannerContent/Stars/Star_" + i).gameObject.SetActive(true);
            if (AudioManager.isSoundEnabled)
            {
                GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(sounds[i - 1]);
            }
        }
    }

    public void OnNextButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.7f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1, true);
            if (completedLevel < UserProfile.TotalLevels)
            {
                pressedNext = true;
                UserProfile.SetCurrentLevel(completedLevel + 1);
                if (EpisodeScreenManager.instance != null)
                {
                    EpisodeScreenManager.instance.EpisodeData._callBoostScreen = true;
                }
            }
            Invoke("OnClose", 0.5f);
        }
    }

    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            Invoke("OnClose", 0.3f);
        }
    }

    /// <summary>This screen and the gameplay leave the stack, as the level designer does it, and the map comes back.</summary>
    void OnClose()
    {
        if (EpisodeScreenManager.instance != null)
        {
            EpisodeScreenManager.instance.EpisodeData._unlockLevel = true;
        }
        GameController.instance.OnUIScreenScreenDespawnDone(gameObject);
        GameController.instance.PopScreeen();
        GameController.instance.PeekScreen().SetActive(false);
        GameController.instance.PopScreeen();
        GameController.instance.SpawnUIScreen("EpisodeScreen", true, 1f);
    }
}
