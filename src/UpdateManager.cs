/*
 * Loads the definitions of runtime (downloaded) episodes from persistent storage into
 * EpisodeDetails and the shared frequency and hard-level lists, and asks DataBaseManager to
 * download any missing episode or level XML. Start waits for the game to load, subscribes to the
 * download event, deletes cached files of episodes that became static after a version change, and
 * parses episodes already on disk. CheckForNewEpisode is the public entry: it stores the reported
 * level count per app version in PlayerPrefs and either starts the download chain or defers it
 * while a download is pending. StartNewEpisodeDownload and ParseXMLDataToList call each other, so
 * episodes are handled one after another in ascending order. XMLParser holds the static file
 * helpers they use.
 */
#region

using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Linq;

#endregion

public class UpdateManager : Singleton<UpdateManager>
{
    #region Variables

	[HideInInspector]
	public int NewEpisodeNumberToAdd = 0;

    //--Runtime Data Details
    [HideInInspector]
    public List<RuntimeEpisodeDetails> EpisodeDetails = new List<RuntimeEpisodeDetails>();

    /// <summary>
    /// Filled only by AddHintData, with one TipData for each level listed in a tip.
    /// </summary>
    [HideInInspector]
    public List<TipData> LevelHintDetails = new List<TipData>();

    [HideInInspector]
    public List<EpisodeCompleteRewardData> RuntimeEpisodeRewardData = new List<EpisodeCompleteRewardData>();

    /// <summary>
    /// Each of the three frequency lists is the union of the positive values from every parsed
    /// episode, with each value kept once.
    /// </summary>
    [HideInInspector]
    public List<int> rateusPopupFrequency = new List<int>();

    [HideInInspector]
    public List<int> rateusButtonFrequency = new List<int>();

    [HideInInspector]
    public List<int> FBLoginFrequency = new List<int>();

    //--XML File 
    string Episode_XML_Name = "Episode-";
    /// <summary>
    /// GetEpisodeBucketName replaces ### with the episode number; episode 12 gives
    /// runtime-episodes/episode-12-xmls.
    /// </summary>
    string episodeBucketName = "runtime-episodes/episode-###-xmls";
    /// <summary>
    /// Episode N covers levels (N-1)*40+1 to N*40 here; other methods use
    /// UserProfile.EpisodeTotalLevels or the XML's TotalLevels instead.
    /// </summary>
    private int TotalLevelInEpisode = 40;

    //--Temp variables
    private bool downloadingXML = false;
    /// <summary>
    /// downloadingXML is set whenever a request is sent and cleared in OnXmlDownloadComplete; while
    /// it is set, CheckForNewEpisode raises this flag instead of starting a second chain, and
    /// CheckAndCallDataParse runs the deferred check later.
    /// </summary>
    private bool callAfterDownloadDone = false;
    /// <summary>
    /// Holds a document only while one episode is being parsed; reset to null right after.
    /// </summary>
    private XDocument xdoc_EpisodeXML;

    #endregion
    #region UnityFunctions
    // Use this for initialization
    IEnumerator Start()
    {
        // Later steps use UserProfile.instance, GameController and the episode screen, so nothing
        // runs until the game has loaded.
        yield return new WaitUntil(() => MainScreen.isGameLoaded);

        // Subscribed before any download request is sent, so no completion is missed; removed in
        // OnDisable.
        DataBaseManager.OnEpisodeXMLDownloaded += OnXmlDownloadComplete;
        if (PlayerPrefs.HasKey("OldVersion"))
        {
            // Reached only when the key exists, so a first launch deletes nothing.
            string oldversion = PlayerPrefs.GetString("OldVersion", UserProfile.instance.AppVersion);
            if (oldversion != UserProfile.instance.AppVersion)
            {
                // When the key is missing the current static count is used, which makes
                // DeleteOldFiles do nothing because it needs a strictly larger count.
                int lastEpisodes = PlayerPrefs.GetInt("lastVersionStaticEpisodes", UserProfile.instance.staticEpisodes);
                DeleteOldFiles(lastEpisodes);
            }
        }
        // Saves the current version and static count so the next launch can detect a change.
        PlayerPrefs.SetString("OldVersion", UserProfile.instance.AppVersion);
        PlayerPrefs.SetInt("lastVersionStaticEpisodes", UserProfile.instance.staticEpisodes);
        AddEpisodeDataIfAvailable();
    }

