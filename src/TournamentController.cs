/*
 * Runs the client side of a timed star tournament: it joins or resumes a tournament with the
 * server, keeps the player's score and a local leaderboard, works out the player's rank, and
 * decides whether to show the start, win or close screen. InitTournament loads saved state from
 * PlayerPrefs and starts either CheckTournamentEntry (no saved ID) or CheckForTournamentTime
 * (resuming). Both parse the reply into the shared fields, start the timer when time remains, and
 * end by calling GetUsersList. Score gains go through IncreamentTournamentScore, which re-sorts
 * the list, recomputes rank and posts the score, and a successful post fetches the list again.
 * CallAfterTimerStop marks a running tournament completed so the next list fetch picks the result
 * screen, and ClaimReward or ResetTournamentData clears everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Facebook.MiniJSON;
using RESTClient;
using LannoLin.Controllers;

/// <summary>
/// Holds tournament state in public fields and announces changes through the static events below.
/// </summary>
public class TournamentController : Singleton<TournamentController>
{
    /// <summary>
    /// Raised with true when a running tournament's data is ready on join or resume, and with false
    /// when it ends or is reset.
    /// </summary>
    public static event Action<bool> OnTournamentDataFetched;
    public static event Action OnTournamentUserListFetched;
    /// <summary>
    /// Raised by SaveUserRank after every rank recomputation, always followed by
    /// OnTournamentScoreUpdate.
    /// </summary>
    public static event Action OnTournamentRankUpdate;
    public static event Action OnTournamentScoreUpdate;
    /// <summary>
    /// Tells listeners which screen to show; the matching doShow flag is set alongside it for
    /// Start, Win and Close.
    /// </summary>
    public static event Action<TournamentScreen> OnTournamentScreenStatus;

    public enum TournamentScreen
    {
        Start,
        Close,
        Win,
    }

    [HideInInspector]
    public int TournamentId = 0;
    [HideInInspector]
    public int TournamentSlotId = 0;
    [HideInInspector]
    public int TournamentRewardClaimStatus = 0;
    [HideInInspector]
    public int TournamentTotalScore = 0;
    [HideInInspector]
    public string TournamentStartTime = string.Empty;
    /// <summary>
    /// Leaderboard rows, re-sorted from highest to lowest score after every change; the rank loops
    /// depend on that order.
    /// </summary>
    public List<TournamentPlayersDetails> lstTournamentPlayersDetails = new List<TournamentPlayersDetails>();
    [HideInInspector]
    public bool isTournamentCompleted = false;
    [HideInInspector]
    public bool isRewardpopupViewed = true;

    [HideInInspector]
    public int UserRank = 1;
    [HideInInspector]
    public string UserName = string.Empty;

    [HideInInspector]
    public bool isTournamentAvailable = true;
    [HideInInspector]
    public bool doShowRewardScreen = false;
    [HideInInspector]
    public bool doShowStartScreen = false;
    [HideInInspector]
    public bool doShowCloseScreen = false;
    [HideInInspector]
    public bool isLeaderBoardDisplay = false;
    /// <summary>
    /// True while a tournament is being played; gates score increments and stops InitTournament
    /// from starting a second check.
    /// </summary>
    [HideInInspector]
    public bool isTournamentStarted = false;

    [HideInInspector]
    public int ScoreMultiplier = 5;

    private string API_URL = "https://icp.lannolin.net/obtavik/bubble/bubble_api/";
    /// <summary>
    /// One-shot flag: the next successful list fetch stores UserRank under the
    /// StarTournamentUserRank key and clears it.
    /// </summary>
    private bool shouldSaveRank = false;


    public void InitTournament()
    {
        UserRank = 1;
        // Non-live user types talk to a separate server base path.
        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live) { API_URL = "https://icp.lannolin.net/obtavik2/bubble/bubble_api/"; }
        // Runs only when the feature is on and no tournament is running yet.
        if (isTournamentAvailable && !isTournamentStarted)
        {
            // Lets a player in while levels remain to unlock, measured against the full count or
            // the count stored for this app version, or when a tournament ID is already saved so a
            // joined tournament can resume.
            if (UserProfile.LastUnlokedLevel < UserProfile.TotalLevels || UserProfile.LastUnlokedLevel < PlayerPrefs.GetInt("LevelUpdateForVersion_" + UserProfile.instance.AppVersion)
                || PlayerPrefs.GetInt("TournamentId", 0) != 0) //Checking for user level updation
            {
                UserName = UserProfile.instance.GetUserName();
                // Guest, the localized "you" label or an empty name are replaced by the short
                // unique ID so the leaderboard shows something distinct for this player.
                if (UserName == "Guest User" || UserName == LocaleManager.Instance.GetTextFromID("txtYou") || string.IsNullOrEmpty(UserName))
                {
                    UserName = UserProfile.instance.GetShortUniqueId();
                }
                else
                {
                    UserName = UserProfile.instance.GetUserName();
                }
                if (UserName != null && UserName.Length > 0)
                {
                    // Restores persisted state before contacting the server; the check coroutines
                    // overwrite these fields with the server's values.
                    TournamentId = PlayerPrefs.GetInt("TournamentId", 0);
                    TournamentSlotId = PlayerPrefs.GetInt("TournamentSlotId", 0);
                    TournamentStartTime = PlayerPrefs.GetString("TournamentStartTime", string.Empty);
                    TournamentRewardClaimStatus = PlayerPrefs.GetInt("TournamentRewardClaimStatus", 0);
                    TournamentTotalScore = PlayerPrefs.GetInt("TournamentTotalScore", 0);
                    // No saved ID means the player has not joined, so ask the server for an entry;
                    // otherwise resume the saved tournament.
                    if (TournamentId == 0)
                    {
                        StartCoroutine(CheckTournamentEntry());
                    }
                    else
                    {
                        StartCoroutine(CheckForTournamentTime());
                    }
                }
            }
        }
    }
    /// <summary>
    /// Asks the server, after an optional delay, whether this player can enter a tournament. It
    /// posts the unique ID and name, copies each known key of the JSON reply into the fields
    /// (persisting ID, slot, start time and score, while the claim status stays in memory) and
    /// reads Message as the success flag. On a network error nothing changes.
    /// </summary>
    public IEnumerator CheckTournamentEntry(float delay = 0)
    {        
        yield return new WaitForSeconds(delay);

        bool responseStatus = false;
        string url = API_URL + "tournamentchk.php";
        WWWForm form = new WWWForm();
        form.AddField("uid", UserProfile.uniqueId);
        form.AddField("username", UserName);
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null)
        {
            // Keys may arrive in any order, so every decision waits until the whole dictionary has
            // been read; CompletionTime sets the timer's remaining seconds through
            // CalculateTotalSeconds.
            var dict = Json.Deserialize(www.text) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> keyValuePair in dict)
            {
                switch (keyValuePair.Key)
                {
                    case "CompletionTime":
                        CalculateTotalSeconds(keyValuePair.Value.ToString());
                        break;
                    case "StartTime":
                        TournamentStartTime = keyValuePair.Value.ToString();
                        PlayerPrefs.SetString("TournamentStartTime", TournamentStartTime);
                        break;
                    case "EndTime":
                        break;
                    case "Tournament_Id":
                        TournamentId = int.Parse(keyValuePair.Value.ToString());
                        PlayerPrefs.SetInt("TournamentId", TournamentId);
                        break;
                    case "SlotNo":
                        TournamentSlotId = int.Parse(keyValuePair.Value.ToString());
                        PlayerPrefs.SetInt("TournamentSlotId", TournamentSlotId);
                        break;
                    case "Score":
                        TournamentTotalScore = int.Parse(keyValuePair.Value.ToString());
                        PlayerPrefs.SetInt("TournamentTotalScore", TournamentTotalScore);
                        break;
                    case "isClaim":
                        TournamentRewardClaimStatus = int.Parse(keyValuePair.Value.ToString());
                        break;
                    case "Message":
                        responseStatus = bool.Parse(keyValuePair.Value.ToString());
                        break;
                }
            }
      
            // Needs a true Message and no tournament already running; anything else, including a
            // claimed reward, clears all tournament data.
            if (responseStatus && !isTournamentStarted)
            {
                if (TournamentRewardClaimStatus == 0)
                {
                    // Only a tournament with time left is started: the timer runs, the player's
                    // own row is added or refreshed, and listeners get the Start screen.
                    if (TournamentTimerController.Instance.TournamentRemainingTime > 0)
                    {
                        TournamentTimerController.Instance.StartTimer();
                        PlayerPrefs.SetInt("Show_PreviousLevel_Help", 0);

                        int ind = lstTournamentPlayersDetails.FindIndex(f => f.Unique_Id == UserProfile.uniqueId);
                        if (ind == -1)
                        {
                            lstTournamentPlayersDetails.Add(new TournamentPlayersDetails(UserProfile.uniqueId, TournamentId, TournamentSlotId, TournamentTotalScore, UserName));
                        }
                        else
                        {
                            lstTournamentPlayersDetails[ind].Tournament_Id = TournamentId;
                            lstTournamentPlayersDetails[ind].SlotNo = TournamentSlotId;
                            lstTournamentPlayersDetails[ind].Score = TournamentTotalScore;
                        }

                        // Re-sort after inserting the player's own row to keep the highest-first
                        // order the rank code expects.
                        lstTournamentPlayersDetails = lstTournamentPlayersDetails.OrderByDescending(f => f.Score).ToList();
                        if (OnTournamentDataFetched != null) { OnTournamentDataFetched.Invoke(true); }

                        doShowStartScreen = true;
                        if (OnTournamentScreenStatus != null) { OnTournamentScreenStatus.Invoke(TournamentScreen.Start); }
                        isLeaderBoardDisplay = true;
                        isTournamentStarted = true;
                        // Zero turns the tournament rescue prompt back on.
                        PlayerPrefs.SetInt("TournamentShowRescue", 0);//Enable rescue for Tournament
                        DataBaseManager.Instance.UpdateUserTournamentCount("Star_Tournament");
                    }

                    // Fetched whether or not time remains; the fetch stores the rank once because
                    // of shouldSaveRank.
                    shouldSaveRank = true;
                    GetUsersList();
                }
                else
                {
                    ResetTournamentData();
                }
            }
            else
            {
                ResetTournamentData();
            }
        }
    }

    /// <summary>
    /// Turns an h:m:s string into seconds for the timer, e.g. "01:30:15" gives 3600 + 1800 + 15 =
    /// 5415. With fewer than three parts the remaining time is left as it was, and parts after the
    /// third are ignored.
    /// </summary>
    void CalculateTotalSeconds(string time)
    {
        if (time.Split(new char[] { ':' }).Length > 2)
        {
            int h = int.Parse(time.Split(new char[] { ':' })[0]);
            int m = int.Parse(time.Split(new char[] { ':' })[1]);
            int s = int.Parse(time.Split(new char[] { ':' })[2]);
            TournamentTimerController.Instance.TournamentRemainingTime = (h * 60 * 60) + (m * 60) + s;
        }
    }

    /// <summary>
    /// Resumes a saved tournament: posts the unique ID and saved tournament ID, copies the reply
    /// into the fields the same way as CheckTournamentEntry, then either restarts the timer or,
    /// when no time remains, marks the tournament completed. Unlike CheckTournamentEntry it never
    /// raises the Start screen.
    /// </summary>
    public IEnumerator CheckForTournamentTime()
    {
        bool responseStatus = false;
        string url = API_URL + "tournament_time.php";
        WWWForm form = new WWWForm();
        form.AddField("uid", UserProfile.uniqueId);
        form.AddField("tournamentid", TournamentId);
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null)
        {
            var dict = Json.Deserialize(www.text.Trim()) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> keyValuePair in dict)
            {
                switch (keyValuePair.Key)
                {
                    case "CompletionTime":
                        CalculateTotalSeconds(keyValuePair.Value.ToString());
                        break;
                    case "EndTime":
                        break;
                    case "StartTime":
                        TournamentStartTime = keyValuePair.Value.ToString();
                        PlayerPrefs.SetString("TournamentStartTime", TournamentStartTime);                       
                        break;
                    case "Tournament_Id":
                        TournamentId = int.Parse(keyValuePair.Value.ToString());
                        PlayerPrefs.SetInt("TournamentId", TournamentId);
                        break;
                    case "SlotNo":
                        TournamentSlotId = int.Parse(keyValuePair.Value.ToString());
                        PlayerPrefs.SetInt("TournamentSlotId", TournamentSlotId);
                        break;
                    case "isClaim":
                        TournamentRewardClaimStatus = int.Parse(keyValuePair.Value.ToString());
                        break;
                    case "Message":
                        responseStatus = bool.Parse(keyValuePair.Value.ToString());                       
                        break;
                    case "Score":
                        TournamentTotalScore = int.Parse(keyValuePair.Value.ToString());
                        PlayerPrefs.SetInt("TournamentTotalScore", TournamentTotalScore);
                        break;
                }
            }
            if (responseStatus)
            {
                if (TournamentRewardClaimStatus == 0)
                {
                    // Rescue is re-enabled whether or not time remains.
                    PlayerPrefs.SetInt("TournamentShowRescue", 0);
                    if (TournamentTimerController.Instance.TournamentRemainingTime > 0)
                    {
                        isTournamentStarted = true;
                        isLeaderBoardDisplay = true;

                        TournamentTimerController.Instance.StartTimer();
                        PlayerPrefs.SetInt("Show_PreviousLevel_Help", 0);
                        if (OnTournamentDataFetched != null) { OnTournamentDataFetched.Invoke(true); }
                    }
                    else
                    {
                        // Time ran out while no session was running, so marking it completed makes
                        // the GetUsersList call below pick the win or close screen.
                        isTournamentStarted = false;
                        isTournamentCompleted = true;
                        FirebaseController.analytics.SetUserProperty(UserProperty.EventPlayers, UserPropertyType.Star.ToString());
                    }

                    int ind = lstTournamentPlayersDetails.FindIndex(f => f.Unique_Id == UserProfile.uniqueId);
                    if (ind == -1)
                        lstTournamentPlayersDetails.Add(new TournamentPlayersDetails(UserProfile.uniqueId, TournamentId, TournamentSlotId, TournamentTotalScore, UserName));
                    else
                    {
                        lstTournamentPlayersDetails[ind].Tournament_Id = TournamentId;
                        lstTournamentPlayersDetails[ind].SlotNo = TournamentSlotId;
                        lstTournamentPlayersDetails[ind].Score = TournamentTotalScore;
                        // The resume path also refreshes the stored name on the player's own row.
                        lstTournamentPlayersDetails[ind].Name = UserName;
                    }
                    lstTournamentPlayersDetails = lstTournamentPlayersDetails.OrderByDescending(f => f.Score).ToList();
                    shouldSaveRank = true;
                    GetUsersList();
                }
                else
                {
                    ResetTournamentData();
                }
            }
            else
            {
                ResetTournamentData();
            }
        }
        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// Posts only when the feature is on and the device reports internet access; otherwise the new
    /// score stays local until a later post.
    /// </summary>
    public void CallUpdateTournamentScore()
    {
        if (isTournamentAvailable && UserProfile.instance.isInternetAvailable())
        {
            StartCoroutine(UpdateTournamentScore(GotResponceFromGameOn));
        }
    }    
    /// <summary>
    /// Sends the score as a GET query with start time and name URL-escaped, since they can hold
    /// spaces or colons, and asks for no caching so each update reaches the server. The response
    /// text is handed to the callback.
    /// </summary>
    IEnumerator UpdateTournamentScore(Action<IRestResponse<string>> callback = null)
    {        
        string url = API_URL + "tournament_scoreudp.php";
        RestRequest request = new RestRequest(url + "?uid=" + UserProfile.uniqueId + "&tournamentid=" + TournamentId + "&slotno=" + TournamentSlotId + "&starttime=" + Uri.EscapeDataString(TournamentStartTime ?? string.Empty) + "&score=" + TournamentTotalScore + "&username=" + Uri.EscapeDataString(UserName ?? string.Empty), Method.GET);
        request.AddHeader("Cache-Control", "no-cache");
        yield return request.Request.SendWebRequest();
        request.GetText<string>(callback);       
    }
    /// <summary>
    /// A successful score post is followed by a fresh leaderboard fetch; errors are dropped.
    /// </summary>
    void GotResponceFromGameOn(IRestResponse<string> response)
    {
        if (!response.IsError)
        {
            GetUsersList();
        }
    }

    /// <summary>
    /// Guarded like score posting. Cancelling any pending Invoke of this method first keeps a
    /// scheduled call from running a second fetch on top of this one.
    /// </summary>
    public void GetUsersList()
    {
        if (isTournamentAvailable && UserProfile.instance.isInternetAvailable())
        {
            CancelInvoke("GetUsersList");
            StartCoroutine(GetUsersListHelper());
        }
    }
    /// <summary>
    /// Downloads the leaderboard for the current tournament, slot and start time, merges it into
    /// lstTournamentPlayersDetails and recomputes rank; if the tournament is completed it then
    /// chooses between the win and close screens.
    /// </summary>
    public IEnumerator GetUsersListHelper()
    {
        string url = API_URL + "tournament_scorelist.php";
        WWWForm form = new WWWForm();
        form.AddField("uid", UserProfile.uniqueId);
        form.AddField("tournamentid", TournamentId);
        form.AddField("slotno", TournamentSlotId);
        form.AddField("starttime", TournamentStartTime);
        form.AddField("score", TournamentTotalScore);
        form.AddField("username", UserName);
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null)
        {
            var dict = Json.Deserialize(www.text) as Dictionary<string, object>;
            
            if (dict.ContainsKey("data"))
            {
                // Each element of data is a player object whose values are themselves
                // dictionaries; the outer key names the field and each inner value is copied into
                // it.
                var listJson = (List<object>)dict["data"];
                foreach (Dictionary<string, object> playerDetails in listJson)
                {
                    TournamentPlayersDetails playerData = new TournamentPlayersDetails();
                    foreach (KeyValuePair<string, object> playerDetail in playerDetails)
                    {
                        var playerDetail1 = (Dictionary<string, object>)playerDetail.Value;
                        foreach (KeyValuePair<string, object> keyValuePair in playerDetail1)
                        {
                            switch (playerDetail.Key)
                            {
                                case "Unique_Id":
                                    playerData.Unique_Id = keyValuePair.Value.ToString();
                                    break;
                                case "Tournament_Id":
                                    playerData.Tournament_Id = int.Parse(keyValuePair.Value.ToString());
                                    break;
                                case "SlotNo":
                                    playerData.SlotNo = int.Parse(keyValuePair.Value.ToString());
                                    break;
                                case "Score":
                                    playerData.Score = int.Parse(keyValuePair.Value.ToString());
                                    break;
                                case "UserName":                                 
                                    playerData.Name = keyValuePair.Value.ToString();
                                    break; 
                            }
                        }
                    }
                    // Merge by unique ID: unknown players are appended, known rows get the
                    // server's tournament, slot and score.
                    int ind = lstTournamentPlayersDetails.FindIndex(f => f.Unique_Id == playerData.Unique_Id);
                    if (ind == -1)
                        lstTournamentPlayersDetails.Add(playerData);
                    else
                    {
                        lstTournamentPlayersDetails[ind].Tournament_Id = playerData.Tournament_Id;
                        lstTournamentPlayersDetails[ind].SlotNo = playerData.SlotNo;
                        lstTournamentPlayersDetails[ind].Score = playerData.Score;
                        if (lstTournamentPlayersDetails[ind].Unique_Id != UserProfile.uniqueId)
                        {
                            lstTournamentPlayersDetails[ind].Name = playerData.Name;
                        }
                        else
                        {
                            // The player's own row keeps the local name, and the local total only
                            // moves up: a server score of 40 against a local 35 sets it to 40,
                            // while 30 leaves it at 35.
                            lstTournamentPlayersDetails[ind].Name = UserName;
                            if (playerData.Score > TournamentTotalScore)
                            {
                                TournamentTotalScore = playerData.Score;
                            }
                        }
                    }
                }

                // Sort before SaveUserRank, which reads ranks from list positions.
                lstTournamentPlayersDetails = lstTournamentPlayersDetails.OrderByDescending(f => f.Score).ToList();

                SaveUserRank();
                if (shouldSaveRank)
                {
                    shouldSaveRank = false;
                    PlayerPrefs.SetInt("StarTournamentUserRank", UserRank);
                }

                if (OnTournamentUserListFetched != null) { OnTournamentUserListFetched.Invoke(); }
            }
            // Runs even when the reply had no data, using whatever rows are already held.
            if (isTournamentCompleted)
            {
                int userRank = 1;
                if (lstTournamentPlayersDetails.Count > 0)
                {
                    if (lstTournamentPlayersDetails.Count > 1)
                    {
                        // Distinct scores in list order, which is highest first. The loop steps to
                        // the next distinct score whenever a row's score differs and sets the rank
                        // to that row's position, so ties share a rank: scores 50, 50, 30 give
                        // ranks 1, 1, 3.
                        List<int> scoreList = lstTournamentPlayersDetails.Select(f => (f.Score)).Distinct().ToList();

                        int ind = 0;
                        for (int i = 0; i < lstTournamentPlayersDetails.Count; i++)
                        {
                            if (scoreList[ind] != lstTournamentPlayersDetails[i].Score)
                            {
                                ind++;
                                userRank = i + 1;
                            }

                            if (lstTournamentPlayersDetails[i].Unique_Id == UserProfile.uniqueId)
                            {
                                UserRank = userRank; break;
                            }
                        }
                    }
                    else
                    {
                        userRank = 1;
                    }
                }
                
                // Ranks 1 to 10 win and get the reward screen, and with an empty list userRank
                // stays 1; a lower rank with rows present shows the close screen.
                if (userRank > 0 && userRank < 11)
                {
                    UserRank = userRank;
                    doShowRewardScreen = true;
                    if (OnTournamentScreenStatus != null) { OnTournamentScreenStatus.Invoke(TournamentScreen.Win); }
                }
                else if (lstTournamentPlayersDetails.Count > 0)
                {
                    doShowCloseScreen = true;
                    if (OnTournamentScreenStatus != null) { OnTournamentScreenStatus.Invoke(TournamentScreen.Close); }
                }
                else
                {
                    ResetTournamentData();
                }
            }
        }
        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// Recomputes UserRank from the sorted list with the same tie-sharing rule as the completion
    /// branch of GetUsersListHelper. With one row or none UserRank keeps its value. Rank and score
    /// events fire every time.
    /// </summary>
    void SaveUserRank()
    {
        int userRank = 1;
        if (lstTournamentPlayersDetails.Count > 1)
        {
            List<int> scoreList = lstTournamentPlayersDetails.Select(f => (f.Score)).Distinct().ToList();

            int ind = 0;
            for (int i = 0; i < lstTournamentPlayersDetails.Count; i++)
            {
                if (scoreList[ind] != lstTournamentPlayersDetails[i].Score)
                {
                    ind++;
                    userRank = i + 1;
                }

                if (lstTournamentPlayersDetails[i].Unique_Id == UserProfile.uniqueId)
                {
                    UserRank = userRank; break;
                }
            }
        }
        if (OnTournamentRankUpdate != null) { OnTournamentRankUpdate.Invoke(); }
        if (OnTournamentScoreUpdate != null) { OnTournamentScoreUpdate.Invoke(); }
    }

    /// <summary>
    /// Acts only on a running tournament: marks it completed, tells listeners it is no longer
    /// active, and fetches the list so GetUsersListHelper picks the win or close screen.
    /// </summary>
    public void CallAfterTimerStop()
    {
        if (isTournamentStarted)
        {
            isTournamentStarted = false;
            isTournamentCompleted = true;
            FirebaseController.analytics.SetUserProperty(UserProperty.EventPlayers, UserPropertyType.Star.ToString());
            if (OnTournamentDataFetched != null) { OnTournamentDataFetched.Invoke(false); }
            GetUsersList();
        }    
    }

    /// <summary>
    /// Wraps ClaimReward and maps every non-success result to Exception; when the feature is off
    /// the callback is never invoked.
    /// </summary>
    public void CallClaim(Action<DataBaseManager.RequestStatus> callback)
    {
        if (isTournamentAvailable)
        {
            StartCoroutine(ClaimReward((obj) =>
            {
                if (obj == DataBaseManager.RequestStatus.Success)
                {
                    callback.Invoke(DataBaseManager.RequestStatus.Success);
                }
                else
                {
                    callback.Invoke(DataBaseManager.RequestStatus.Exception);
                }
            }));
        }
    }
    /// <summary>
    /// Tells the server the reward for the current tournament was claimed. A true Message clears
    /// the reward flag and all tournament data before reporting Success; a false Message or a
    /// network error reports Exception and leaves the data in place.
    /// </summary>
    public IEnumerator ClaimReward(Action<DataBaseManager.RequestStatus> callback)
    {
        bool responseStatus = false;
        string url = API_URL + "userclaim.php";
        WWWForm form = new WWWForm();
        form.AddField("uid", UserProfile.uniqueId);
        form.AddField("tournamentid", TournamentId);
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null)
        {
            var dict = Json.Deserialize(www.text.Trim()) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> keyValuePair in dict)
            {
                switch (keyValuePair.Key)
                {
                    case "Message":
                        responseStatus = bool.Parse(keyValuePair.Value.ToString());
                        break;
                }
            }
            if (responseStatus)
            {
                doShowRewardScreen = false;
                ResetTournamentData();
                callback.Invoke(DataBaseManager.RequestStatus.Success);
            }
            else
            {
                callback.Invoke(DataBaseManager.RequestStatus.Exception);
            }
        }
        else
        {
            callback.Invoke(DataBaseManager.RequestStatus.Exception);
        }
        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// Example: 3 stars with the default multiplier of 5 gives 15.
    /// </summary>
    public int GetStarTournamentScore(int StarsInLevels)
    {
        return StarsInLevels * ScoreMultiplier;
    }
   
    /// <summary>
    /// Clears persisted keys and in-memory state together so a later InitTournament starts from
    /// scratch and asks for a new entry. Show_PreviousLevel_Help goes back to 1 while the other
    /// keys go to zero or empty. Does nothing when the feature is off.
    /// </summary>
    public void ResetTournamentData()
    {
        if (isTournamentAvailable)
        {
            PlayerPrefs.SetInt("TournamentId", 0);
            PlayerPrefs.SetInt("TournamentSlotId", 0);
            PlayerPrefs.SetString("TournamentStartTime", string.Empty);
            PlayerPrefs.SetInt("TournamentRewardClaimStatus", 0);
            PlayerPrefs.SetInt("TournamentTotalScore", 0);
            PlayerPrefs.SetInt("Show_PreviousLevel_Help", 1);
            
            TournamentId = 0;
            TournamentSlotId = 0;
            TournamentRewardClaimStatus = 0;
            TournamentStartTime = string.Empty;
            TournamentTotalScore = 0;
            lstTournamentPlayersDetails.Clear();

            TournamentTimerController.Instance.TournamentRemainingTime = 0;
            isTournamentCompleted = false;
            isTournamentStarted = false;

            doShowRewardScreen = false;
            doShowCloseScreen = false;
            doShowStartScreen = false;
            // -1 marks that there is no rank.
            UserRank = -1;
            if (OnTournamentDataFetched != null) { OnTournamentDataFetched.Invoke(false); }           
        }
    }

    /// <summary>
    /// Adds points for stars earned plus a bonus for leftover moves, updates the player's row,
    /// re-ranks and posts the new total.
    /// </summary>
    public void IncreamentTournamentScore(int score)
    {
        if (isTournamentAvailable && isTournamentStarted)
        {
            TournamentTotalScore += score * ScoreMultiplier;
            // Bonus is one point per three leftover moves, capped at 5: 14 moves give 4, and 20
            // moves give 6, capped to 5. With score 3 and 14 moves the total rises by 3 × 5 + 4 =
            // 19. The move count is zeroed so the bonus counts once per level.
            if (GameController.instance != null && GameController.instance.totalRemainingMovesLevelComplete > 0 && score > 0)
            {
                int tempCount = GameController.instance.totalRemainingMovesLevelComplete / 3;
                tempCount = tempCount > 5 ? 5 : tempCount;
                TournamentTotalScore += tempCount;//Add tournament score for each bonus moves left after completing the level
                GameController.instance.totalRemainingMovesLevelComplete = 0;
            }
            int ind = lstTournamentPlayersDetails.FindIndex(f => f.Unique_Id == UserProfile.uniqueId);
            // The row exists only after a check coroutine has added it; without it the total still
            // rises but the list is unchanged.
            if (ind > -1)
            {
                lstTournamentPlayersDetails[ind].Score = TournamentTotalScore;
            }
           
            lstTournamentPlayersDetails = lstTournamentPlayersDetails.OrderByDescending(f => f.Score).ToList();
            SaveUserRank();
            CallUpdateTournamentScore();
        }        
    }
}
