/*
 * Shows the update prompt, with an optional coin reward read from remote config. OnEnable lays out
 * the text and button for a zero or non-zero reward, logs the screen and clears
 * doShowUpdateScreen. After the 0.5 s tap delay, the update button opens RateUsURL when online,
 * saves the current app version and closes the prompt. Closing by either button lets the episode
 * screen check for a tournament popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateAvailableScreen : MonoBehaviour
{
    [SerializeField]
    private int RewardCoinValue;
    [SerializeField]
    private Text TxtReward, DescText;
    [SerializeField]
    private Transform BtnUpdate;

    private void OnEnable()
    {
        RewardCoinValue = FirebaseController.remoteConfig.gameupdate_coin;
        // A reward of 0 hides the coin icon and uses the plain update label and text. Any other
        // value switches to the claim label and appends the reward line.
        if (RewardCoinValue == 0)
        {
            BtnUpdate.Find("Img_Coin").gameObject.SetActive(false);

            BtnUpdate.Find("txt-Update").GetComponent<Text>().setTextWithID("txt_update");
            DescText.text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_update_new");
        }
        else
        {
            BtnUpdate.Find("txt-Update").GetComponent<Text>().setTextWithID("txt_claim");
            DescText.text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_update_new") + "\n" + Singleton<LocaleManager>.Instance.GetTextFromID("txtUpdateRewards");
        }
        TxtReward.text = RewardCoinValue.ToString();
        FirebaseController.analytics.LogScreenName(ScreenName.game_update.ToString());
        UserProfile.instance.doShowUpdateScreen = false;
    }

    public void OnUpdatePressed(Transform clickedButton)
    {
        if(LannoLin.Controllers.InputController.canInput)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.5f);
            LannoLin.Controllers.GameUIController.instance.OnButtonTap(clickedButton, LannoLin.Controllers.GameUIController.ButtonType.Orange_Circle, true);
            Invoke("OnUpdate", 0.5f);
        }
    }

    private void OnUpdate()
    {
        // When offline, a no-internet screen is spawned and this prompt stays open.
        if (!UserProfile.instance.isInternetAvailable())
        {
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
            return;
        }
        Application.OpenURL(UserProfile.instance.RateUsURL);
        // The version is saved under Game_Version_Name only once the store link has been opened.
        PlayerPrefs.SetString("Game_Version_Name", UserProfile.instance.AppVersion);
        OnClose();
    }

    public void OnClosePressed(Transform clickedButton)
    {
        if(LannoLin.Controllers.InputController.canInput)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.5f);
            LannoLin.Controllers.GameUIController.instance.OnButtonTap(clickedButton, LannoLin.Controllers.GameUIController.ButtonType.Orange_Circle, true);
            Invoke("OnClose", 0.5f);
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    private void OnDisable()
    {
        // The tournament check runs only while an episode screen instance exists.
        if(EpisodeScreenManager.instance != null)
        {
            EpisodeScreenManager.instance.CheckForTournamentPopup();
        }
    }
}
