/*
 * Records a finished level's result in the local profile and, when Constants.AWSSync is on, in the
 * remote database, and keeps the player's own row in the friends leaderboard list in step.
 * AddLevelDataToAWS reads the stored LevelData for the current level and special theme. A record
 * with score 0 gets its first full fill. A later, higher score raises the stored score and stars.
 * A missing record is built from scratch only when syncing is on. The nested ballMoveParam just
 * bundles a ball, a path number and a last position set by its constructor.
 */
using DG.Tweening;
using LannoLin.Controllers;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;



public partial class GamePlay : MonoBehaviour
{

    private delegate void AddToList(BubbleManager i);
    public static bool IsLevelComplete=true;
    private class ballMoveParam
    {
        public GameObject ball;
        public int path;
        public Vector3 lastpos;
        public ballMoveParam(GameObject ball, int path, Vector3 lastpos)
        {
            this.ball = ball;
            this.path = path;
            this.lastpos = lastpos;
        }
    }
    void AddLevelDataToAWS()
    {
        // The first level outside a special theme counts as three stars, whatever the player
        // earned, before any record below reads starsInLevel.
        if (UserProfile.CurrentLevel == 1 && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            GamePlay_UI.instance.starsInLevel = 3;
        }
        LevelData LevelDataLocal = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
        LevelData LevelData = new LevelData();
        // With a stored record the high-score flag starts at 0 and is set to 1 only by the
        // higher-score branch further down.
        if (LevelDataLocal != null)
        {
            LevelData = LevelDataLocal;
            PlayerPrefs.SetInt("isUserHighScore", 0);
            // A score of 0 marks a level with no completion recorded yet. This is the only branch
            // that credits the gift event, tournament stars and on-fire count, and it arms the
            // rate-us prompt on the last level.
            if (LevelDataLocal.LevelScore == 0)
            {
                if (LevelData.LevelNo == UserProfile.TotalLevels)
                {
                    EpisodeScreenManager.instance.doShowRateusOnLastLevel = true;
                }
                ////for gift Event
                Singleton<LevelGiftEventController>.Instance.CheckIfGiftLevelCompleted(UserProfile.CurrentLevel);

                if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
                {
                    Singleton<TournamentController>.Instance.IncreamentTournamentScore(GamePlay_UI.instance.starsInLevel);
                    Singleton<OnfireTournamentController>.Instance.OnFireScoreIncremental(OnFireUseCount);
                }


                LevelData.EpisodeNumber = UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
                LevelData.Unique_Id = UserProfile.uniqueId;
                LevelData.FB_Id = Singleton<FacebookManager>.Instance.MeId;
                LevelData.LevelNo = UserProfile.CurrentLevel;
                LevelData.LevelStar = GamePlay_UI.instance.starsInLevel;
                LevelData.LevelScore = GamePlay_UI.instance.levelScore;
                LevelData.RemainingMoves = remainingMovesCount;
                // A positive count overwrites the stored objectives. Otherwise an empty stored
                // value becomes "0", and any other stored value is kept as it is.
                if (GamePlay_UI.instance.RemainingObejctives > 0)
                {
                    LevelData.RemainingObjectives = GamePlay_UI.instance.RemainingObejctives.ToString();
                }
                else if (LevelData.RemainingObjectives == string.Empty)
                {
                    LevelData.RemainingObjectives = "0";
                }
                LevelData.ObjectiveType = GamePlay_UI.instance.thisLevelObjective.ToString();
                LevelData.TotalCoins = UserProfile.CoinBalance;
                // The quoted colons are literal separators, so the time text has the same form in
                // any culture.
                LevelData.CompTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
                LevelData.UserType = UserProfile.instance.currentUserType.ToString();
                LevelData.EndSession = Singleton<SessionManager>.Instance.SessionCount;

                // Rescue stats build up over plays. For example, a stored max of 2 with 3 rescues
                // now gives a max of 3 and adds 3 to the total, and the multi-rescue count goes up
                // by 1 because more than one rescue was used.
                if (GamePlay_UI.instance.RescueUseCountInLevel > 0)
                {
                    LevelData.MaxRescueCount = LevelData.MaxRescueCount > GamePlay_UI.instance.RescueUseCountInLevel ? LevelData.MaxRescueCount : GamePlay_UI.instance.RescueUseCountInLevel;
                    LevelData.TotalRescueCount += GamePlay_UI.instance.RescueUseCountInLevel;
                    if (GamePlay_UI.instance.RescueUseCountInLevel > 1)
                    {
                        LevelData.TotalMultiRescueCount++;

                    }
                }
                LevelData.LevelStar = GamePlay_UI.instance.starsInLevel;
                LevelData.LevelScore = GamePlay_UI.instance.levelScore;
                UserProfile.instance.UpdateLevelData(LevelData, true, UserProfile.instance.GetCurrentRunningSpecialTheme());
                if (Constants.AWSSync)
                {
                    Singleton<DataBaseManager>.Instance.UpdateUserLevelData(LevelData);
                    Singleton<DataBaseManager>.Instance.UpdateUserProfileData(false, null, false);
                }
                // Looks up the player's own row for this level by Facebook id and level number; if
                // none exists a new row is added, otherwise its score is overwritten.
                int index = Singleton<FacebookManager>.Instance.lstFriendsLevelData.FindIndex((FriendsLevelData f) => f.FB_Id == Singleton<FacebookManager>.Instance.MeId && f.LevelNo == UserProfile.CurrentLevel);
                if (index == -1)
                {
                    Singleton<FacebookManager>.Instance.lstFriendsLevelData.Add(
                        new FriendsLevelData(Singleton<FacebookManager>.Instance.MeId, UserProfile.CurrentLevel,
                        LevelData.LevelScore, UserProfile.uniqueId));
                }
                else
                {
                    Singleton<FacebookManager>.Instance.lstFriendsLevelData[index].LevelScore = LevelData.LevelScore;
                }

                UserProfile.instance.UpdateLevelData(LevelData, true, UserProfile.instance.GetCurrentRunningSpecialTheme());
            }
            // After the first-completion branch, LevelScore already equals levelScore, so this
            // branch runs only when a replay beats the stored score. For example, a stored 1200
            // and a new 1500 sets the high-score flag.
            int newScore = GamePlay_UI.instance.levelScore;
            if (newScore > LevelData.LevelScore)
            {
                LevelData.LevelScore = newScore;
                PlayerPrefs.SetInt("isUserHighScore", 1);
                // Only the stars gained go to the tournament before the stored stars are raised.
                // For example, a stored 1 and a new 3 adds 2.
                if (GamePlay_UI.instance.starsInLevel > LevelData.LevelStar)
                {
                    if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
                    {
                        Singleton<TournamentController>.Instance.IncreamentTournamentScore(GamePlay_UI.instance.starsInLevel - LevelData.LevelStar);
                    }
                    LevelData.LevelStar = GamePlay_UI.instance.starsInLevel;
                }
                if (Constants.AWSSync)
                {
                    Singleton<DataBaseManager>.Instance.UpdateUserLevelData(LevelData);
                    Singleton<DataBaseManager>.Instance.UpdateUserProfileData(false, null, false);
                }
                int index = Singleton<FacebookManager>.Instance.lstFriendsLevelData.FindIndex((FriendsLevelData f) => f.FB_Id == Singleton<FacebookManager>.Instance.MeId && f.LevelNo == UserProfile.CurrentLevel);
                if (index == -1)
                {
                    Singleton<FacebookManager>.Instance.lstFriendsLevelData.Add(
                        new FriendsLevelData(Singleton<FacebookManager>.Instance.MeId, UserProfile.CurrentLevel,
                        LevelData.LevelScore, UserProfile.uniqueId));
                }
                else
                {
                    Singleton<FacebookManager>.Instance.lstFriendsLevelData[index].LevelScore = LevelData.LevelScore;
                }

                UserProfile.instance.UpdateLevelData(LevelData, true, UserProfile.instance.GetCurrentRunningSpecialTheme());
            }
        }
        else if (Constants.AWSSync)
        {
            LevelData.EpisodeNumber = UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
            LevelData.Unique_Id = UserProfile.uniqueId;
            LevelData.FB_Id = Singleton<FacebookManager>.Instance.MeId;
            LevelData.LevelNo = UserProfile.CurrentLevel;
            LevelData.LevelStar = GamePlay_UI.instance.starsInLevel;
            LevelData.LevelScore = GamePlay_UI.instance.levelScore;
            LevelData.RemainingMoves = LevelInfo.instance.MovesCount;
            LevelData.RemainingObjectives = GamePlay_UI.instance.RemainingObejctives.ToString();
            LevelData.ObjectiveType = GamePlay_UI.instance.thisLevelObjective.ToString();
            LevelData.TotalCoins = UserProfile.CoinBalance;
            LevelData.CompTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
            LevelData.UserType = UserProfile.instance.currentUserType.ToString();
            LevelData.EndSession = Singleton<SessionManager>.Instance.SessionCount;
            UserProfile.instance.UpdateLevelData(LevelData, true, UserProfile.instance.GetCurrentRunningSpecialTheme());
            Singleton<DataBaseManager>.Instance.UpdateUserLevelData(LevelData);
            Singleton<DataBaseManager>.Instance.UpdateUserProfileData(false, null, false);

        }
    }
}
