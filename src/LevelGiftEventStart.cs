/*
 * Announces a new event. On enable it writes each remaining gift's target level, shown as level +
 * 1, into the Wood, Silver and Gold labels, and it listens for the event's end to close itself. On
 * disable it either opens the close screen, if the countdown has already ended, or clears the
 * start flag and refreshes the episode map's gift boxes.
 */
using LannoLin;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class LevelGiftEventStart : MonoBehaviour
{
    #region SerializedVariables
    [SerializeField]
    private Text txt_Gift1 = null, txt_Gift2 = null, txt_Gift3 = null;
    [SerializeField]
    public AudioClip a_IntroSound;
    #endregion

    private void OnEnable()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.gift_tournament_start.ToString());
        // Labels for gifts no longer in the list keep their previous text.
        foreach (LevelGiftEventRewards levelRewards in LevelGiftEventController.Instance.lstLevelGiftDetails)
        {
            if (levelRewards.GiftType == LevelGiftEventController.GiftboxType.Gold)
                txt_Gift3.text = LocaleManager.Instance.GetTextFromID("txt_level").Replace("###", (levelRewards.Level + 1).ToString());
            else if (levelRewards.GiftType == LevelGiftEventController.GiftboxType.Silver)
                txt_Gift2.text = LocaleManager.Instance.GetTextFromID("txt_level").Replace("###", (levelRewards.Level + 1).ToString());
            else if (levelRewards.GiftType == LevelGiftEventController.GiftboxType.Wood)
                txt_Gift1.text = LocaleManager.Instance.GetTextFromID("txt_level").Replace("###", (levelRewards.Level + 1).ToString());
        }

        LevelGiftEventController.OnLevelGiftEventCompleted += HandleOnLevelGiftEventCompleted;
    }

    private void Start()
    {
        // The intro plays through GameUIController's AudioSource, and only when sound is enabled.
        if (AudioManager.isSoundEnabled)
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(a_IntroSound);
    }

    private void HandleOnLevelGiftEventCompleted()
    {
        OnClose();
    }

    public void OnOkPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1);
            OnClose();
        }
    }

    private void OnClose ()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    private void OnDisable()
    {
        LevelGiftEventController.OnLevelGiftEventCompleted -= HandleOnLevelGiftEventCompleted;
        if (!LevelGiftEventController.Instance.doShowCloseScreen)
        {
            LevelGiftEventController.Instance.doShowStartScreen = false;
            if (EpisodeScreenManager.instance != null)
            {
                EpisodeScreenManager.instance.SetLevelGiftboxes(0);
            }
        }
        else
            GameController.instance.SpawnUIScreen("LevelGiftEventClose", false, 1.75f);
    }
}
