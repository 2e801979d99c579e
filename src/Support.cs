/*
 * The support form the settings open ("Support"): the player's e-mail, the kind of query and the message
 * go to the support table through DataBaseManager.InsertSupportData. Send opens only with a message;
 * without a connection, or when the save fails, the no-internet message opens over the form.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using static DataBaseManager;

public class Support : MonoBehaviour
{
    public InputField EmailText;
    public Dropdown QueryType;
    public InputField SubmissionText;
    public Button SendButton;

    public void OnValueChange(string Text)
    {
        SendButton.interactable = SubmissionText.text.Trim().Length > 0;
    }

    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle);
            Invoke("OnClose", 0.3f);
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    public void OnSendPressed(Button button)
    {
        if (InputController.canInput && SubmissionText.text.Trim().Length > 0)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle);
            Invoke("OnSend", 0.3f);
        }
    }

    private void OnSend()
    {
        if (!UserProfile.instance.isInternetAvailable())
        {
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
            return;
        }
        Singleton<DataBaseManager>.Instance.InsertSupportData(EmailText.text, QueryType.options[QueryType.value].text, SubmissionText.text, delegate (RequestStatus obj)
        {
            if (obj == RequestStatus.Success)
            {
                Invoke("OnClose", 0.3f);
            }
            else
            {
                GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
            }
        });
    }
}
