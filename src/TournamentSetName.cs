/*
 * Lets the player enter a tournament display name, and the send button is enabled only when the
 * trimmed text has at least two characters. Sending stores the raw text in PlayerPrefs and in the
 * tournament controllers, then despawns the screen half a second later. Closing does the same
 * despawn without saving.
 */
using UnityEngine;
using LannoLin.Controllers;
using UnityEngine.UI;

public class TournamentSetName : MonoBehaviour
{
    public InputField MessageText;
    public Button SendButton;
    private void Start()
    {      
        DisableButtonTouch();
    }

    private void EnableButtonTouch()
    {
        SendButton.interactable = true;
        SendButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
    }

    private void DisableButtonTouch()
    {
        SendButton.interactable = false;
        SendButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.6f);
    }

    public void OnValueChange(string Text)
    {
        // The string argument is ignored and the field is read directly; for example, " a " trims
        // to length 1 and keeps the button disabled, while "ab" enables it.
        if(MessageText.text.Trim().Length > 1)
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
            // The untrimmed text is stored, so any leading or trailing spaces are kept in the
            // saved name.
            PlayerPrefs.SetString("GameUserName", MessageText.text);
            Singleton<TournamentController>.Instance.UserName = MessageText.text;
            if (Singleton<OnfireTournamentController>.Instance != null)
                Singleton<OnfireTournamentController>.Instance.UserName = MessageText.text;
            // The despawn is delayed by the same half second that input is locked.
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
    /// <summary>
    /// This runs after either send or close, so the tournament popup check follows both paths.
    /// </summary>
    private void OnDisable()
    {
        EpisodeScreenManager.instance.CheckForTournamentPopup();
    }
    
}
