/*
 * The launch loader on "Main Camera". It puts up the title screen, starts the services that the
 * rest of the game expects to be running, learns the player's age (from the age and privacy
 * popup on the first run, from the stored answer after that), starts the services that depend on
 * it, with the first cloud sync for players old enough for it, and then takes the player from the
 * title screen to the episode map.
 */
using System.Collections;
using LannoLin.Controllers;
using UnityEngine;

[RequireComponent(typeof(appsFlyerManager))]
public class MainMenuDataLoadAsync : MonoBehaviour
{
    bool isAgeFetched;

    IEnumerator Start()
    {
        GameObject mainScreen = GameController.instance.SpawnUIScreen("MainScreen");
        yield return null;

        AudioManager.initAudioStatus();
        Singleton<LifeController>.Instance.Init();
        Singleton<NotificationController>.Instance.InitNotification();
        Singleton<SpotAdsManager>.Instance.init();
        Singleton<SessionManager>.Instance.Init();
        yield return null;

        // The privacy popup answers once; it always stores NonPersonalizedAds. An age stored by
        // itself counts as answered too.
        if (!PlayerPrefs.HasKey("NonPersonalizedAds") && !PlayerPrefs.HasKey("userage"))
        {
            GameController.instance.SpawnUIScreen("PolicyPopupNew");
            yield return new WaitUntil(() => isAgeFetched);
        }
        else
        {
            Constants.isAgeAbove13 = PlayerPrefs.GetInt("userage") > Constants.ChildMaxAge;
            UserAgeFetched(Constants.isAgeAbove13);
            mainScreen.SendMessage("PlayMainMenuLogoAnim", SendMessageOptions.DontRequireReceiver);
        }
        yield return null;

        Singleton<FacebookManager>.Instance.FB_Init();
        Singleton<AdMobController>.Instance.Init();
        appsFlyerManager.instance.initAppsflyer();
        Singleton<GoogleAnalyticsManager>.Instance.Init();
        Singleton<GameServices>.Instance.AuthenticateGameServices();
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            Singleton<DataBaseManager>.Instance.GetUserProfileData(UserProfile.uniqueId);
        }

        // The popup closes itself a moment after it reports the age.
        yield return new WaitUntil(() => GameController.instance.PeekScreen() == mainScreen);
        MainScreen.isGameLoaded = true;
        yield return new WaitForSeconds(1.5f);

        // The episode map is a full screen: it takes the title screen's place.
        GameController.instance.SpawnUIScreen("EpisodeScreen", true, 0.8f);
    }

    /// <summary>
    /// The age answer: players above the child age get the cloud sync.
    /// </summary>
    public void UserAgeFetched(bool isAgeAbove)
    {
        if (isAgeAbove)
        {
            Constants.AWSSync = true;
        }
        isAgeFetched = true;
    }
}