    #endregion

    private void AddEpisodeDataIfAvailable()
    {
        // Holds the highest total level count reported for this app version by CheckForNewEpisode,
        // or 0 if none.
        int LevelUpdateStorage = PlayerPrefs.GetInt("LevelUpdateForVersion_" + UserProfile.instance.AppVersion, 0);
        if (LevelUpdateStorage > UserProfile.TotalLevels && PlayerPrefs.GetInt("LevelUpdateForVersion_" + UserProfile.instance.AppVersion, 0) != 0)
        {
            int NewVersionLevels = PlayerPrefs.GetInt("LevelUpdateForVersion_" + UserProfile.instance.AppVersion, 0);
            // With 520 stored levels and 10 static episodes: 520 - 400 = 120 new levels, so
            // RuntimeEpisodes = 3 and the loop visits episodes 11 to 13. Integer division drops a
            // partial episode, so 130 new levels also give 3.
            int NewLevels = NewVersionLevels - UserProfile.instance.staticEpisodes * TotalLevelInEpisode;
            if (NewLevels > 0)
            {
                UserProfile.instance.RuntimeEpisodes = NewLevels / TotalLevelInEpisode;
            }
            for (int i = UserProfile.instance.staticEpisodes + 1; i <= UserProfile.instance.staticEpisodes + UserProfile.instance.RuntimeEpisodes; i++)
            {
                // Only episodes already marked as downloaded are read here; nothing is requested
                // from the network.
                if (PlayerPrefs.GetInt("RuntimeEpisode_" + i + "_xmlDownloaded", 0) > 0)
                {
                    bool parseXmlEpisodeData = true;
                    // Episodes already parsed (IsDone) are skipped, so a second call does not
                    // parse them again.
                    if (EpisodeDetails != null && EpisodeDetails.Count > 0 && EpisodeDetails.Find(o => o.EpisodeNumber == i) != null && EpisodeDetails.Find(o => o.EpisodeNumber == i).IsDone)
                    {
                        parseXmlEpisodeData = false;
                    }
                    if (parseXmlEpisodeData)
                    {
                        // A null result means the episode file is not on disk, and that episode is
                        // just skipped.
                        xdoc_EpisodeXML = UserProfile.instance.CheckIfLevelExists(Episode_XML_Name + i, XMLParser.PersistantDirectory.Episodelevels.ToString());
                        if (xdoc_EpisodeXML != null)
                        {
                            ParseXMLDataToList(xdoc_EpisodeXML, i);
                        }
                        xdoc_EpisodeXML = null;
                    }
                }
            }
        }
    }

    #region Method : On Xml Download Complete

