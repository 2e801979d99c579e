/*
 * Welcome screen for tournament mode that logs its screen view, clears the TournamentController
 * doShowStartScreen flag, locks input for one second and plays an intro clip when sound is
 * enabled. When it is disabled, it routes to avatar selection or to the tournament popup check.
 */
using UnityEngine;
using LannoLin.Controllers;
//Purpose:Welcome Screen For the Tournament Game Mode

public class TournamentStartScreen : MonoBehaviour
{
    [SerializeField] public AudioClip a_IntroSound;

    #region MonoBehaviour Callbacks
    void Start()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.star_tournament_start.ToString());
        Singleton<TournamentController>.Instance.doShowStartScreen = false;
        Singleton<InputController>.Instance.DisableInputForDelay(1f);
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(a_IntroSound);
        }
    }
    #endregion

    #region UI Button Events
    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            // Unlike the other close handlers, this despawns at once rather than through a delayed
            // Invoke.
            OnClose();
        }
    }
    #endregion

    #region Methods
    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }
    #endregion

    void OnDisable()
    {
        // The name counts as unset when it equals the localized txtYou text, the literal "Guest
        // User" or the short unique id, or when it is null or empty; any of these opens
        // UserAvatarSelection instead.
        if (UserProfile.instance.GetUserName() == Singleton<LocaleManager>.Instance.GetTextFromID("txtYou") || UserProfile.instance.GetUserName() == "Guest User" || UserProfile.instance.GetUserName() == UserProfile.instance.GetShortUniqueId() || string.IsNullOrEmpty(UserProfile.instance.GetUserName()))
        {
            GameController.instance.SpawnUIScreen("UserAvatarSelection", false, 1.75f);
        }
        else
        {
            EpisodeScreenManager.instance.CheckForTournamentPopup();
        }
    }
}
