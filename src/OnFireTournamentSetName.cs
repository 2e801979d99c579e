/*
 * Name-entry popup: the send button stays disabled and dimmed until the trimmed input has at least
 * two characters. Sending saves the raw text to PlayerPrefs and to the tournament controllers,
 * then despawns the screen after 0.5 s. Whenever the popup is disabled, OnDisable asks the episode
 * screen to check for a tournament popup.
 */
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;

public class OnFireTournamentSetName : MonoBehaviour
{
    public InputField MessageText;
    public Button SendButton;

    private void Start()
    {
        DisableButtonTouch();
    }

    void EnableButtonTouch()
    {
        SendButton.interactable = true;
        // Full alpha marks the enabled state, 0.6 alpha the disabled one.
        SendButton.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
    }

    void DisableButtonTouch()
    {
        SendButton.interactable = false;
        SendButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.6f);

    }

    public void OnValueChange(string Text)
    {
        // Reads the field itself, not the passed string; " a " trims to length 1 and keeps the
        // button off, while "ab" turns it on.
        if (MessageText.text.Trim().Length > 1)
        {
            EnableButtonTouch();
        }
        else
        {
            DisableButtonTouch();
        }
    }

    public void OnSendPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_Circle, true);

            // Stores the untrimmed text, so leading and trailing spaces are kept.
            PlayerPrefs.SetString("GameUserName", MessageText.text);

            // Only the regular tournament controller is checked for null before its name is set.
            if (Singleton<TournamentController>.Instance != null)
                Singleton<TournamentController>.Instance.UserName = MessageText.text;

            Singleton<OnfireTournamentController>.Instance.UserName = MessageText.text;
            Invoke("OnClose", 0.5f);
        }
    }

    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.None, true);
            Invoke("OnClose", 0.5f);
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    private void OnDisable()
    {
        // Runs on every disable, whether the popup closed by Send or by Close.
        EpisodeScreenManager.instance.CheckForTournamentPopup();
    }
}