    //======================================================================================================================
    private void ParseXMLDataToList(XDocument xdoc, int EpisodeNumber)
    {
        XElement xRoot = xdoc.Root;
        // TotalLevels is read first because CheckForAllAvailableXML needs it; if any level file is
        // missing, nothing from this episode is stored and the method ends.
        int totalLevels = int.Parse(xdoc.Root.Element("TotalLevels").Attribute("value").Value);
        if (CheckForAllAvailableXML(EpisodeNumber, totalLevels))
        {
            RuntimeEpisodeDetails data = new RuntimeEpisodeDetails();
            data.TotalLevels = totalLevels;
            // The list key comes from the XML's EpisodeNumber, while the PlayerPrefs flag and the
            // next download use the EpisodeNumber argument.
            data.EpisodeNumber = int.Parse(xRoot.Element("EpisodeNumber").Attribute("value").Value);
            data.EpisodeName = xRoot.Element("EpisodeName").Attribute("value").Value;

            int value = 0;
            // Each frequency attribute is a comma-separated list; entries TryParseInt cannot read
            // become 0 and are skipped like other non-positive values. "5,abc,5,12" adds 5 and 12
            // once each.
            xRoot.Element("Frequencies").Element("RateButton").Attribute("value").Value.Split(',').ToList().ForEach(o =>
                {
                    value = ExtentionMethods.TryParseInt(o, 0);
                    if (value > 0 && !rateusButtonFrequency.Contains(value))
                        rateusButtonFrequency.Add(value);
                });

            value = 0;
            xRoot.Element("Frequencies").Element("RatePopup").Attribute("value").Value.Split(',').ToList().ForEach(o =>
                {
                    value = ExtentionMethods.TryParseInt(o, 0);
                    if (value > 0 && !rateusPopupFrequency.Contains(value))
                        rateusPopupFrequency.Add(value);
                });

            value = 0;
            xRoot.Element("Frequencies").Element("FbLogin").Attribute("value").Value.Split(',').ToList().ForEach(o =>
                {
                    value = ExtentionMethods.TryParseInt(o, 0);
                    if (value > 0 && !FBLoginFrequency.Contains(value))
                        FBLoginFrequency.Add(value);
                });
            value = 0;
            // Hard levels go into UserProfile's shared list, not into this episode's data.
            xRoot.Element("HardLevelDetails").Attribute("value").Value.Split(',').ToList().ForEach(o =>
                {
                    value = ExtentionMethods.TryParseInt(o, 0);
                    if (value > 0 && !UserProfile.instance.HardLevelDataFromList.Contains(value))
                        UserProfile.instance.HardLevelDataFromList.Add(value);
                });

            xRoot.Element("LevelSymbols").Elements("symbol").ToList().ForEach(o =>
                {
                    // The id attribute is cast to LevelSymbol after int.Parse, which throws on a
                    // non-numeric id.
                    data.levelsymbols.Add(new LevelSymbolData(o.Attribute("LevelNos").Value, (LevelSymbol)int.Parse(o.Attribute("id").Value),o.Attribute("hardLevel").Value));
                });
            List<XElement> lstHint = xRoot.Element("LevelSymbols").Elements("symbol").ToList();
            lstHint.ForEach(o =>
                {
                });
            data.IsDone = true;
            // An existing entry with the same number is replaced, so parsing again never adds a
            // duplicate.
            int index = EpisodeDetails.FindIndex(o => o.EpisodeNumber == data.EpisodeNumber);
            if (index == -1)
            {
                EpisodeDetails.Add(data);
            }
            else
            {
                EpisodeDetails[index] = data;
            }
            // Set only after every level file was found, so later launches read this episode from
            // disk instead of downloading it.
            PlayerPrefs.SetInt("RuntimeEpisode_" + EpisodeNumber + "_xmlDownloaded", 1);

            // Raises the total level count and reloads level data so the new levels become
            // playable.
            UpdateEpisodeLastLevelDetails(EpisodeNumber);
            if (UserProfile.instance.TotalUpdatedEpisodes < EpisodeNumber)
            {
                UserProfile.instance.TotalUpdatedEpisodes = EpisodeNumber;
            }
            // Carries on with the episodes after this one, which may parse the next one or send
            // its download request.
            StartNewEpisodeDownload(EpisodeNumber);
            GameObject gm = GameController.instance.PeekScreen();
            // The map is refreshed only when the episode screen is on top, no special theme is
            // running and no unlock, boost or treasure animation is pending. StateManager is
            // stopped before the runtime episodes are rebuilt and started again after.
            if (gm != null && gm.name == "EpisodeScreen" && EpisodeScreenManager.instance != null && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && !EpisodeScreenManager.instance.EpisodeData._unlockLevel && !EpisodeScreenManager.instance.EpisodeData._unlockEpisode && !EpisodeScreenManager.instance.EpisodeData._callBoostScreen && !EpisodeScreenManager.instance.EpisodeData._ShowTreasureAnim)
            {
                EpisodeScreenManager.instance.StopCoroutine("StateManager");
                EpisodeScrollManager.Instance.PrepareRuntimeEpisodes();
                EpisodeScreenManager.instance.StartCoroutine("StateManager");
                EpisodeScrollManager.Instance.SyncMapProgress(true);
                EpisodeScrollManager.Instance.SetcurrentUnlockParticle_sync();
            }
        }
    }

    //======================================================================================================================

    #endregion

    #region Method : Delete Old Files while version update

