/*
 * The valentine (season) tournament's start screen, written from its caller (EpisodeScreenManager.ShowValentineTournamentStartScreen)
 * as the star and on-fire start screens are: shown, the start is no longer due; closed, the player without a
 * name picks one, else the map goes on to its next popup.
 */
using LannoLin.Controllers;
using UnityEngine;

public class ValentineTournamentStartScreen : MonoBehaviour
{
    void Start()
    {
        Singleton<ValentineTournamentController>.Instance.DoShowStartScreen = false;
        Singleton<InputController>.Instance.DisableInputForDelay(1f);
    }

    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            GameController.instance.DespawnUIScreen(true);
        }
    }

    void OnDisable()
    {
        if (UserProfile.instance.GetUserName() == Singleton<LocaleManager>.Instance.GetTextFromID("txtYou") || UserProfile.instance.GetUserName() == "Guest User" ||
            UserProfile.instance.GetUserName() == UserProfile.instance.GetShortUniqueId() || string.IsNullOrEmpty(UserProfile.instance.GetUserName()))
        {
            GameController.instance.SpawnUIScreen("UserAvatarSelection", false, 1.75f);
        }
        else
        {
            EpisodeScreenManager.instance.CheckForTournamentPopup();
        }
    }
}
