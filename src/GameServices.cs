/*
 * Holds game-services sign-in state, achievement ids, and static events for authentication results
 * and sign-out, and calls InitializeGameServices each time the component is enabled.
 * isInternetAvailable reports connectivity only while Constants.LOADRESOURCELEVEL is set.
 * AchievementsName maps a numeric achievement id to a string key. LogOutFromGameServices clears
 * the isGPGSSucessfully preference, and IsuserSignedIn returns false.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class GameServices : Singleton<GameServices>
{
    [HideInInspector]
    public bool AuthenticationCalled;
    public GameObject GoogleLoginSuccessful;

    [HideInInspector]
    public string GPGSName = string.Empty;

    public static event Action<bool> AuthenticationResult;
    public static event Action<bool> onSignOut;
    private List<string> AchievementsIds = new List<string>() { "YOUR_ACHIEVEMENT_ID_1", "YOUR_ACHIEVEMENT_ID_2", "YOUR_ACHIEVEMENT_ID_3", "YOUR_ACHIEVEMENT_ID_4", "YOUR_ACHIEVEMENT_ID_5" };

    private void OnEnable()
    {
        InitializeGameServices();
    }

    private void Start()
    {
    }

    private void InitializeGameServices()
    {
    }

    public bool isInternetAvailable()
    {
        // With LOADRESOURCELEVEL false, the method reports no connection whatever the real network
        // state is.
        if (!Constants.LOADRESOURCELEVEL)
            return false;

        // Both LAN/Wi-Fi and carrier data count as connected; only
        // NetworkReachability.NotReachable gives false.
        return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ? true : false;
    }

    private void AuthenticateGameServicesStart()
    {
    }

    public void AuthenticateGameServices()
    {
    }

    public void LogOutFromGameServices()
    {
        // The value is set but not flushed here; Unity writes PlayerPrefs to disk on quit or when
        // PlayerPrefs.Save is called.
        PlayerPrefs.SetInt("isGPGSSucessfully", 0);
    }

    private void OnUserSignedOut()
    {
    }

    public bool IsuserSignedIn()
    {
        return false;
    }

    #region ACHIEVMENTS/LEADERBOARD

    /// <summary>
    /// Ids 1 to 4 each map to their own key, and any other value, including 0, negatives or 5 and
    /// above, falls through to break_50_walnuts.
    /// </summary>
    private string AchievementsName(int id)
    {
        if (id == 1)
        {
            return "unlock_episode_holiday_delight";
        }

        if (id == 2)
        {
            return "unlock_christmas_carnival";
        }
        if (id == 3)
        {
            return "level_50_complete";
        }
        if (id == 4)
        {
            return "collect_100_red_cookies";
        }
        else
        {
            return "break_50_walnuts";
        }
    }

    public void IncreamentAchievements(int ach_id, int stepToIncrease = 1)
    {

    }

    public void UnlockAchievements(int ach_id)
    {
    }


    public void ShowAchievementsScreen()
    {
    }

    public void ShowLeaderBoardScreen()
    {
    }

    public void ShowSingleLeaderboard(int ach_id)
    {
    }

    public void UpdateLeaderBoardScore(int ldr_id, int score)
    {
    }
    #endregion



    private void ShowLog(string message)
    {
        if (Debug.isDebugBuild)
        {
        }
    }

    private void OnDisable()
    {

    }
}
