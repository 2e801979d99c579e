/*
 * A screen that handles the device back button itself (EpisodeScreen, LevelGiftEventWinner).
 */
public interface INavigationController
{
    bool OnBackButton();
}
