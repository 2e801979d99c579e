/*
 * Intro popup for the on-fire tournament. On Start it logs the screen to analytics, clears the
 * controller's DoShowStartScreen flag, blocks input for a second and plays the intro clip if sound
 * is on. When disabled it opens avatar selection if the player's name still looks unset, and
 * otherwise checks for a tournament popup.
 */
using UnityEngine;
using LannoLin.Controllers;

public class OnFireTournamentStartScreen : MonoBehaviour
{
    [SerializeField]
    public AudioClip a_IntroSound;

    private void Start()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.blast_tournament_start.ToString());
        Singleton<OnfireTournamentController>.Instance.DoShowStartScreen = false;
        Singleton<InputController>.Instance.DisableInputForDelay(1f);
        if (AudioManager.isSoundEnabled)
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(a_IntroSound);
    }

    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            // Closes at once, unlike screens that wait 0.5 s before despawning.
            OnClose();
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    private void OnDisable()
    {
        // The name counts as unset when it equals the localized "txtYou" text, "Guest User" or the
        // short unique ID, or when it is null or empty.
        if (UserProfile.instance.GetUserName() == Singleton<LocaleManager>.Instance.GetTextFromID("txtYou") ||
            UserProfile.instance.GetUserName() == "Guest User" ||
            UserProfile.instance.GetUserName() == UserProfile.instance.GetShortUniqueId() ||
            string.IsNullOrEmpty(UserProfile.instance.GetUserName()))
        {
            GameController.instance.SpawnUIScreen("UserAvatarSelection", false, 1.75f);
        }
        else
        {
            EpisodeScreenManager.instance.CheckForTournamentPopup();
        }
    }
}
