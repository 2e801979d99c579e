/*
 * The level-failed screen ("LevelFail"), spawned over the gameplay when a level is lost: the moves ran
 * out and the rescue offer was closed, or the player quit the level. It shows the level, why it ended
 * and the lives left, and counts the try in the level's data, as the level tournaments' fail screens do
 * (LevelRetryController offers the level's alternate version after enough tries). Retry goes back to the
 * map, which opens the level's booster screen again while a life is left; Close only goes back to the map.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class LevelFail : MonoBehaviour
{
    [SerializeField]
    private Text LevelText, DescText, LivesText;

    void OnEnable()
    {
        GamePlay.isFire = false;
        GamePlay.IsLevelComplete = true;
        LevelText.text = LocaleManager.Instance.GetTextFromID("txt_level").Replace("###", UserProfile.CurrentLevel.ToString());
        DescText.setTextWithID(LevelInfo.instance.MovesCount == 0 ? "txt_FailMsg" : "txtTryAgain");
        LivesText.text = "" + LifeController.Instance.livesCount;
        GameUIController.instance.StopGameMusic(GameUIController.ScreenType.GamePlay);

        GamePlay_UI.instance.onLevelFailed();
        LevelData data = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel);
        if (data != null)
        {
            data.RemainingObjectives = GamePlay_UI.instance.RemainingObejctives.ToString();
            data.ObjectiveType = GamePlay_UI.instance.thisLevelObjective.ToString();
            data.TotalLevelRetry++;
            UserProfile.instance.UpdateLevelData(data);
        }
        SessionManager.Instance.UpdateTotalRetries();
    }

    public void OnRetryButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1, true);
            if (LifeController.Instance.livesCount > 0 && EpisodeScreenManager.instance != null)
            {
                EpisodeScreenManager.instance.EpisodeData._callBoostScreen = true;
            }
            Invoke("OnClose", 0.3f);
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

    // The map comes back full screen, which takes this screen and the gameplay off the stack.
    void OnClose()
    {
        GameController.instance.SpawnUIScreen("EpisodeScreen", true, 1f);
    }
}