    //======================================================================================================================
    private void DeleteOldFiles(int LastStaticEpisodes)
    {
        // Runs only when the static count grew. Going from 10 to 12 static episodes deletes the
        // files of episodes 11 and 12, levels 401 to 480.
        if (XMLParser.DirectoryExists(XMLParser.PersistantDirectory.Episodelevels.ToString()) && UserProfile.instance.staticEpisodes > LastStaticEpisodes)
        {
            for (int i = LastStaticEpisodes + 1; i <= UserProfile.instance.staticEpisodes; i++)
            {
                XMLParser.DeleteFile(Episode_XML_Name + i + ".xml", XMLParser.PersistantDirectory.Episodelevels.ToString());
                // For episode 3: firstlevel = 2*40 + 1 = 81 and lastlevel = 120.
                int firstlevel = (i - 1) * TotalLevelInEpisode + 1;
                int lastlevel = firstlevel + (TotalLevelInEpisode - 1);
                for (int j = firstlevel; j <= lastlevel; j++)
                {
                    // Each level can have six file variants; DeleteFile skips any that do not
                    // exist.
                    XMLParser.DeleteFile("Level-" + j + ".xml", XMLParser.PersistantDirectory.Episodelevels.ToString());
                    XMLParser.DeleteFile("Level-" + j + "_EM.xml", XMLParser.PersistantDirectory.Episodelevels.ToString());
                    XMLParser.DeleteFile("Level-" + j + "_M.xml", XMLParser.PersistantDirectory.Episodelevels.ToString());
                    XMLParser.DeleteFile("Level-" + j + "_MP.xml", XMLParser.PersistantDirectory.Episodelevels.ToString());
                    XMLParser.DeleteFile("Level-" + j + "_H.xml", XMLParser.PersistantDirectory.Episodelevels.ToString());
                    XMLParser.DeleteFile("Level-" + j + "_SPL.xml", XMLParser.PersistantDirectory.Episodelevels.ToString());
                }
            }
        }
    }

    //======================================================================================================================

    #endregion

    #region Methods : Check for Run Time Levels from Server

    //======================================================================================================================

    private void CheckForRuntimeEpisodes()
    {

        int LevelUpdateStorage = PlayerPrefs.GetInt("LevelUpdateForVersion_" + UserProfile.instance.AppVersion, 0);
        if (LevelUpdateStorage != 0)
        {
            int NewVersionLevels = PlayerPrefs.GetInt("LevelUpdateForVersion_" + UserProfile.instance.AppVersion, 0);
            // Same formula as in AddEpisodeDataIfAvailable, but here it runs whenever a count is
            // stored, even if it is not above TotalLevels.
            int NewLevels = NewVersionLevels - UserProfile.instance.staticEpisodes * TotalLevelInEpisode;
            if (NewLevels > 0)
            {
                UserProfile.instance.RuntimeEpisodes = NewLevels / TotalLevelInEpisode;
            }
            // Starting after the last static episode makes the scan begin with the first runtime
            // episode.
            StartNewEpisodeDownload(UserProfile.instance.staticEpisodes);
        }
    }

    private void StartNewEpisodeDownload(int LastAvailableEpisode)
    {
        // The loop stops at the first episode that needs a download, so at most one episode
        // request is sent per call; the completion handler continues the chain.
        for (int i = LastAvailableEpisode + 1; i <= UserProfile.instance.staticEpisodes + UserProfile.instance.RuntimeEpisodes; i++)
        {
            if (PlayerPrefs.GetInt("RuntimeEpisode_" + i + "_xmlDownloaded", 0) == 0)
            {
                DataBaseManager.Instance.GetEpisodesTotalXML(GetEpisodeBucketName(i));
                downloadingXML = true;
                break;
            }
            else
            {
                bool parseXmlEpisodeData = true;
                if (EpisodeDetails != null && EpisodeDetails.Count > 0 && EpisodeDetails.Find(o => o.EpisodeNumber == i) != null && EpisodeDetails.Find(o => o.EpisodeNumber == i).IsDone)
                {
                    parseXmlEpisodeData = false;
                }
                if (parseXmlEpisodeData)
                {
                    xdoc_EpisodeXML = UserProfile.instance.CheckIfLevelExists(Episode_XML_Name + i, XMLParser.PersistantDirectory.Episodelevels.ToString());
                    if (xdoc_EpisodeXML != null)
                    {
                        ParseXMLDataToList(xdoc_EpisodeXML, i);
                    }
                    else
                    {
                        // The episode is flagged as downloaded but its file is missing, so it is
                        // requested again.
                        DataBaseManager.Instance.GetEpisodesTotalXML(GetEpisodeBucketName(i));
                        downloadingXML = true;
                        break;
                    }
                    xdoc_EpisodeXML = null;
                }
            }
        }
    }

    //--Get Bucket Name as per Episode
    private string GetEpisodeBucketName(int EpisodeNumber)
    {
        string Url = episodeBucketName.Replace("###", EpisodeNumber.ToString());
        return Url;
    }

