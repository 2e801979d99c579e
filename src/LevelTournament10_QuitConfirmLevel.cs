/*
 * Runs the quit-confirm popup. It shows the player's lives as hearts, using a compact layout when
 * lives are full or infinite. Quit despawns this popup and schedules the level-failed screen;
 * close resumes play. IsLevelFailOpen tells OnDisable whether to leave GamePlay.IsLevelComplete
 * set, so it stays true when moving on to the fail screen.
 */
using UnityEngine;
using LannoLin.Controllers;
using UnityEngine.UI;

public class LevelTournament10_QuitConfirmLevel : MonoBehaviour
{
    bool IsLevelFailOpen = false;

    void OnEnable()
    {
        if (LifeController.Instance.livesCount < 5)
        {
            // Example with 3 lives: only index 4 is hidden; the heart the player would lose
            // remains visible.
            for (int i = LifeController.Instance.livesCount + 1; i < 5; i++)
            {
                transform.Find("Main-Content/img-BottomPatterm").GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
        }
        // Full or infinite lives hide the quit message and heart row and use a 597x580 panel;
        // otherwise the panel is 597x724 with both shown.
        if (LifeController.Instance.isInfiniteTimer || LifeController.Instance.livesCount == 5)
        {
            transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(false);
			transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(true);
            transform.Find("Main-Content/img-BottomPatterm").gameObject.SetActive(false);
            transform.Find("Main-Content/txt-QuitMsg").gameObject.SetActive(false);
            transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(597, 580);
        }
        else
        {
            transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(597, 724);
            transform.Find("Main-Content/txt-QuitMsg").gameObject.SetActive(true);
            transform.Find("Main-Content/img-BottomPatterm").gameObject.SetActive(true);
            transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(true);
            transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(false);
            for (int i = 0; i < LifeController.Instance.livesCount; i++)
            {
                transform.Find("Main-Content/img-BottomPatterm").GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
        }
    }

    void OnDisable()
    {
        if (IsLevelFailOpen == false)
            GamePlay.IsLevelComplete = false;
    }

    public void OnQuitButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Pink_type_1, true);

            Invoke("OnQuit", 0.3f);
        }
    }

    /// <summary>
    /// IsLevelFailOpen is set before DespawnUIScreen so that OnDisable skips clearing
    /// IsLevelComplete.
    /// </summary>
    void OnQuit()
    {
        IsLevelFailOpen = true;
        GamePlay.IsLevelComplete = true;
        GameController.instance.IsLevelQuitPressed = true;
        GameController.instance.DespawnUIScreen(true);
        GameController.instance.SpawnUIScreenWithDealy("LevelTournament_10_LevelFailed", 1.2f, 0.4f, false);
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

    /// <summary>
    /// Clearing IsLevelComplete and setting isFire returns control to gameplay before the popup is
    /// removed.
    /// </summary>
    void OnClose()
    {
        GamePlay.IsLevelComplete = false;
        GamePlay.isFire = true;
        GameController.instance.DespawnUIScreen(true);
    }
}
