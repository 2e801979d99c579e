/*
 * Shows a feedback popup that marks itself as the open popup and logs its screen name on enable,
 * and enables the submit button only while the trimmed text is non-empty. On submit it sends the
 * text through DataBaseManager and starts a timeout, which the database callback cancels if it
 * arrives first. On disable it clears the popup marker and notifies EpisodeScreenManager.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using static DataBaseManager;

public class FeedBack : MonoBehaviour
{
    public InputField SubmissionText;
    public Button OkButton;
    private void OnEnable()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.review_feedback.ToString());
        GameController.instance.PopUpScreen = "1";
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
    public void OnGiveFeedBackPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle);
            Invoke("OnGiveFeedBack", 0.3f);
        }
    }
    /// <summary>
    /// Offline use shows the NoInternetAvailable screen; text that is empty after trimming does
    /// nothing.
    /// </summary>
    private void OnGiveFeedBack()
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            if (SubmissionText.text.Trim().Length > 0)
            {
                // The timeout fires after DefaultThresoldTime seconds unless the callback cancels
                // it, and then disables sync and shows NoInternetAvailable.
                Invoke("StartThresholdTimerForDeductGems", UserProfile.DefaultThresoldTime);
                Singleton<DataBaseManager>.Instance.EnableCommonSync(false, UserProfile.DefaultThresoldTime);
                Singleton<DataBaseManager>.Instance.InsertFeedbackData(SubmissionText.text, delegate (RequestStatus obj)
                {
                    // The callback cancels the timeout and ends sync; success closes the popup
                    // after 0.3 s, and any other status shows the error screen.
                    Singleton<InputController>.Instance.DisableInputForDelay(1);
                    CancelInvoke("StartThresholdTimerForDeductGems");
                    Singleton<DataBaseManager>.Instance.DisableCommonSync();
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
        else
        {
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
    }
    private void StartThresholdTimerForDeductGems()
    {
        Singleton<DataBaseManager>.Instance.DisableCommonSync();
        GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
    }
    /// <summary>
    /// Each call cancels any pending disableEditing and schedules it 0.5 s later, so only the last
    /// edit end within that window triggers it.
    /// </summary>
    public void OnEndEditTextField(string Text)
    {
        CancelInvoke("disableEditing");
        Invoke("disableEditing", 0.5f);
    }
    /// <summary>
    /// An enabled button gets full image alpha and a solid outline; a disabled one gets 0.6 image
    /// alpha and a faint outline.
    /// </summary>
    public void OnValueChange(string Text)
    {
        if (SubmissionText.text.Trim().Length > 0)
        {
            OkButton.interactable = true;
            OkButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            OkButton.transform.Find("txt-GiveFeedBack").GetComponent<Outline>().effectColor = new Color(0, 0.40392157f, 0.019607844f, 1f);
        }
        else
        {
            OkButton.interactable = false;
            OkButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.6f);
            OkButton.transform.Find("txt-GiveFeedBack").GetComponent<Outline>().effectColor = new Color(0, 0.40392157f, 0.019607844f, 0.21176471f);
        }
    }

    private void OnDisable()
    {
        GameController.instance.PopUpScreen = string.Empty;
        EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
    }
}