    private void OnXmlDownloadComplete(string episodeName, string xmlName)
    {
        // The episode name is split on '-' and the third part is parsed; "a-b-7" gives 7, while a
        // non-numeric part gives 0 and the event is ignored. A name with fewer than three parts
        // throws.
        int Episodenumber = ExtentionMethods.TryParseInt(episodeName.Split('-')[2], 0);
        downloadingXML = false;
        if (Episodenumber != 0)
        {
            // The flag stays 0 until ParseXMLDataToList finds every level file and sets it to 1.
            PlayerPrefs.SetInt("RuntimeEpisode_" + Episodenumber + "_xmlDownloaded", 0);
            CheckAndCallDataParse(Episodenumber);
        }
    }

    private void CheckAndCallDataParse(int i)
    {
        bool parseXmlEpisodeData = true;
        // Same IsDone check as in StartNewEpisodeDownload; only an unparsed episode is read or
        // requested.
        if (EpisodeDetails != null && EpisodeDetails.Count > 0 && EpisodeDetails.Find(o => o.EpisodeNumber == i) != null && EpisodeDetails.Find(o => o.EpisodeNumber == i).IsDone)
        {
            parseXmlEpisodeData = false;
        }
        if (parseXmlEpisodeData)
        {
            xdoc_EpisodeXML = UserProfile.instance.CheckIfLevelExists(Episode_XML_Name + i, XMLParser.PersistantDirectory.Episodelevels.ToString());
            if (xdoc_EpisodeXML != null)
            {
                ParseXMLDataToList(xdoc_EpisodeXML, i);
            }
            else
            {
                DataBaseManager.Instance.GetEpisodesTotalXML(GetEpisodeBucketName(i));
                downloadingXML = true;
            }
            xdoc_EpisodeXML = null;
        }
        else if (callAfterDownloadDone)
        {
            callAfterDownloadDone = false;
            CheckForRuntimeEpisodes();
        }
    }



    /// <summary>
    /// Maps a reward name to treasureType; any name other than gold or silver, null included, gives
    /// wood.
    /// </summary>
    private treasureType getRewardType(string rewardType)
    {
        switch (rewardType)
        {
            case "gold":
                return treasureType.gold;
            case "silver":
                return treasureType.silver;
            case "wood":
                return treasureType.wood;
            default:
                return treasureType.wood;
        }
    }

    private bool CheckForAllAvailableXML(int EpisodeNumber, int TotalLevelsInEpisode)
    {
        bool canBuildXMLData = true;
        // For episode 3 with 40 levels: 3*40 - 39 = 81, and the last level is 81 + 39 = 120.
        int firstLevelInEpisode = EpisodeNumber * TotalLevelsInEpisode - (TotalLevelsInEpisode - 1);
        int lastLevelInEpisode = firstLevelInEpisode + (TotalLevelsInEpisode - 1);
        for (int j = firstLevelInEpisode; j <= lastLevelInEpisode; j++)
        {
            // Every missing level is requested, not only the first, and false is returned so the
            // episode is parsed later, once its files are there.
            if (UserProfile.instance.CheckIfLevelExists("Level-" + j, XMLParser.PersistantDirectory.Episodelevels.ToString()) == null)
            {
                canBuildXMLData = false;
                // Without internet nothing is requested; the episode stays unparsed until a later
                // call.
                if (UserProfile.instance.isInternetAvailable())
                {
                    DataBaseManager.Instance.DownloadEpisodeXML(GetEpisodeBucketName(EpisodeNumber), "Level-" + j + ".xml");
                    downloadingXML = true;
                }
            }
        }
        return canBuildXMLData;
    }

    private void UpdateEpisodeLastLevelDetails(int EpisodeNumberToCheck)
    {
        // Total levels only ever grow here; with 40 levels per episode, episode 12 raises the
        // total to at least 480.
        if (UserProfile.TotalLevels < UserProfile.EpisodeTotalLevels * EpisodeNumberToCheck)
        {
            UserProfile.SetTotalLevel(UserProfile.EpisodeTotalLevels * EpisodeNumberToCheck);
        }
        UserProfile.instance.UpdateLevelIfCompelteAll();
        UserProfile.instance.LoadLevelData();
    }

