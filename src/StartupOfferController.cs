/*
 * Decides whether a startup offer is available to a player who has made no in-app purchase, and
 * counts how often it is shown. Half a second after start, Start builds the list of offer levels
 * and calls CheckforStartupOffer, which sets the availability flag and the two per-screen flags.
 * Starting a subscription clears all three flags. ShowStartupOffer clears the flag for the screen
 * it was opened from, raises a persisted show count and spawns the offer screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LannoLin.Controllers;
using UnityEngine.Purchasing;

public class StartupOfferController : Singleton<StartupOfferController>
{
    public static StartupOfferController instance { get { return Instance; } }
    public bool isStartupOfferAvailable;
    public bool doShowOnShopScreen;
    public bool doShowOnEpisodeScreen;
    List<int> lstOfferLevels = new List<int>();

    public bool doShowPopup;
   
   
    void OnEnable()
    {
        SubscriptionController.OnSubscriptionStarted += OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted += OnSubscriptionExpired;
    }
    void OnDisable()
    {
       
        SubscriptionController.OnSubscriptionStarted -= OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted -= OnSubscriptionExpired;
    }
    /// <summary>
    /// Any subscription type turns the offer off, whatever the level or purchase count.
    /// </summary>
    void OnSubscriptionStart(SubscriptionController.SubscriptionTypes type)
    {
        doShowOnShopScreen = false;
        doShowOnEpisodeScreen = false;
        isStartupOfferAvailable = false;
    }
    void OnSubscriptionExpired(SubscriptionController.SubscriptionTypes type)
    {


    }
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);
        // Levels 10 to 60 are always offer levels; after that come blocks of 40 levels starting at
        // 81, 161 and so on, added while the block start is at or below the last unlocked level,
        // e.g. level 170 adds 81 to 120 and 161 to 200, then 241 ends the loop.
        int startlevel = 81;
        for(int i = 10; i <= 60; i++)
        {
            lstOfferLevels.Add(i);
        }
        while(startlevel <= UserProfile.LastUnlokedLevel)
        {
            for(int i = startlevel; i < startlevel+40; i++)
            {
                lstOfferLevels.Add(i);
            }
            startlevel += 80;
         
        }
        CheckforStartupOffer();

    }

    public void CheckforStartupOffer()
    {
        if (UserProfile.GetTotalInAppCount() == 0)
        {
            if (lstOfferLevels.Contains(UserProfile.LastUnlokedLevel))
            {
                isStartupOfferAvailable = true;
                doShowOnShopScreen = true;
                doShowOnEpisodeScreen = true;
            }
            else if (SessionManager.Instance.SessionCount > 3 && UserProfile.LastUnlokedLevel <= 60 && UserProfile.LastUnlokedLevel>10)
            {
                isStartupOfferAvailable = true;
                doShowOnShopScreen = true;
                doShowOnEpisodeScreen = true;
            }
            else
            {
                // Only the availability flag is cleared here; the per-screen flags keep whatever
                // values they already had.
                isStartupOfferAvailable = false;
            }
        }
        else
        {
            isStartupOfferAvailable = false;
        }
    }

    public void ShowStartupOffer(bool isFromEpisode=false)
    {
        StartCoroutine(SpawnUIScreenWithDelay(isFromEpisode));
    }

    IEnumerator SpawnUIScreenWithDelay(bool isFromEpisode)
    {
        // A zero-second wait still defers the rest of this coroutine to a later frame.
        yield return new WaitForSeconds(0f);
        if (isFromEpisode)
        {
            doShowOnEpisodeScreen = false;
        }
        else
        {
            doShowOnShopScreen = false;
        }
        UpdateOfferShowCount();
        GameController.instance.SpawnUIScreen("StartupScreen",false, 1.75f);
        InputController.Instance.DisableInputForDelay(1f);
    }


    void UpdateOfferShowCount()
    {
        // The count is kept in PlayerPrefs under the same key that GetOfferShowCount reads, so it
        // survives between sessions.
        int showcount = PlayerPrefs.GetInt("StartupOfferShowCount",0);
        showcount++;
        PlayerPrefs.SetInt("StartupOfferShowCount", showcount);
    }
    public int GetOfferShowCount()
    {
        return PlayerPrefs.GetInt("StartupOfferShowCount", 0);
    }
}
