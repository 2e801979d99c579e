/*
 * Plain serializable data holders for leaderboard entries: one player's score and rank on a level,
 * a player's per-level scores, and a player's reference profile. None of them contains logic
 * beyond constructors that copy arguments into public fields.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelScoreDetails
{
    public string userName;   
    public int avatarId;
    public int score;
    public int rank;
    public Transform objContainer;
    public string uID;
    /// <summary>
    /// Only the Transform-taking constructor sets this; otherwise it stays 0.
    /// </summary>
    public int rankToDisplay_anim ;

    public LevelScoreDetails() { }

    /// <summary>
    /// Leaves objContainer null and rankToDisplay_anim at 0.
    /// </summary>
    public LevelScoreDetails(string _userName, int _avatarId, int _score, int _rank, string _uID)
    {
        userName = _userName;
        avatarId = _avatarId;
        score = _score;
        rank = _rank;
        uID = _uID;
    }

    /// <summary>
    /// Leaves uID null, so entries built this way carry no identifier.
    /// </summary>
    public LevelScoreDetails(string _userName, int _avatarId, int _score, int _rank, Transform _objContainer, int _rankToDisplay_anim = 0)
    {
        userName = _userName;
        avatarId = _avatarId;
        score = _score;
        rank = _rank;
        objContainer = _objContainer;
        rankToDisplay_anim = _rankToDisplay_anim;
    }
}


[System.Serializable]
public class LeaderBoard
{
    public string uId;
    public string userName;
    public int avatarId;
    /// <summary>
    /// Key -Level Number, Value-scorePoints
    /// </summary>
    public Dictionary<int, int> levelDetails = new Dictionary<int, int>();
    /// <summary>
    /// Keeps the empty dictionary from the field initializer, so levelDetails is never null here.
    /// </summary>
    public LeaderBoard() { }
    
    /// <summary>
    /// Stores the caller's dictionary reference, so later edits on either side are shared; passing
    /// null leaves levelDetails null.
    /// </summary>
    public LeaderBoard(string _uId, string _userName, Dictionary<int, int> _levelDetails, int _avatarId )
    {
        uId = _uId;
        userName = _userName;
        levelDetails = _levelDetails;
        avatarId = _avatarId;
    }
}
[System.Serializable]
public class ReferenceUserClassForLeaderBoard
{
    public string UniqueId;
    public string userName;
    public int avatarId;
    public string Region;
    public int LastUnlockedLevel;
    public ReferenceUserClassForLeaderBoard() { }
    
    public ReferenceUserClassForLeaderBoard(string _uId, string _userName, int _avatarId, string _region, int _lastUnlockedLevel)
    {
        UniqueId = _uId;
        userName = _userName;
        avatarId = _avatarId;
        Region = _region;
        LastUnlockedLevel = _lastUnlockedLevel;
    }
}