    private void AddHintData(List<RuntimeEpisodeDetails.LoadingTip> HintData)
    {
        if (HintData != null && HintData.Count > 0)
        {
            foreach (RuntimeEpisodeDetails.LoadingTip item in HintData)
            {
                // "3,7,9" gives three TipData entries with the same TipId; int.Parse throws on an
                // entry that is not a number.
                List<int> tipLevels = item.LevelDetails.Split(',').Select(int.Parse).ToArray().ToList();
                foreach (int level in tipLevels)
                {
                    LevelHintDetails.Add(new TipData(item.TipId, level));
                }
            }
        }
    }


    public void CheckForNewEpisode(int NewLevels)
    {
        if (NewLevels > 0)
        {
            // The stored count only increases, so a smaller later report cannot reduce the
            // episodes.
            if (PlayerPrefs.GetInt("LevelUpdateForVersion_" + UserProfile.instance.AppVersion, 0) < NewLevels)
            {
                PlayerPrefs.SetInt("LevelUpdateForVersion_" + UserProfile.instance.AppVersion, NewLevels);
            }
            // A download is pending, so only RuntimeEpisodes is updated now and the chain is
            // continued later through callAfterDownloadDone.
            if (downloadingXML == true)
            {
                callAfterDownloadDone = true;
                int NewAddedLevels = NewLevels - (UserProfile.instance.staticEpisodes * UserProfile.EpisodeTotalLevels);
                if (NewAddedLevels > 0)
                {
                    UserProfile.instance.RuntimeEpisodes = (NewAddedLevels / UserProfile.EpisodeTotalLevels);
                }
            }
            else
            {
                CheckForRuntimeEpisodes();
            }
        }
    }

    //======================================================================================================================

    #endregion

    void OnDisable()
    {
        DataBaseManager.OnEpisodeXMLDownloaded -= OnXmlDownloadComplete;
    }
}

/// <summary>
/// Parsed content of one runtime episode, stored in UpdateManager.EpisodeDetails; IsDone marks an
/// episode that needs no further parsing.
/// </summary>
public class RuntimeEpisodeDetails
{
    public int TotalLevels;
    public string EpisodeName;
    public List<LevelSymbolData> levelsymbols = new List<LevelSymbolData>();
    public bool IsDone;
    public int EpisodeNumber;
    public List<LevelDifficultiesData> LevelDifficultiesData = new List<LevelDifficultiesData>();
    public List<LoadingTip> HintDetails = new List<LoadingTip>();
    /// <summary>
    /// LevelDetails is a comma-separated list of level numbers, expanded by AddHintData into one
    /// TipData per level.
    /// </summary>
    public class LoadingTip
    {
        public int TipId;
        public string LevelDetails;

        public LoadingTip(int _tipId, string _levelDetails)
        {
            TipId = _tipId;
            LevelDetails = _levelDetails;
        }
    }
}

public class TipData
{
    public int HintId;
    public int LevelNo;

    public TipData(int _hintId, int _levelNo)
    {
        HintId = _hintId;
        LevelNo = _levelNo;
    }
}

/// <summary>
/// Static helpers that read, write and delete XML files in the app's Resources or under
/// Application.persistentDataPath.
/// </summary>
public class XMLParser
{
    public enum FileLocation
    {
        ApplicationResource = 1,
        PersistantResource = 2
    }

    public enum PersistantDirectory
    {
        SpecialLevels,
        CommonLevels,
        Episodelevels,
        None
    }

    /// <summary>
    /// Returns null if the file is missing or cannot be read, decrypted or parsed; every exception
    /// is caught inside.
    /// </summary>
    public static XDocument ParseXML(string fileName, FileLocation location = FileLocation.ApplicationResource, bool isEncrypted = false,string directoryName="None")
    {
        XDocument xdoc = null;
        switch (location)
        {
            case FileLocation.ApplicationResource:
                try
                {
					// Resources.Load returns null for a missing asset, so the ToString call throws
					// and the catch leaves xdoc null.
					xdoc = XDocument.Parse(Resources.Load(fileName).ToString());
                }
                catch
                {
     
                }
                break;
            case FileLocation.PersistantResource:
				// The directory name "None" means the file sits right under the persistent path;
				// any other name is passed through DataEncryptor.GetEncryptedString before the
				// check.
				bool fileExists = directoryName==PersistantDirectory.None.ToString()? FileExists(fileName,  XMLParser.FileLocation.PersistantResource) :FileExistsInDirectory(fileName,directoryName.ToString(),true);
                if (fileExists)
                {
                    try
                    {
						// The directory part is built with the same GetEncryptedString transform
						// that SaveXMLToPath uses, so files it saved are found here.
						byte[] xmlData = directoryName==PersistantDirectory.None.ToString() ? File.ReadAllBytes(Application.persistentDataPath + "/" + fileName):File.ReadAllBytes(Application.persistentDataPath + "/" + DataEncryptor.GetEncryptedString(directoryName.ToString()) +  "/" + fileName);
                        string XmlString = isEncrypted ? DataEncryptor.Decrypt(System.Text.Encoding.UTF8.GetString(xmlData, 0, xmlData.Length)) : System.Text.Encoding.UTF8.GetString(xmlData, 0, xmlData.Length);
                        xdoc = XDocument.Parse(XmlString);
                    }
                    catch
                    {
                       
                    }
                }
                break;
            default:
                break;
        }
        return xdoc;
    }

