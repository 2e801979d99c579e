/*
 * Keeps a local cache of other players' per-level leaderboard scores in XML files under persistent
 * storage, one file per 100-level band named like "101_to_200.xml". It merges those files into the
 * shared static list `_leaderBoardDetails` and builds sorted score lists for the level being
 * started or completed. Bundled resources supply dummy names and dummy scores, which fill gaps for
 * early levels and for users without names. The order is: OnEnable subscribes to DataBaseManager
 * events and loads names, then dummy scores after 0.5 s and the XML band after 1 s. When reference
 * users arrive, OnReferenceUserFetched fills FinalUserList and requests level scores. The
 * OnUserLevelScoreFetched handler, AddDetailsInXMl, then writes `_leaderBoardDetails` back into
 * band files.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Singleton component whose XML bands, dummy data and `CurrentLevelScoreDetails` are shared by the
/// level start, level complete and database sync paths. Several public methods reassign the same
/// range fields before reading files.
/// </summary>
public class LeaderBoardManager_LC : Singleton<LeaderBoardManager_LC>
{
    /// <summary>
    /// The most recently loaded or created band document. AddDetailsInXMl and
    /// IsLevelDetailsAvailableInXML use a local variable with the same name, so that local shadows
    /// this field inside those methods.
    /// </summary>
    public XDocument xdoc_leaderboardData;
    private XDocument xdoc_dummyData;
    private XDocument xdoc_dummyNames;
    public List<string> DummyNames = new List<string>();
    /// <summary>
    /// Full set of dummy names. GetRandomName copies it back into DummyNames whenever DummyNames
    /// runs out.
    /// </summary>
    private List<string> DumyNamesMainList = new List<string>();

    /// <summary>
    /// ReferenceUserList is the candidate list for this component. FinalUserList receives at most
    /// leaderBoardUsersLimit of those candidates, after missing avatars and names have been filled
    /// in.
    /// </summary>
    public List<ReferenceUserClassForLeaderBoard> ReferenceUserList = new List<ReferenceUserClassForLeaderBoard>();
    public List<ReferenceUserClassForLeaderBoard> FinalUserList = new List<ReferenceUserClassForLeaderBoard>();

    /// <summary>
    /// Size of a level slot. Users whose stored maxlevel falls below the start of the player's
    /// current 25-level slot are skipped when a band is loaded.
    /// </summary>
    public int levelSlotLimit = 25;
    /// <summary>
    /// Number of levels covered by each XML file. For example, level 137 belongs to the band 101 to
    /// 200.
    /// </summary>
    private int XMLdataEntryLevelLimit = 100;
    /// <summary>
    /// Cap on FinalUserList. OnReferenceUserFetched replaces a value of 0 with 25.
    /// </summary>
    public int leaderBoardUsersLimit = 20;
    /// <summary>
    /// Gates the OnApplicationPause re-check. Nothing in this class sets it.
    /// </summary>
    public bool isSyncCompleted = false;

    private string directoryName = string.Empty;
    /// <summary>
    /// Static, so the merged user scores outlive this component. Entries are matched by uId:
    /// loading a band updates an existing entry rather than adding a second one.
    /// </summary>
    private static List<LeaderBoard> _leaderBoardDetails = new List<LeaderBoard>();
    /// <summary>
    /// Static list of dummy users dummy_1 to dummy_5. Those users are created only while the player
    /// is below level 5 and no leaderboard fetch has been recorded yet.
    /// </summary>
    public static List<LeaderBoard> DummyLeaderBoardDetails = new List<LeaderBoard>();
    private int minRangeForXML;
    private int maxRangeForXML;
    private int minSlotLevel = 0;
    /// <summary>
    /// Upper level of the band that CheckScoreDetailsXML last loaded. GetLevelDetailsOnlevelStart
    /// compares against it to decide whether a level lies past the loaded band.
    /// </summary>
    public int xmlSlotLastLevel;

    /// <summary>
    /// True only when the age flag and the remote config flag are both true.
    /// </summary>
    public bool isLeaderboardEneabled
    {
        get
        {
            if (Constants.isAgeAbove13 && FirebaseController.remoteConfig.leaderboard_lc)
                return true;
            else
                return false;
        }
    }
    /// <summary>
    /// Read-only access to the same static list the loaders and writers mutate. The list itself can
    /// still be modified by callers.
    /// </summary>
    public static List<LeaderBoard> LeaderBoardDetails
    {
        get
        {
            return _leaderBoardDetails;
        }
    }
    /// <summary>
    /// Maps a level number to the scores prepared at level start. GetLevelDetailsOnlevelStart
    /// clears it, so it holds at most one level at a time. GetPreviousLevelDetails may overwrite
    /// that entry.
    /// </summary>
    public Dictionary<int, List<LevelScoreDetails>> CurrentLevelScoreDetails = new Dictionary<int, List<LevelScoreDetails>>();

    /// <summary>
    /// Handlers are subscribed here and removed in OnDisable, so events are only handled while the
    /// component is enabled.
    /// </summary>
    void OnEnable()
    {
        DataBaseManager.OnReferenceUserForLeaderBoardFetched += OnReferenceUserFetched;
        DataBaseManager.OnUserLevelScoreFetched += OnUserLevelScoreFetched;
        // The folder name used when saving and creating folders is the encrypted form of the plain
        // name. The parse and exists calls receive the plain name together with their own flags.
        directoryName = DataEncryptor.GetEncryptedString("LeaderboardXMLs");
        // Names are loaded synchronously first, so GetRandomName has a pool when GetDummyUsersData
        // runs 0.5 s later.
        GetDummyNamesData();
        // Invoke takes method names as strings, so renaming either method breaks these delayed
        // calls without any compiler error.
        Invoke("GetDummyUsersData", 0.5f);
        Invoke("CheckScoreDetailsXML", 1f);
    }
    /// <summary>
    /// Builds the five dummy users from the DummyScores resource. Inside each &lt;Level&gt;
    /// element, the i-th &lt;score&gt; belongs to dummy_(i+1). Scores past the fifth find no user
    /// and are dropped.
    /// </summary>
    private void GetDummyUsersData()
    {
        // Runs only while the player has unlocked fewer than 5 levels and AddDetailsInXMl has
        // never stored a last fetched level. Both GetLevelDetails methods use dummy scores only
        // for levels 5 and below.
        if (UserProfile.LastUnlokedLevel < 5 && PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched", 0) == 0)
        {
            xdoc_dummyData = XMLParser.ParseXML("DummyScores", XMLParser.FileLocation.ApplicationResource, false, "None");

            if (xdoc_dummyData != null)
            {
                List<XElement> dummyUserDetails = new List<XElement>();
                dummyUserDetails = xdoc_dummyData.Root.Elements("Level").ToList();
                // Each call appends five more entries, because the list is static and never
                // cleared. Find then returns the first entry with a given uId.
                for (int i = 1; i <= 5; i++)
                {
                    DummyLeaderBoardDetails.Add(new LeaderBoard("dummy_" + i, GetRandomName, new Dictionary<int, int>(), Singleton<DataBaseManager>.Instance.GetUserRandomAvatarId(string.Empty)));
                }
                foreach (var dummy in dummyUserDetails)
                {
                    List<XElement> scorelist = new List<XElement>();
                    scorelist = dummy.Elements("score").ToList();
                    for (int i = 0; i < scorelist.Count; i++)
                    {
                        LeaderBoard details = DummyLeaderBoardDetails.Find(o => o.uId == "dummy_" + (i + 1));
                        if (details != null)
                        {
                            // A repeated level id for the same dummy keeps the first score and
                            // ignores the later ones.
                            if (!details.levelDetails.ContainsKey(dummy.Attribute("id").Value.TryParseInt()))
                            {
                                details.levelDetails.Add(dummy.Attribute("id").Value.TryParseInt(), scorelist[i].Attribute("value").Value.TryParseInt(5000));
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads a comma-separated name list from the DummyNames element of the LeaderboardName-dummy
    /// resource. It keeps a master copy and a shuffled working pool.
    /// </summary>
    private void GetDummyNamesData()
    {
        xdoc_dummyNames = XMLParser.ParseXML("LeaderboardName-dummy", XMLParser.FileLocation.ApplicationResource, false, "None");

        if (xdoc_dummyNames != null)
        {
            // If the root has no DummyNames element, Element returns null and reading Value
            // throws.
            XElement dummyUserNames = xdoc_dummyNames.Root.Element("DummyNames");
            string d = dummyUserNames.Value;
            DummyNames = d.Split(',').ToList();
            // Only empty entries and entries that are exactly one space are removed. Other entries
            // keep any surrounding spaces, so "Ann, Bob" yields "Ann" and " Bob".
            DummyNames.RemoveAll(o => string.IsNullOrEmpty(o) || o == " ");

            // The master copy is taken before the shuffle, and GetRandomName refills from it.
            DummyNames.ForEach(o =>
            {
                DumyNamesMainList.Add(o);
            });
            // Sorting by a fresh random key per element shuffles the pool.
            DummyNames = DummyNames.OrderBy(o => UnityEngine.Random.value).ToList();
        }
    }
    /// <summary>
    /// Reading this property consumes a name: it returns the first pooled name and removes it. Two
    /// reads therefore return different names until the pool runs out. Once empty, the pool is
    /// refilled from the master list and reshuffled, so names repeat only after a full cycle. If
    /// the master list is also empty, indexing [0] throws ArgumentOutOfRangeException.
    /// </summary>
    public string GetRandomName
    {
        get
        {
            if (DummyNames.Count == 0)
            {
                DumyNamesMainList.ForEach(o =>
                {
                    DummyNames.Add(o);
                });
                DummyNames = DummyNames.OrderBy(o => UnityEngine.Random.value).ToList();
            }
                
            // Remove deletes the first occurrence, which is this same element at index 0.
            string name = DummyNames[0];
            DummyNames.Remove(name);
            return name;
        }
    }

    /// <summary>
    /// Mirrors the subscriptions from OnEnable, so a disabled component does not receive database
    /// callbacks.
    /// </summary>
    void OnDisable()
    {
        DataBaseManager.OnReferenceUserForLeaderBoardFetched -= OnReferenceUserFetched;
        DataBaseManager.OnUserLevelScoreFetched -= OnUserLevelScoreFetched;
    }
    /// <summary>
    /// The scores fetched for users are persisted into the band XML files.
    /// </summary>
    private void OnUserLevelScoreFetched()
    {
        AddDetailsInXMl();
    }
    /// <summary>
    /// Copies reference users into FinalUserList up to leaderBoardUsersLimit. Along the way it
    /// patches invalid avatars and missing names, then asks DataBaseManager for these users' level
    /// scores.
    /// </summary>
    private void OnReferenceUserFetched()
    {
        if (leaderBoardUsersLimit == 0)
        {
            leaderBoardUsersLimit = 25;
        }
        // FinalUserList is not cleared here, so earlier entries count toward the cap. With a limit
        // of 20 and 18 entries already present, only the next 2 reference users are added and the
        // loop breaks.
        for (int i = 0; i < ReferenceUserList.Count; i++)
        {
            if (FinalUserList.Count < leaderBoardUsersLimit)
            {

                // An avatar id of 0, or one at or beyond the number of avatar images, gets
                // replaced. The replacement comes from GetUserRandomAvatarId, keyed by the user's
                // UniqueId.
                if (ReferenceUserList[i].avatarId == 0 ||
                    ReferenceUserList[i].avatarId >= UserProfile.instance.AvatarDetails.lst_avatarImages.Count)
                {
                    ReferenceUserList[i].avatarId = Singleton<DataBaseManager>.Instance.GetUserRandomAvatarId(ReferenceUserList[i].UniqueId);
                }

                // Empty names and the literal "Guest User" are shown with a dummy name instead,
                // which consumes one from the pool.
                if (string.IsNullOrEmpty(ReferenceUserList[i].userName) || ReferenceUserList[i].userName == "Guest User" || ReferenceUserList[i].userName == string.Empty)
                {
                    ReferenceUserList[i].userName = GetRandomName;
                }

                FinalUserList.Add(ReferenceUserList[i]);
            }
            else
                break;

        }
        // Scores are requested even when no users were added in this call.
        Singleton<DataBaseManager>.Instance.GetLevelScoreFronUID();
    }
    /// <summary>
    /// Loads the band file that contains the player's last unlocked level into
    /// `_leaderBoardDetails`, creating the file from the template first if it does not exist. For
    /// example, unlocked level 30 gives the file 1_to_100.xml and the slot 26 to 50, so
    /// minSlotLevel is 26.
    /// </summary>
    private void CheckScoreDetailsXML()
    {
        // Band bounds use the 100-level size. The slot start on the next lines uses the 25-level
        // size.
        Dictionary<string, int> minMaxRange = GetMinAndMaxRange(UserProfile.LastUnlokedLevel, XMLdataEntryLevelLimit);
        maxRangeForXML = minMaxRange["max"];
        minRangeForXML = minMaxRange["min"];


        Dictionary<string, int> minMaxRangeForSlot = GetMinAndMaxRange(UserProfile.LastUnlokedLevel, levelSlotLimit);
        minSlotLevel = minMaxRangeForSlot["min"];

        string fileName = minRangeForXML + "_to_" + maxRangeForXML + ".xml";
        // The existence check uses the plain folder name, while the folder is created under the
        // encrypted name in persistentDataPath.
        if (!XMLParser.DirectoryExists("LeaderboardXMLs"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/" + directoryName);
        }
        // A newly created file is a copy of the 1_to_25 template. Its User elements are read below
        // just like those of an existing file.
        if (!XMLParser.FileExists(directoryName + "/" + fileName, XMLParser.FileLocation.PersistantResource))
        {
            xdoc_leaderboardData = GetBasicXMLForUserData();
            if (xdoc_leaderboardData != null)
            {
                XMLParser.SaveXML(xdoc_leaderboardData, directoryName + "/" + fileName, true);
            }
        }
        else
        {
            xdoc_leaderboardData = XMLParser.ParseXML(fileName, XMLParser.FileLocation.PersistantResource, true, "LeaderboardXMLs");
        }
        if (xdoc_leaderboardData != null)
        {
            // Recorded even when the document has no users, so GetLevelDetailsOnlevelStart treats
            // levels up to this band end as already loaded.
            xmlSlotLastLevel = maxRangeForXML;
            List<XElement> usersList = new List<XElement>();
            usersList = xdoc_leaderboardData.Root.Elements("User").ToList();
            if (usersList.Count > 0)
            {
                foreach (var ele in usersList)
                {
                    int existingMaxLvl = ele.Attribute("maxlevel").Value.TryParseInt();
                    // Keeps users whose maxlevel is 0, or who reached at least the start of the
                    // player's current slot. With minSlotLevel 26, a user with maxlevel 20 is
                    // skipped and one with maxlevel 40 is kept.
                    if (existingMaxLvl == 0 || existingMaxLvl >= minSlotLevel)
                    {
                        Dictionary<int, int> levelDetails = new Dictionary<int, int>();
                        // Matching is by uid, so a user already in memory is updated in place
                        // instead of being added twice.
                        int userIndex = _leaderBoardDetails.FindIndex(o => o.uId == ele.Attribute("uid").Value);
                        if (userIndex == -1)
                        {
                            List<XElement> usrLevelList = new List<XElement>();
                            usrLevelList = ele.Elements("Level").ToList();
                            foreach (var d in usrLevelList)
                            {
                                int levelId = 0;
                                int.TryParse(d.Attribute("id").Value, out levelId);
                                int levelScore = 0;
                                int.TryParse(d.Attribute("score").Value, out levelScore);
                                // Level ids that fail to parse come out as 0 and are skipped. For
                                // a repeated id, the first score is kept.
                                if (levelId != 0 && !levelDetails.ContainsKey(levelId))
                                {
                                    levelDetails.Add(levelId, levelScore);
                                }
                            }
                            // Here the avatar id is parsed with int.Parse, so a non-numeric
                            // avatarid throws. The update branch below uses TryParseInt instead.
                            _leaderBoardDetails.Add(new LeaderBoard(ele.Attribute("uid").Value, ele.Attribute("username").Value, levelDetails, int.Parse(ele.Attribute("avatarid").Value)));
                            // Names held by real users are taken out of the dummy pool, so a dummy
                            // cannot show a real user's name.
                            DeleteNameFromList(ele.Attribute("username").Value);
                        }
                        else
                        {
                            List<XElement> usrLevelList = new List<XElement>();
                            usrLevelList = ele.Elements("Level").ToList();
                            foreach (var d in usrLevelList)
                            {
                                int levelId = 0;
                                int.TryParse(d.Attribute("id").Value, out levelId);
                                int levelScore = 0;
                                int.TryParse(d.Attribute("score").Value, out levelScore);
                                if (levelId != 0 && !levelDetails.ContainsKey(levelId))
                                {
                                    levelDetails.Add(levelId, levelScore);
                                }
                            }
                            // Replaces the whole level dictionary with this band's levels. Levels
                            // this user had from other bands are dropped from memory.
                            _leaderBoardDetails[userIndex].levelDetails = levelDetails;
                            _leaderBoardDetails[userIndex].userName = ele.Attribute("username").Value;
                            _leaderBoardDetails[userIndex].avatarId = ele.Attribute("avatarid").Value.TryParseInt();
                            DeleteNameFromList(ele.Attribute("username").Value);
                        }
                    }

                }
            }
        }
    }
    /// <summary>
    /// Writes every user in `_leaderBoardDetails` into the band file for the player's last unlocked
    /// level. Levels above that band go to the next band's file. Then it records the highest level
    /// seen and clears DataBaseManager's fetching flags.
    /// </summary>
    public void AddDetailsInXMl()
    {
        if (!XMLParser.DirectoryExists("LeaderboardXMLs"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/" + directoryName);
        }
        Dictionary<string, int> minMaxRange = GetMinAndMaxRange(UserProfile.LastUnlokedLevel, XMLdataEntryLevelLimit);
        int lastLevel = 0;
        // For example, with unlocked level 80 the current file is 1_to_100.xml and the next file
        // is 101_to_200.xml.
        string fileName = minMaxRange["min"] + "_to_" + minMaxRange["max"] + ".xml";
        // When the file is missing or cannot be parsed, the template copy is saved under this
        // band's name before users are added.
        XDocument xdoc_leaderboardData = XMLParser.ParseXML(fileName, XMLParser.FileLocation.PersistantResource, true, "LeaderboardXMLs");
        if (xdoc_leaderboardData == null)
        {
            xdoc_leaderboardData = GetBasicXMLForUserData();
            XMLParser.SaveXML(xdoc_leaderboardData, directoryName + "/" + fileName, true);
        }

        // lastLevel is shared across all users, so it ends as the highest level key found in any
        // user's scores.
        foreach (var details in _leaderBoardDetails)
        {
            Dictionary<int, int> dictOfXMLs = new Dictionary<int, int>();
            Dictionary<int, int> dictOfXMLsToUpdateNext = new Dictionary<int, int>();
            foreach (var l in details.levelDetails)
            {
                // Every level at or below the band maximum goes to the current file, including
                // levels below the band minimum. Everything above goes to the next file. With band
                // 1 to 100, level 150 goes to 101_to_200.xml.
                if (l.Key <= minMaxRange["max"])
                {
                    dictOfXMLs.Add(l.Key, l.Value);
                }
                else
                {
                    dictOfXMLsToUpdateNext.Add(l.Key, l.Value);
                }
                if (lastLevel < l.Key)
                    lastLevel = l.Key;
            }
            // Users with no levels for this file are left untouched in it.
            if (dictOfXMLs.Count > 0)
            {
                List<XElement> usersList = new List<XElement>();
                usersList = xdoc_leaderboardData.Root.Elements("User").ToList();
                // Users are matched by the uid attribute. An existing element has its name, avatar
                // and matching level scores overwritten, and new levels appended.
                int userIndex = usersList.FindIndex(o => o.Attribute("uid").Value == details.uId);
                if (userIndex == -1)
                {
                    XElement usr = new XElement("User", new XAttribute("uid", details.uId), new XAttribute("username", details.userName), new XAttribute("avatarid", details.avatarId));
                    DeleteNameFromList(details.userName);
                    foreach (var lvlDetails in dictOfXMLs)
                    {
                        XElement lvl = new XElement("Level", new XAttribute("id", lvlDetails.Key.ToString()), new XAttribute("score", lvlDetails.Value.ToString()));
                        usr.Add(lvl);
                    }
                    // minlevel and maxlevel describe only the levels written in this call, not
                    // every Level element the user already has in the file.
                    int maxlevel = dictOfXMLs.Max(o => o.Key);
                    int minlevel = dictOfXMLs.Min(o => o.Key);
                    // A newly built element never has minlevel yet, so for new users the else
                    // branch always adds both attributes.
                    if (usr.Attribute("minlevel") != null)
                    {
                        usr.Attribute("minlevel").SetValue(minlevel);
                        usr.Attribute("maxlevel").SetValue(maxlevel);
                    }
                    else
                    {
                        usr.Add(new XAttribute("minlevel", minlevel), new XAttribute("maxlevel", maxlevel));
                    }
                    xdoc_leaderboardData.Root.Add(usr);
                }
                else
                {
                    usersList[userIndex].Attribute("username").SetValue(details.userName);
                    usersList[userIndex].Attribute("avatarid").SetValue(details.avatarId);
                    DeleteNameFromList(details.userName);
                    List<XElement> usrLevelList = new List<XElement>();
                    usrLevelList = usersList[userIndex].Elements("Level").ToList();
                    foreach (var lvlData in dictOfXMLs)
                    {
                        int lvlIndex = usrLevelList.FindIndex(o => o.Attribute("id").Value == lvlData.Key.ToString());
                        if (lvlIndex != -1)
                        {
                            usrLevelList[lvlIndex].Attribute("score").SetValue(lvlData.Value);
                        }
                        else
                        {
                            XElement lvl = new XElement("Level", new XAttribute("id", lvlData.Key.ToString()), new XAttribute("score", lvlData.Value.ToString()));
                            usersList[userIndex].Add(lvl);
                        }
                    }
                    int maxlevel = dictOfXMLs.Max(o => o.Key);
                    int minlevel = dictOfXMLs.Min(o => o.Key);
                    if (usersList[userIndex].Attribute("minlevel") != null)
                    {
                        usersList[userIndex].Attribute("minlevel").SetValue(minlevel);
                        usersList[userIndex].Attribute("maxlevel").SetValue(maxlevel);
                    }
                    else
                    {
                        usersList[userIndex].Add(new XAttribute("minlevel", minlevel), new XAttribute("maxlevel", maxlevel));
                    }
                }
                // The current file is saved once for each user that had levels for it.
                XMLParser.SaveXML(xdoc_leaderboardData, directoryName + "/" + fileName, true);

            }
            // Same create-or-update steps as above, applied to the next band's file with the
            // levels above the current band.
            if (dictOfXMLsToUpdateNext.Count > 0)
            {
                // The next file's name is the current band shifted up by 100 levels.
                string fileName2 = (minMaxRange["min"] + XMLdataEntryLevelLimit) + "_to_" + (minMaxRange["max"] + XMLdataEntryLevelLimit) + ".xml";

                XDocument xdoc_leaderboardData2 = XMLParser.ParseXML(fileName2, XMLParser.FileLocation.PersistantResource, true, "LeaderboardXMLs");
                if (xdoc_leaderboardData2 == null)
                {
                    xdoc_leaderboardData2 = GetBasicXMLForUserData();
                    XMLParser.SaveXML(xdoc_leaderboardData2, directoryName + "/" + fileName2, true);
                }
                List<XElement> usersList2 = new List<XElement>();
                usersList2 = xdoc_leaderboardData2.Root.Elements("User").ToList();
                int userIndex2 = usersList2.FindIndex(o => o.Attribute("uid").Value == details.uId);
                if (userIndex2 == -1)
                {
                    XElement usr = new XElement("User", new XAttribute("uid", details.uId), new XAttribute("username", details.userName), new XAttribute("avatarid", details.avatarId));
                    DeleteNameFromList(details.userName);
                    foreach (var lvlDetails in dictOfXMLsToUpdateNext)
                    {
                        XElement lvl = new XElement("Level", new XAttribute("id", lvlDetails.Key.ToString()), new XAttribute("score", lvlDetails.Value.ToString()));
                        usr.Add(lvl);
                    }
                    int maxlevel = dictOfXMLsToUpdateNext.Max(o => o.Key);
                    int minlevel = dictOfXMLsToUpdateNext.Min(o => o.Key);
                    if (usr.Attribute("minlevel") != null)
                    {
                        usr.Attribute("minlevel").SetValue(minlevel);
                        usr.Attribute("maxlevel").SetValue(maxlevel);
                    }
                    else
                    {
                        usr.Add(new XAttribute("minlevel", minlevel), new XAttribute("maxlevel", maxlevel));
                    }
                    xdoc_leaderboardData2.Root.Add(usr);
                }
                else
                {
                    usersList2[userIndex2].Attribute("username").SetValue(details.userName);
                    usersList2[userIndex2].Attribute("avatarid").SetValue(details.avatarId);
                    DeleteNameFromList(details.userName);
                    List<XElement> usrLevelList = new List<XElement>();
                    usrLevelList = usersList2[userIndex2].Elements("Level").ToList();
                    foreach (var lvlData in dictOfXMLsToUpdateNext)
                    {
                        int lvlIndex = usrLevelList.FindIndex(o => o.Attribute("id").Value == lvlData.Key.ToString());
                        if (lvlIndex != -1)
                        {
                            usrLevelList[lvlIndex].Attribute("score").SetValue(lvlData.Value);
                        }
                        else
                        {
                            XElement lvl = new XElement("Level", new XAttribute("id", lvlData.Key.ToString()), new XAttribute("score", lvlData.Value.ToString()));
                            usersList2[userIndex2].Add(lvl);
                        }
                    }
                    int maxlevel = dictOfXMLsToUpdateNext.Max(o => o.Key);
                    int minlevel = dictOfXMLsToUpdateNext.Min(o => o.Key);
                    if (usersList2[userIndex2].Attribute("minlevel") != null)
                    {
                        usersList2[userIndex2].Attribute("minlevel").SetValue(minlevel);
                        usersList2[userIndex2].Attribute("maxlevel").SetValue(maxlevel);
                    }
                    else
                    {
                        usersList2[userIndex2].Add(new XAttribute("minlevel", minlevel), new XAttribute("maxlevel", maxlevel));
                    }
                }
                XMLParser.SaveXML(xdoc_leaderboardData2, directoryName + "/" + fileName2, true);
            }
        }
        // GetDummyUsersData, GetLevelDetailsOnlevelStart and GetNextSlotLevelData all read this
        // stored level. It stays 0 when no user has any level.
        PlayerPrefs.SetInt("LeaderBoard_LastLevelFetched", lastLevel);
        // Clears DataBaseManager's fetch flags once the write pass is done.
        Singleton<DataBaseManager>.Instance.doFetchDataForLeaderBoard = false;
        Singleton<DataBaseManager>.Instance.isFetchingDataOnLevelComplete = false;
        Singleton<DataBaseManager>.Instance.isFetchingDataOnLaunch = false;
    }

    /// <summary>
    /// Removes one occurrence of a real username from the working pool. Names already consumed are
    /// unaffected, and the master list is never changed.
    /// </summary>
    private void DeleteNameFromList(string username)
    {
        if (DummyNames.Count > 0)
        {
            if (DummyNames.Contains(username))
            {
                DummyNames.Remove(username);
            }
        }
    }
    /// <summary>
    /// Loads the band file for the given level into `_leaderBoardDetails`. It returns true only if
    /// that file already existed and holds at least one User element, even when the slot filter
    /// then skips all of them. A missing file is created from the template and returns false.
    /// </summary>
    public bool IsLevelDetailsAvailableInXML(int lastUnlockedLevel)
    {
        // The file comes from the band of the passed level. The range fields and the slot filter
        // below come from the player's last unlocked level instead.
        Dictionary<string, int> minMaxRangeForXML = GetMinAndMaxRange(lastUnlockedLevel, XMLdataEntryLevelLimit);
        Dictionary<string, int> minMaxRange = GetMinAndMaxRange(UserProfile.LastUnlokedLevel, XMLdataEntryLevelLimit);
        maxRangeForXML = minMaxRange["max"];
        minRangeForXML = minMaxRange["min"];

        Dictionary<string, int> minMaxRangeForSlot = GetMinAndMaxRange(UserProfile.LastUnlokedLevel, levelSlotLimit);
        minSlotLevel = minMaxRangeForSlot["min"];

        // For example, lastUnlockedLevel 150 reads 101_to_200.xml. If the player's own unlocked
        // level is 30, minSlotLevel is still 26.
        string fileName = minMaxRangeForXML["min"] + "_to_" + minMaxRangeForXML["max"] + ".xml";
        XDocument xdoc_leaderboardData = XMLParser.ParseXML(fileName, XMLParser.FileLocation.PersistantResource, true, "LeaderboardXMLs");
        // A file that fails to parse is also treated as missing and gets overwritten with the
        // template.
        if (xdoc_leaderboardData == null)
        {
            xdoc_leaderboardData = GetBasicXMLForUserData();
            XMLParser.SaveXML(xdoc_leaderboardData, directoryName + "/" + fileName, true);
            this.xdoc_leaderboardData = xdoc_leaderboardData;
            return false;
        }
        else
        {
            this.xdoc_leaderboardData = xdoc_leaderboardData;
            List<XElement> usersList = new List<XElement>();
            usersList = xdoc_leaderboardData.Root.Elements("User").ToList();
            // This merge matches CheckScoreDetailsXML, except that loaded usernames are not
            // removed from the dummy pool.
            if (usersList.Count > 0)
            {
                foreach (var ele in usersList)
                {
                    int existingMaxLvl = ele.Attribute("maxlevel").Value.TryParseInt();
                    if (existingMaxLvl == 0 || existingMaxLvl >= minSlotLevel)
                    {
                        Dictionary<int, int> levelDetails = new Dictionary<int, int>();
                        int userIndex = _leaderBoardDetails.FindIndex(o => o.uId == ele.Attribute("uid").Value);
                        if (userIndex == -1)
                        {
                            List<XElement> usrLevelList = new List<XElement>();
                            usrLevelList = ele.Elements("Level").ToList();
                            foreach (var d in usrLevelList)
                            {
                                int levelId = 0;
                                int.TryParse(d.Attribute("id").Value, out levelId);
                                int levelScore = 0;
                                int.TryParse(d.Attribute("score").Value, out levelScore);
                                if (levelId != 0 && !levelDetails.ContainsKey(levelId))
                                {
                                    levelDetails.Add(levelId, levelScore);
                                }
                            }
                            _leaderBoardDetails.Add(new LeaderBoard(ele.Attribute("uid").Value, ele.Attribute("username").Value, levelDetails, int.Parse(ele.Attribute("avatarid").Value)));
                        }
                        else
                        {
                            List<XElement> usrLevelList = new List<XElement>();
                            usrLevelList = ele.Elements("Level").ToList();
                            foreach (var d in usrLevelList)
                            {
                                int levelId = 0;
                                int.TryParse(d.Attribute("id").Value, out levelId);
                                int levelScore = 0;
                                int.TryParse(d.Attribute("score").Value, out levelScore);
                                if (levelId != 0 && !levelDetails.ContainsKey(levelId))
                                {
                                    levelDetails.Add(levelId, levelScore);
                                }
                            }
                            _leaderBoardDetails[userIndex].levelDetails = levelDetails;
                            _leaderBoardDetails[userIndex].userName = ele.Attribute("username").Value;
                            _leaderBoardDetails[userIndex].avatarId = ele.Attribute("avatarid").Value.TryParseInt();
                        }
                    }
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Builds the score list for the level being started from users in memory, with dummies as a
    /// fallback for early levels. It may then load more data depending on how far past this level
    /// the stored fetch reaches.
    /// </summary>
    public void GetLevelDetailsOnlevelStart(int levelNumber)
    {
        CurrentLevelScoreDetails.Clear();
        List<LevelScoreDetails> scoreDetails = new List<LevelScoreDetails>();
        // With no users in memory, nothing is stored for this level.
        // GetLevelDetailsOnLevelComplete then takes its own else branch.
        if (_leaderBoardDetails.Count > 0)
        {
            _leaderBoardDetails.ForEach(o =>
            {
                if (o.levelDetails.ContainsKey(levelNumber))
                {
                    scoreDetails.Add(new LevelScoreDetails(o.userName, o.avatarId, o.levelDetails[levelNumber], 0, o.uId));
                }
            });

            // Dummy scores are used only for levels 1 to 5, and only when no real user has a score
            // for the level.
            if (levelNumber <= 5 && scoreDetails.Count == 0)
            {
                DummyLeaderBoardDetails.ForEach(o =>
                {
                    if (o.levelDetails.ContainsKey(levelNumber))
                    {
                        scoreDetails.Add(new LevelScoreDetails(o.userName, o.avatarId, o.levelDetails[levelNumber], 0, o.uId));
                    }
                });
            }
            // The entry is stored even when empty. GetLevelDetailsOnLevelComplete adds dummy
            // scores when it finds this entry empty.
            CurrentLevelScoreDetails.Add(levelNumber, scoreDetails);

            // Reloading happens only when the stored last fetched level is above this level,
            // meaning scores for this level should exist.
            if (PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched", 0) > levelNumber)
            {
                // This level lies past the band that was loaded last, so the band for the player's
                // unlocked level is reloaded. The list stored above is not rebuilt.
                if (levelNumber > xmlSlotLastLevel)
                {
                    CheckScoreDetailsXML();
                }
                else if (scoreDetails.Count <= 0 && levelNumber < UserProfile.LastUnlokedLevel)
                {
                    // The player is replaying an earlier level with no scores, so that level's own
                    // band is loaded. The stored list may be replaced there.
                    GetPreviousLevelDetails(levelNumber);
                }
                else if (scoreDetails.Count <= 0 && levelNumber == UserProfile.LastUnlokedLevel)
                {
                    // No scores exist for the player's current level, so the current band is
                    // reloaded. The list already stored stays as it is.
                    CheckScoreDetailsXML();
                }
            }
        }
    }
    /// <summary>
    /// Loads the band that contains levelNumber, which may be older than the player's current band.
    /// It merges it into `_leaderBoardDetails` and rebuilds that level's score list only if the
    /// file already existed and some kept user has a positive score for the level.
    /// </summary>
    public void GetPreviousLevelDetails(int levelNumber)
    {
        bool isCurrentLevelUserExist = false;
        bool isXMLFileNew = false;
        // The band comes from the requested level. The slot filter still comes from the unlocked
        // level, so users who have not reached the player's current slot are skipped even in older
        // bands.
        Dictionary<string, int> minMaxRange = GetMinAndMaxRange(levelNumber, XMLdataEntryLevelLimit);
        maxRangeForXML = minMaxRange["max"];
        minRangeForXML = minMaxRange["min"];

        Dictionary<string, int> minMaxRangeForSlot = GetMinAndMaxRange(UserProfile.LastUnlokedLevel, levelSlotLimit);
        minSlotLevel = minMaxRangeForSlot["min"];

        string fileName = minRangeForXML + "_to_" + maxRangeForXML + ".xml";
        if (!XMLParser.DirectoryExists("LeaderboardXMLs"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/" + directoryName);
        }
        // A missing file is created from the template and flagged as new. A new file never
        // rebuilds the score list below.
        if (!XMLParser.FileExists(directoryName + "/" + fileName, XMLParser.FileLocation.PersistantResource))
        {
            isXMLFileNew = true;
            xdoc_leaderboardData = GetBasicXMLForUserData();
            if (xdoc_leaderboardData != null)
            {
                XMLParser.SaveXML(xdoc_leaderboardData, directoryName + "/" + fileName, true);
            }
        }
        else
        {
            xdoc_leaderboardData = XMLParser.ParseXML(fileName, XMLParser.FileLocation.PersistantResource, true, "LeaderboardXMLs");
        }
        if (xdoc_leaderboardData != null)
        {
            List<XElement> usersList = new List<XElement>();
            usersList = xdoc_leaderboardData.Root.Elements("User").ToList();
            if (usersList.Count > 0)
            {
                foreach (var ele in usersList)
                {
                    int existingMaxLvl = ele.Attribute("maxlevel").Value.TryParseInt();
                    if (existingMaxLvl == 0 || existingMaxLvl >= minSlotLevel)
                    {
                        Dictionary<int, int> levelDetails = new Dictionary<int, int>();
                        int userIndex = _leaderBoardDetails.FindIndex(o => o.uId == ele.Attribute("uid").Value);
                        if (userIndex == -1)
                        {
                            List<XElement> usrLevelList = new List<XElement>();
                            usrLevelList = ele.Elements("Level").ToList();
                            foreach (var d in usrLevelList)
                            {
                                int levelId = 0;
                                int.TryParse(d.Attribute("id").Value, out levelId);
                                int levelScore = 0;
                                int.TryParse(d.Attribute("score").Value, out levelScore);
                                // Only users that pass the slot filter can set this flag, and a
                                // score of 0 does not count.
                                if (levelId == levelNumber && levelScore > 0)
                                {
                                    isCurrentLevelUserExist = true;
                                }
                                if (levelId != 0 && !levelDetails.ContainsKey(levelId))
                                {
                                    levelDetails.Add(levelId, levelScore);
                                }
                            }
                            _leaderBoardDetails.Add(new LeaderBoard(ele.Attribute("uid").Value, ele.Attribute("username").Value, levelDetails, int.Parse(ele.Attribute("avatarid").Value)));
                        }
                        else
                        {
                            List<XElement> usrLevelList = new List<XElement>();
                            usrLevelList = ele.Elements("Level").ToList();
                            foreach (var d in usrLevelList)
                            {
                                int levelId = 0;
                                int.TryParse(d.Attribute("id").Value, out levelId);
                                int levelScore = 0;
                                int.TryParse(d.Attribute("score").Value, out levelScore);
                                if (levelId == levelNumber && levelScore > 0)
                                {
                                    isCurrentLevelUserExist = true;
                                }
                                // Unlike the other loaders, this branch adds only missing levels
                                // to the existing dictionary. Scores already in memory from other
                                // bands are kept, and existing levels are not overwritten.
                                if (levelId != 0 && !_leaderBoardDetails[userIndex].levelDetails.ContainsKey(levelId))
                                {
                                    _leaderBoardDetails[userIndex].levelDetails.Add(levelId, levelScore);
                                }
                            }
                            _leaderBoardDetails[userIndex].userName = ele.Attribute("username").Value;
                            _leaderBoardDetails[userIndex].avatarId = ele.Attribute("avatarid").Value.TryParseInt();
                        }
                    }

                }
            }

            // If no kept user has a score for the level, CurrentLevelScoreDetails stays as
            // GetLevelDetailsOnlevelStart left it.
            if (!isXMLFileNew && isCurrentLevelUserExist)
            {
                List<LevelScoreDetails> scoreDetails = new List<LevelScoreDetails>();
                if (_leaderBoardDetails.Count > 0)
                {
                    _leaderBoardDetails.ForEach(o =>
                    {
                        if (o.levelDetails.ContainsKey(levelNumber))
                        {
                            scoreDetails.Add(new LevelScoreDetails(o.userName, o.avatarId, o.levelDetails[levelNumber], 0, o.uId));
                        }
                    });

                    if (levelNumber <= 5 && scoreDetails.Count == 0)
                    {
                        DummyLeaderBoardDetails.ForEach(o =>
                        {
                            if (o.levelDetails.ContainsKey(levelNumber))
                            {
                                scoreDetails.Add(new LevelScoreDetails(o.userName, o.avatarId, o.levelDetails[levelNumber], 0, o.uId));
                            }
                        });
                    }
                    // Indexer assignment adds the key or replaces the entry stored at level start.
                    CurrentLevelScoreDetails[levelNumber] = scoreDetails;
                }
            }
        }
    }
    /// <summary>
    /// Returns the level's leaderboard with the player's current score included, sorted from
    /// highest to lowest. OrderByDescending is stable, so ties keep insertion order.
    /// </summary>
    public List<LevelScoreDetails> GetLevelDetailsOnLevelComplete(int levelNumber, int currentScore)
    {
        List<LevelScoreDetails> scoreDetails = new List<LevelScoreDetails>();

        if (CurrentLevelScoreDetails.ContainsKey(levelNumber))
        {
            // An empty list from level start means no real scores were found. Dummy scores for
            // this level are added here without any level 5 limit, but dummy users only exist
            // while the player is an early beginner.
            if(CurrentLevelScoreDetails[levelNumber].Count == 0)
            {
                DummyLeaderBoardDetails.ForEach(o =>
                {
                    if (o.levelDetails.ContainsKey(levelNumber))
                    {
                        scoreDetails.Add(new LevelScoreDetails(o.userName, o.avatarId, o.levelDetails[levelNumber], 0, o.uId));
                    }
                });
            }
            // Other users come first and the player is appended last. With equal scores, the
            // player therefore sorts below the others.
            scoreDetails.AddRange(CurrentLevelScoreDetails[levelNumber]);
            scoreDetails.Add(new LevelScoreDetails(UserProfile.instance.GetUserName(), UserProfile.avatarId, currentScore, 0, UserProfile.uniqueId));
            scoreDetails = scoreDetails.OrderByDescending(o => o.score).ToList();
        }
        else
        {
            // This branch runs when level start stored nothing. The player is added first here, so
            // on equal scores the player sorts above the others.
            scoreDetails.Add(new LevelScoreDetails(UserProfile.instance.GetUserName(), UserProfile.avatarId, currentScore, 0, UserProfile.uniqueId));
            if (_leaderBoardDetails.Count > 0)
            {
                _leaderBoardDetails.ForEach(o =>
                {
                    if (o.levelDetails.ContainsKey(levelNumber))
                    {
                        scoreDetails.Add(new LevelScoreDetails(o.userName, o.avatarId, o.levelDetails[levelNumber], 0, o.uId));
                    }
                });
                scoreDetails = scoreDetails.OrderByDescending(o => o.score).ToList();
            }
            // A count of 1 or less means only the player is in the list, so dummy scores fill the
            // board for levels up to 5.
            if (levelNumber <= 5 && scoreDetails.Count <= 1)
            {
                DummyLeaderBoardDetails.ForEach(o =>
                {
                    if (o.levelDetails.ContainsKey(levelNumber))
                    {
                        scoreDetails.Add(new LevelScoreDetails(o.userName, o.avatarId, o.levelDetails[levelNumber], 0, o.uId));
                    }
                });
                scoreDetails = scoreDetails.OrderByDescending(o => o.score).ToList();
            }
        }
        return scoreDetails;
    }

    /// <summary>
    /// Returns the bundled 1_to_25 resource, used as the starting content of every new band file,
    /// or null if it cannot be parsed. Callers that pass the result straight to SaveXML or read
    /// Root do not check for null.
    /// </summary>
    public XDocument GetBasicXMLForUserData()
    {
        XDocument docData = XMLParser.ParseXML("1_to_25", XMLParser.FileLocation.ApplicationResource, false, "None");
        if (docData != null)
        {
            return docData;
        }
        return null;
    }

    /// <summary>
    /// Rounds levelNumber up to a multiple of maxSlotLimit to get the band maximum; the minimum is
    /// maxSlotLimit minus 1 below it. For example, 137 with 100 gives 200 and 101, and 100 with 100
    /// gives 100 and 1. 30 with 25 gives 50 and 26.
    /// </summary>
    private Dictionary<string, int> GetMinAndMaxRange(int levelNumber, int maxSlotLimit)
    {
        Dictionary<string, int> minMaxRange = new Dictionary<string, int>();
        float Division = ((float)levelNumber / (float)maxSlotLimit);
        // When the division is exact, the level is itself a band end, so no extra band is added. A
        // level of 0 gives max 0 and min -99 for a limit of 100.
        int maxRange = ((int)Division + (Division == (int)Division ? 0 : 1)) * maxSlotLimit;
        minMaxRange.Add("max", maxRange);
        minMaxRange.Add("min", maxRange - (maxSlotLimit - 1));
        return minMaxRange;
    }
    /// <summary>
    /// Unity calls this both when the app pauses and when it resumes, and the check runs in both
    /// cases once isSyncCompleted is set.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (isSyncCompleted)
        {
            GetNextSlotLevelData();
        }
    }
    /// <summary>
    /// Asks DataBaseManager to check the user's last unlocked level unless the stored fetch is more
    /// than 10 levels ahead of the player.
    /// </summary>
    public void GetNextSlotLevelData()
    {
        // If nothing was stored, the default equals the unlocked level, so the difference is 0 and
        // the check runs. With fetched 60 and unlocked 45 the difference is 15 and the call is
        // skipped. With unlocked 52 it is 8, so the call runs.
        if (PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched", UserProfile.LastUnlokedLevel) - UserProfile.LastUnlokedLevel <= 10)
        {
            Singleton<DataBaseManager>.Instance.CheckExistingUserLastUnlockedLevel();
        }
    }
}