    public static bool FileExists(string path, FileLocation location)
    {
        switch (location)
        {
            case FileLocation.ApplicationResource:
                // Resource files are reported as present without any check.
                return true;
            case FileLocation.PersistantResource:
                return File.Exists(Application.persistentDataPath + "/" + path) ? true : false;
            default:
                return false;
        }
    }

    public static bool DirectoryExists(string directoryName)
    {
        // The name is transformed the same way SaveXMLToPath does; an empty result counts as not
        // existing.
        directoryName = DataEncryptor.GetEncryptedString(directoryName);
        if (!string.IsNullOrEmpty(directoryName))
        {
            DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + directoryName);
            if (di.Exists)
            {
                return true;
            }
        }
        return false;
    }

    public static void DeleteDirectory(string directoryName)
    {
        directoryName = DataEncryptor.GetEncryptedString(directoryName);
        if (!string.IsNullOrEmpty(directoryName))
        {
            DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + directoryName);
            if (di.Exists)
            {
                Directory.Delete(Application.persistentDataPath + "/" + directoryName, true);
            }
        }
    }

    public static void DeleteFile(string fileName, string directoryName)
    {
        fileName = DataEncryptor.GetEncryptedString(fileName);
        directoryName = DataEncryptor.GetEncryptedString(directoryName);
        // FileExistsInDirectory gets doEncrypt false because the directory name was already
        // transformed above; transforming it twice would point to a different path.
        if (!string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(directoryName) && FileExistsInDirectory(fileName, directoryName,false))
        {
            File.Delete(Application.persistentDataPath + "/" + directoryName + "/" + fileName);
        }
    }

    /// <summary>
    /// doEncrypt controls only the directory name; the file name is used as given.
    /// </summary>
    public static bool FileExistsInDirectory(string fileName, string directoryName,bool doEncrypt=true)
    {
		if (doEncrypt) 
		{
			directoryName = DataEncryptor.GetEncryptedString (directoryName);
		} 
        DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + directoryName);
        if (!di.Exists)
        {
            return false;
        }
        return File.Exists(Application.persistentDataPath + "/" + directoryName + "/" + fileName) ? true : false;
    }

    public static void SaveXMLToPath(XDocument xDoc, string fileName, string directoryName, bool doEncrypt = true)
    {
        // The directory name is always transformed, while doEncrypt only decides whether the
        // contents are passed through DataEncryptor.Encrypt; the directory is created if missing.
        directoryName = DataEncryptor.GetEncryptedString(directoryName);
        if (!string.IsNullOrEmpty(directoryName))
        {
            byte[] xmlData = System.Text.Encoding.UTF8.GetBytes(doEncrypt ? DataEncryptor.Encrypt(xDoc.ToString()) : xDoc.ToString());
            DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" +  directoryName);
            if (!di.Exists)
            {
                di.Create();
            }
            File.WriteAllBytes(Application.persistentDataPath + "/" +  directoryName + "/" + fileName, xmlData);
        }
    }

    /// <summary>
    /// Writes straight under the persistent path with the file name unchanged, overwriting any
    /// existing file.
    /// </summary>
    public static void SaveXML(XDocument xDoc, string fileName, bool doEncrypt = true)
    {
        byte[] xmlData = System.Text.Encoding.UTF8.GetBytes(doEncrypt ? DataEncryptor.Encrypt(xDoc.ToString()) : xDoc.ToString());
        File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, xmlData);
    }

}
