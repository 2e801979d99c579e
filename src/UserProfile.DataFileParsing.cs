/*
 * Loads the game's saved XML stores (level, themed level, user, purchase, session, quest and
 * spot-ad data) into XDocument fields. When a file is absent, or XMLParser.ParseXML returns null,
 * CreateXMl rebuilds it from a bundled DataFiles resource path. Between loads it runs one-time
 * upgrades, each gated by its own PlayerPrefs flag, that add default attributes or rename old ones
 * and then pass the document to its Commit method. It then starts the DataLoader coroutine, reads
 * purchase details and settles the avatar id and user name. The other methods turn the session and
 * purchase documents into lists, look up a session, name the running special theme and wipe one
 * tournament's themed level progress.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Facebook.Unity;

public partial class UserProfile: MonoBehaviour
{
    #region READONLY_CLASS SHOW ANY WHERE IN THE PROJECT

    /// <summary>
    /// Run this before anything reads the xdoc fields. Stores load in a fixed order, and each
    /// upgrade block edits documents loaded above it, so the level and theme documents must exist
    /// before the free-field and crown blocks touch both. Each upgrade reads its flag, writes the
    /// new flag value at once and only then edits, so a later launch skips the block whatever
    /// happens inside it.
    /// </summary>
    public void ParseDataFiles()
    {
        //Parsing Level Details
        if (XMLParser.FileExists(level_XML_Name, XMLParser.FileLocation.PersistantResource))
        {
            // A null result from ParseXML is handled like a missing file: CreateXMl rebuilds the
            // document from the DataFiles/LevelData resource, with the current null field passed
            // as its first argument.
            xdoc_levelData = XMLParser.ParseXML(level_XML_Name, XMLParser.FileLocation.PersistantResource, true);
            if (xdoc_levelData == null)
            {
                xdoc_levelData = CreateXMl(xdoc_levelData, level_XML_Name, "DataFiles/LevelData");
            }
        }
        else
        {
            xdoc_levelData = CreateXMl(xdoc_levelData, level_XML_Name, "DataFiles/LevelData");
        }


        // One-time upgrade of the level document. A stored 0, which is also the default for a key
        // never written, means it has not run yet. Missing power attributes get "0_0", and three
        // old power attributes are renamed with their values kept, e.g. BombPower="2_4" becomes
        // OnfireBomb="2_4".
        if (PlayerPrefs.GetInt("AddBoostPowersInLevelXML", 0) == 0)
        {
            PlayerPrefs.SetInt("AddBoostPowersInLevelXML", 1);
            // Only direct level children of the root are visited; level elements nested deeper are
            // not touched.
            List<XElement> LevelNode = xdoc_levelData.Root.Elements("level").ToList();

            for (int i = 0; i < LevelNode.Count; i++)
            {
                if(LevelNode[i].Attribute("RainbowBubbleFusion") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("RainbowBubbleFusion", "0_0");
                    LevelNode[i].Add(FieldsAttribute);
                }


                if(LevelNode[i].Attribute("OnfirePowerPumper") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("OnfirePowerPumper", "0_0");
                    LevelNode[i].Add(FieldsAttribute);
                }
                
                if(LevelNode[i].Attribute("SurpriseBubbleBlower") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("SurpriseBubbleBlower", "0_0");
                    LevelNode[i].Add(FieldsAttribute);
                }

                if(LevelNode[i].Attribute("BossRollingPin") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("BossRollingPin", "0_0");
                    LevelNode[i].Add(FieldsAttribute);
                }

                // Renaming is remove-then-add, so the new attribute lands at the end of the
                // element's attribute list. If an OnfireFireBall attribute is already present,
                // XElement.Add with the same name throws.
                if (LevelNode[i].Attribute("FireBallPower") != null)
                {
                    XAttribute FieldsAttribute = LevelNode[i].Attribute("FireBallPower");
                    string value = FieldsAttribute.Value;
                    FieldsAttribute.Remove();

                    FieldsAttribute = new XAttribute("OnfireFireBall", value);
                    LevelNode[i].Add(FieldsAttribute);
                }

                if (LevelNode[i].Attribute("BombPower") != null)
                {
                    XAttribute FieldsAttribute = LevelNode[i].Attribute("BombPower");
                    string value = FieldsAttribute.Value;
                    FieldsAttribute.Remove();

                    FieldsAttribute = new XAttribute("OnfireBomb", value);
                    LevelNode[i].Add(FieldsAttribute);
                }

                if (LevelNode[i].Attribute("StripePower") != null)
                {
                    XAttribute FieldsAttribute = LevelNode[i].Attribute("StripePower");
                    string value = FieldsAttribute.Value;
                    FieldsAttribute.Remove();

                    FieldsAttribute = new XAttribute("OnfireStripe", value);
                    LevelNode[i].Add(FieldsAttribute);
                }
            }

            // Commits only when this upgrade actually ran; on later launches the level document
            // stays as parsed.
            CommitLevelDataXML();
        }

        //Parsing Theme Level Details
        if (XMLParser.FileExists(Theme_level_XML_Name, XMLParser.FileLocation.PersistantResource))
        {
            Theme_xdoc_levelData = XMLParser.ParseXML(Theme_level_XML_Name, XMLParser.FileLocation.PersistantResource, true);
            if (Theme_xdoc_levelData == null)
            {
                Theme_xdoc_levelData = CreateXMl(Theme_xdoc_levelData, Theme_level_XML_Name, "DataFiles/Theme_LevelData");
            }
        }
        else
        {
            Theme_xdoc_levelData = CreateXMl(Theme_xdoc_levelData, Theme_level_XML_Name, "DataFiles/Theme_LevelData");
        }

        // Same upgrade for the themed level document under its own flag, so either document can be
        // upgraded without the other block having to run again.
        if (PlayerPrefs.GetInt("AddBoostPowersInThemeLevelXML", 0) == 0)
        {
            PlayerPrefs.SetInt("AddBoostPowersInThemeLevelXML", 1);
            List<XElement> LevelNode = Theme_xdoc_levelData.Root.Elements("level").ToList();

            for (int i = 0; i < LevelNode.Count; i++)
            {
                if(LevelNode[i].Attribute("RainbowBubbleFusion") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("RainbowBubbleFusion", "0_0");
                    LevelNode[i].Add(FieldsAttribute);
                }


                if(LevelNode[i].Attribute("OnfirePowerPumper") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("OnfirePowerPumper", "0_0");
                    LevelNode[i].Add(FieldsAttribute);
                }
                
                if(LevelNode[i].Attribute("SurpriseBubbleBlower") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("SurpriseBubbleBlower", "0_0");
                    LevelNode[i].Add(FieldsAttribute);
                }

                if(LevelNode[i].Attribute("BossRollingPin") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("BossRollingPin", "0_0");
                    LevelNode[i].Add(FieldsAttribute);
                }

                if (LevelNode[i].Attribute("FireBallPower") != null)
                {
                    XAttribute FieldsAttribute = LevelNode[i].Attribute("FireBallPower");
                    string value = FieldsAttribute.Value;
                    FieldsAttribute.Remove();

                    FieldsAttribute = new XAttribute("OnfireFireBall", value);
                    LevelNode[i].Add(FieldsAttribute);
                }

                if (LevelNode[i].Attribute("BombPower") != null)
                {
                    XAttribute FieldsAttribute = LevelNode[i].Attribute("BombPower");
                    string value = FieldsAttribute.Value;
                    FieldsAttribute.Remove();

                    FieldsAttribute = new XAttribute("OnfireBomb", value);
                    LevelNode[i].Add(FieldsAttribute);
                }

                if (LevelNode[i].Attribute("StripePower") != null)
                {
                    XAttribute FieldsAttribute = LevelNode[i].Attribute("StripePower");
                    string value = FieldsAttribute.Value;
                    FieldsAttribute.Remove();

                    FieldsAttribute = new XAttribute("OnfireStripe", value);
                    LevelNode[i].Add(FieldsAttribute);
                }
            }

            CommitThemeLevelDataXML();
        }

        //Adding free fields in level XMLs
        if (PlayerPrefs.GetInt("AddFreeFieldsInXnl", 0) == 0)
        {
            // Adds FreeCoins, FreeRescue, TotalAdSeen and FreePowers with "0" to every level in
            // both documents. Existing values are left alone, and both documents are committed
            // only after both loops finish.
            PlayerPrefs.SetInt("AddFreeFieldsInXnl", 1);
            List<XElement> LevelNode = xdoc_levelData.Root.Elements("level").ToList();

            for (int i = 0; i < LevelNode.Count; i++)
            {
                if (LevelNode[i].Attribute("FreeCoins") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("FreeCoins", "0");
                    LevelNode[i].Add(FieldsAttribute);
                }

                if (LevelNode[i].Attribute("FreeRescue") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("FreeRescue", "0");
                    LevelNode[i].Add(FieldsAttribute);
                }

                if (LevelNode[i].Attribute("TotalAdSeen") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("TotalAdSeen", "0");
                    LevelNode[i].Add(FieldsAttribute);
                }
                
                if (LevelNode[i].Attribute("FreePowers") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("FreePowers", "0");
                    LevelNode[i].Add(FieldsAttribute);
                }
            }
            
            List<XElement> ThemeLevelNode = Theme_xdoc_levelData.Root.Elements("level").ToList();

            for (int i = 0; i < ThemeLevelNode.Count; i++)
            {
                if (ThemeLevelNode[i].Attribute("FreeCoins") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("FreeCoins", "0");
                    ThemeLevelNode[i].Add(FieldsAttribute);
                }

                if (ThemeLevelNode[i].Attribute("FreeRescue") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("FreeRescue", "0");
                    ThemeLevelNode[i].Add(FieldsAttribute);
                }

                if (ThemeLevelNode[i].Attribute("TotalAdSeen") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("TotalAdSeen", "0");
                    ThemeLevelNode[i].Add(FieldsAttribute);
                }
                
                if (ThemeLevelNode[i].Attribute("FreePowers") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("FreePowers", "0");
                    ThemeLevelNode[i].Add(FieldsAttribute);
                }
            }

            CommitLevelDataXML();
            CommitThemeLevelDataXML();
        }

        // Cuts each Onfire value down to the part after its first underscore, e.g. "3_5" becomes
        // "5" and "1_2_3" becomes "2"; a value with no underscore is kept as is. It depends on the
        // Onfire names produced by the rename block earlier in this method, and it edits only the
        // plain level document, not the themed one.
        if (PlayerPrefs.GetInt("ChangeOnFireFields", 0) == 0)
        {
            PlayerPrefs.SetInt("ChangeOnFireFields", 1);

            List<XElement> LevelNode = xdoc_levelData.Root.Elements("level").ToList();

            for (int i = 0; i < LevelNode.Count; i++)
            {
                if(LevelNode[i].Attribute("OnfireFireBall") != null)
                {
                    string[] str = LevelNode[i].Attribute("OnfireFireBall").Value.Split('_');
                    if(str.Length > 1)
                        LevelNode[i].Attribute("OnfireFireBall").Value = str[1];
                }
                
                if(LevelNode[i].Attribute("OnfireBomb") != null)
                {
                    string[] str = LevelNode[i].Attribute("OnfireBomb").Value.Split('_');
                    if(str.Length > 1)
                        LevelNode[i].Attribute("OnfireBomb").Value = str[1];
                }
                
                if(LevelNode[i].Attribute("OnfireStripe") != null)
                {
                    string[] str = LevelNode[i].Attribute("OnfireStripe").Value.Split('_');
                    if(str.Length > 1)
                        LevelNode[i].Attribute("OnfireStripe").Value = str[1];
                }
            }
            
            CommitLevelDataXML();
        }

        // This flag is compared with < 2 and then set to 2, so a stored 0 or 1 both trigger the
        // step. Raising both numbers would make the step run again on installs that already passed
        // it. CrownEnabled and CrownStatus default to "0", and the level document is committed
        // before the theme document is touched.
        if (PlayerPrefs.GetInt("CrownTournamentFieldsInLevel", 0) < 2)
        {
            PlayerPrefs.SetInt("CrownTournamentFieldsInLevel", 2);
            List<XElement> LevelNode = xdoc_levelData.Root.Elements("level").ToList();

            for (int i = 0; i < LevelNode.Count; i++)
            {
                if (LevelNode[i].Attribute("CrownEnabled") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("CrownEnabled", "0");
                    LevelNode[i].Add(FieldsAttribute);
                }

                if (LevelNode[i].Attribute("CrownStatus") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("CrownStatus", "0");
                    LevelNode[i].Add(FieldsAttribute);
                }

            }

            CommitLevelDataXML();

            List<XElement> ThemeLevelNode = Theme_xdoc_levelData.Root.Elements("level").ToList();

            for (int i = 0; i < ThemeLevelNode.Count; i++)
            {
                if (ThemeLevelNode[i].Attribute("CrownEnabled") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("CrownEnabled", "0");
                    ThemeLevelNode[i].Add(FieldsAttribute);
                }

                if (ThemeLevelNode[i].Attribute("CrownStatus") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("CrownStatus", "0");
                    ThemeLevelNode[i].Add(FieldsAttribute);
                }
            }

            CommitThemeLevelDataXML();
        }

        //Parsing User Profile Details
        if (XMLParser.FileExists(userData_XML_Name, XMLParser.FileLocation.PersistantResource))
        {
            xdoc_userData = XMLParser.ParseXML(userData_XML_Name, XMLParser.FileLocation.PersistantResource, true);
            if (xdoc_userData == null)
            {
                xdoc_userData = CreateXMl(xdoc_userData, userData_XML_Name, "DataFiles/UserData");
            }
        }
        else
        {
            xdoc_userData = CreateXMl(xdoc_userData, userData_XML_Name, "DataFiles/UserData");
        }

        // Makes sure the user document has a Power element for each id from 1 to 11, matching the
        // cases in GetPowerName. A missing one is created with the name as Desc and value "2"; an
        // existing one only gets its Desc refreshed and keeps its stored value.
        if (PlayerPrefs.GetInt("AddedBootPowersNameInXML", 0) == 0)
        {
            PlayerPrefs.SetInt("AddedBootPowersNameInXML", 1);
            for (int i = 1; i <= 11; i++)
            {
                string name = GetPowerName(i);

                // Ids are compared as strings, so a stored "01" does not match 1. FirstOrDefault
                // takes the first of any duplicates and returns null when none match, which
                // selects the create branch below.
                XElement powerData = xdoc_userData.Root.Elements("Power").Where(o => o.Attribute("id").Value == i.ToString()).FirstOrDefault();

                if (powerData == null)
                {
                    xdoc_userData.Root.Add(new XElement("Power", new XAttribute("id", i.ToString()), new XAttribute("Desc", name), new XAttribute("value", "2")));
                }
                else
                {
                    powerData.Attribute("Desc").Value = name;
                }
            }

            CommitUserDataXML();
        }

        //Parsing shop data 
        if (XMLParser.FileExists(purchaseDetails_XML_Name, XMLParser.FileLocation.PersistantResource))
        {
            xdoc_purchaseDetails = XMLParser.ParseXML(purchaseDetails_XML_Name, XMLParser.FileLocation.PersistantResource, true);
            if (xdoc_purchaseDetails == null)
            {
                xdoc_purchaseDetails = CreateXMl(xdoc_purchaseDetails, purchaseDetails_XML_Name, "DataFiles/PurchaseDetails");
            }
        }
        else
        {
            xdoc_purchaseDetails = CreateXMl(xdoc_purchaseDetails, purchaseDetails_XML_Name, "DataFiles/PurchaseDetails");
        }

        // Renames PurchasedGems to PurchasedCoins with the value unchanged; LoadPurchaseDetails
        // reads the PurchasedCoins name.
        if (PlayerPrefs.GetInt("AddFieldsInPurchaseDetails", 0) == 0)
        {
            PlayerPrefs.SetInt("AddFieldsInPurchaseDetails", 1);
            List<XElement> PurcahseData = xdoc_purchaseDetails.Root.Elements("PurchasedProduct").ToList();

            for (int i = 0; i < PurcahseData.Count; i++)
            {
                if(PurcahseData[i].Attribute("PurchasedGems") != null)
                {
                    XAttribute FieldsAttribute = PurcahseData[i].Attribute("PurchasedGems");
                    string value = FieldsAttribute.Value;
                    FieldsAttribute.Remove();

                    FieldsAttribute = new XAttribute("PurchasedCoins", value);
                    PurcahseData[i].Add(FieldsAttribute);
                }

                // This commit sits inside the loop, so it runs once per product. With no
                // PurchasedProduct elements nothing is committed, although the flag is already
                // set.
                CommitPurchaseDataXML();
            }
        }

        //Parsing Session Details 
        if (XMLParser.FileExists(session_XML_Name, XMLParser.FileLocation.PersistantResource))
        {
            xdoc_sessionDetails = XMLParser.ParseXML(session_XML_Name, XMLParser.FileLocation.PersistantResource, true);
            if (xdoc_sessionDetails == null)
            {
                xdoc_sessionDetails = CreateXMl(xdoc_sessionDetails, session_XML_Name, "DataFiles/SessionDetails");
            }
        }
        else
        {
            xdoc_sessionDetails = CreateXMl(xdoc_sessionDetails, session_XML_Name, "DataFiles/SessionDetails");
        }

        //Parsing Quest Details 
        if (XMLParser.FileExists(quest_XML_Name, XMLParser.FileLocation.PersistantResource))
        {
            xdoc_QuestDetails = XMLParser.ParseXML(quest_XML_Name, XMLParser.FileLocation.PersistantResource, true);
            if (xdoc_QuestDetails == null)
            {
                xdoc_QuestDetails = CreateXMl(xdoc_QuestDetails, quest_XML_Name, "DataFiles/QuestDetails");
            }
        }
        else
        {
            xdoc_QuestDetails = CreateXMl(xdoc_QuestDetails, quest_XML_Name, "DataFiles/QuestDetails");
        }

        //Parsing Spot Ad Details 
        if (XMLParser.FileExists(spotAd_XML_Name, XMLParser.FileLocation.PersistantResource))
        {
            xdoc_SpotAd = XMLParser.ParseXML(spotAd_XML_Name, XMLParser.FileLocation.PersistantResource, true);
            if (xdoc_SpotAd == null)
            {
                xdoc_SpotAd = CreateXMl(xdoc_SpotAd, spotAd_XML_Name, "DataFiles/SpotAdData");
            }
        }
        else
        {
            xdoc_SpotAd = CreateXMl(xdoc_SpotAd, spotAd_XML_Name, "DataFiles/SpotAdData");
        }


        // Adds ScreenFlow="NA" to every stored Session node that lacks it, so LoadSessionData can
        // read that attribute from sessions recorded before the field existed. It has to follow
        // the session load above, which fills xdoc_sessionDetails.
        if (PlayerPrefs.GetInt("DataUpdate_ScreenFlowinSession", 0) == 0)
        {
            PlayerPrefs.SetInt("DataUpdate_ScreenFlowinSession", 1);

            List<XElement> SessionData = xdoc_sessionDetails.Root.Elements("Session").ToList();

            for (int i = 0; i < SessionData.Count; i++)
            {
                if (SessionData[i].Attribute("ScreenFlow") == null)
                {
                    XAttribute FieldsAttribute = new XAttribute("ScreenFlow", "NA");
                    SessionData[i].Add(FieldsAttribute);
                }
            }

            CommitSessionDataXML();
        }

        //Call data loader
        StartCoroutine("DataLoader");
        // StartCoroutine on the line above starts DataLoader by its string name and runs it up to
        // its first yield before this purchase read happens.
        ReadPurchaseDetails(false);

        // AvatarID 0 is the unset marker. A random avatar is chosen and stored once, and later
        // launches reuse it. A stored id above 32 is replaced by a fresh random one and written
        // back.
        if (PlayerPrefs.GetInt("AvatarID", 0) == 0)
        {
            // Shuffles by sorting on a random key and takes the first entry, so lst_avatarImages
            // must hold at least one item.
            avatarId = AvatarDetails.lst_avatarImages.OrderBy(o=>UnityEngine.Random.value).ToList()[0].avatarId;
            // Unity's integer Random.Range excludes its upper bound, so the replacement id falls
            // between 1 and 31.
            if(avatarId > 32)
                avatarId = UnityEngine.Random.Range(1,32);
            PlayerPrefs.SetInt("AvatarID", avatarId);
        }
        else
        {
            avatarId = PlayerPrefs.GetInt("AvatarID",avatarId);
            if(avatarId > 32)
            {
                avatarId = UnityEngine.Random.Range(1,32);
                PlayerPrefs.SetInt("AvatarID", avatarId);
            }
        }
        
        // UserName is an empty string when no name has been saved under GameUserName.
        UserName = PlayerPrefs.GetString("GameUserName",string.Empty);
        
    }

    /// <summary>
    /// Maps power ids 1 to 11 to the Desc labels written into the user document by ParseDataFiles.
    /// Any other id, including 0 or a negative number, gives "NA".
    /// </summary>
    public string GetPowerName(int i)
    {
        string powerName = string.Empty;
        switch (i)
        {
            case 1:
                powerName = "Onfire FireBall Power";
                break;
            case 2:
                powerName = "Onfire Bomb Power";
                break;
            case 3:
                powerName = "Onfire Stripe Power";
                break;
            case 4:
                powerName = "Rainbow Power";
                break;
            case 5:
                powerName = "Swap Power";
                break;
            case 6:
                powerName = "Rainbow BubbleFusion";
                break;
            case 7:
                powerName = "BigBomb Power";
                break;
            case 8:
                powerName = "Onfire PowerPumper Power";
                break;
            case 9:
                powerName = "Surprise BubbleBlower Power";
                break;
            case 10:
                powerName = "Boss RollingPin Power";
                break;
            case 11:
                powerName = "MovesPlus";
                break;
            default:
                powerName = "NA";
                break;
        }

        return powerName;
    }

    #endregion

    #region READONLY_CLASS Session SHOW ANY WHERE IN THE PROJECT

    /// <summary>
    /// User session details List
    /// </summary>
    public static List<SessionData> SessionDetails { get { return _sessionDetails; } }

    /// <summary>
    /// This function will laod the available session in the code for future use cases 
    /// </summary>
    public void LoadSessionData()
    {
        // Clearing before dropping the reference also empties the old list object. A caller still
        // holding the list from SessionDetails then sees it empty rather than stale. The fresh
        // list below is filled from the session document.
        _sessionDetails.Clear();
        _sessionDetails = null;

        _sessionDetails = new List<SessionData>();

        // read the session in string 
        List<XElement> allsessionNode = xdoc_sessionDetails.Root.Descendants("Session").ToList();

        // Parse Session Details
        foreach (XElement data in allsessionNode)
        {
            // An id that fails to parse falls back to 0, and such a node is skipped just like one
            // whose id is really 0.
            int id = ExtentionMethods.TryParseInt(data.Attribute("id").Value, 0);

            if (id != 0)
            {
                // Every attribute read here must be present on the node, because .Value is taken
                // directly. Numeric fields use the given fallback when their text does not parse.
                // Times, durations and ScreenFlow are kept as raw strings.
                SessionData SD = new SessionData()
                {
                    SessionId = id,
                    StartTime = data.Attribute("StartTime").Value,
                    CompTime = data.Attribute("CompTime").Value,
                    SpentAmount = ExtentionMethods.TryParseFloat(data.Attribute("SpentAmount").Value, 0),
                    TotalPurchase = ExtentionMethods.TryParseInt(data.Attribute("TotalPurchase").Value, 0),
                    InterSessionTime = data.Attribute("InterSessionTime").Value,
                    SessionDuration = data.Attribute("SessionDuration").Value,
                    PlayedTotalLevels = ExtentionMethods.TryParseInt(data.Attribute("PlayedTotalLevels").Value, 0),
                    TimeChanged = ExtentionMethods.TryParseInt(data.Attribute("TimeChanged").Value, 0),
                    CompletedLevels = ExtentionMethods.TryParseInt(data.Attribute("CompletedLevels").Value, 0),
                    TotalRetries = ExtentionMethods.TryParseInt(data.Attribute("TotalRetries").Value, 0),
                    TotalSpentCoins = ExtentionMethods.TryParseInt(data.Attribute("TotalSpentCoins").Value, 0),
                    GameLoadingTime = ExtentionMethods.TryParseFloat(data.Attribute("GameLoadingTime").Value, 0.0f),
                    ScreenFlow = data.Attribute("ScreenFlow").Value
                };

                _sessionDetails.Add(SD);
            }
        }

        // Sorted by ascending SessionId whatever order the XML holds. OrderBy is stable, so
        // duplicate ids keep their document order.
        _sessionDetails = _sessionDetails.OrderBy(o => o.SessionId).ToList();

    }
    #endregion

    #region READONLY_CLASS Purchase SHOW ANY WHERE IN THE PROJECT

    /// <summary>
    /// This function will laod the available purchase details in the code for future use cases 
    /// </summary>
    public void LoadPurchaseDetails()
    {
        // Unlike LoadSessionData, the previous list is simply replaced, so anyone holding the old
        // reference keeps its old contents. Entries stay in document order and are not sorted.
        _PurchaseDetails = null;
        _PurchaseDetails = new List<UserPurchaseDetails>();

        List<XElement> allprchaseNode = xdoc_purchaseDetails.Root.Descendants("PurchasedProduct").ToList();

        // Parse Purchase Details
        foreach (XElement data in allprchaseNode)
        {
            // Products whose id parses to 0 are skipped, as in LoadSessionData.
            int id = ExtentionMethods.TryParseInt(data.Attribute("id").Value, 0);

            if (id != 0)
            {
                // The price value drops its first character, e.g. a stored "$0.99" becomes "0.99",
                // so an empty price throws. ProcessType is always "0" whatever the file holds.
                // FBLogin is 0 only for the exact text "false"; "False" or "0" give 1.
                UserPurchaseDetails SD = new UserPurchaseDetails()
                {
                    price = data.Attribute("price").Value.Remove(0,1),
                    Baseprice = data.Attribute("Baseprice").Value,
                    Order_Id = data.Attribute("Order_Id").Value,
                    Unique_Id = data.Attribute("Unique_Id").Value,
                    CurrancyCode = data.Attribute("CurrancyCode").Value,
                    PurchaseDate = data.Attribute("PurchaseDate").Value,
                    PurchasedCoins = ExtentionMethods.TryParseInt(data.Attribute("PurchasedCoins").Value, 0),
                    InAppType = data.Attribute("InAppType").Value,
                    Plateform = data.Attribute("Plateform").Value,
                    PlayingDay = ExtentionMethods.TryParseInt(data.Attribute("PlayingDay").Value, 0),
                    ProcessComplete = ExtentionMethods.TryParseInt(data.Attribute("ProcessComplete").Value, 0),
                    ProcessType = "0",
                    SessionCount = ExtentionMethods.TryParseInt(data.Attribute("SessionCount").Value, 0),
                    ShopOpenCount = ExtentionMethods.TryParseInt(data.Attribute("ShopOpenCount").Value, 0),
                    Verified = ExtentionMethods.TryParseInt(data.Attribute("Verified").Value, 0),
                    LastUnlockedLevel = ExtentionMethods.TryParseInt(data.Attribute("LastUnlockedLevel").Value, 0),
                    FBLogin = data.Attribute("fbLogin").Value == "false" ? 0 : 1,
                    LevelRetry = ExtentionMethods.TryParseInt(data.Attribute("LevelRetry").Value, 0),
                };

                _PurchaseDetails.Add(SD);
            }
        }
    }

    /// <summary>
    /// this function will fetch the user specific sessoin data 
    /// </summary>
    /// <param name="sessionId"></param>
    /// <returns></returns>
    public SessionData GetSessionData(int sessionId)
    {
        // Linear search over the list filled by LoadSessionData that returns the first session
        // with a matching id. For example, after sessions 3, 7 and 9 are loaded, asking for 7
        // returns the second entry.
        int index = _sessionDetails.FindIndex(f => f.SessionId == sessionId);
        if (index > -1)
        {
            return _sessionDetails[index];
        }

        // Callers must handle null when no loaded session has the requested id.
        return null;
    }
    #endregion

    /// <summary>
    /// A running tournament level wins and supplies its tournament name. Otherwise a special
    /// episode on the episode screen gives _currentTheme. In every other case, including when there
    /// is no episode screen instance, the result is an empty string.
    /// </summary>
    public string GetCurrentRunningSpecialTheme()
    {
        string themename = string.Empty;

        if (Singleton<TournamentManager>.Instance.IsTournamentLevelRunning)
        {
            themename = Singleton<TournamentManager>.Instance.GetCurrentRunningLevelTournamentName();
        }
        else if (EpisodeScreenManager.instance != null && EpisodeScreenManager.instance.EpisodeData._isSpecialEpisode)
        {
            themename = _currentTheme;
        }
        return themename;
    }

    /// <summary>
    /// Only TournamentTypes.Level_5 is handled; any other type returns without changes. Nothing
    /// happens either, PlayerPrefs included, when the themed level document is null.
    /// </summary>
    public void DeleteLevelProgress_Tournament(TournamentTypes type, bool FillDetails = true)
    {
        if (type == TournamentTypes.Level_5)
        {
            //Parsing Theme Level Details
            if (Theme_xdoc_levelData != null)
            {
                // Removes every themed level whose Theme attribute equals the enum's name, here
                // "Level_5". The pruned document is then saved directly through XMLParser.SaveXML
                // rather than a Commit method.
                Theme_xdoc_levelData.Descendants("level")
                                                                      .Where(o => o.Attribute("Theme").Value == type.ToString())
                                                                      .Remove();

                XMLParser.SaveXML(Theme_xdoc_levelData, Theme_level_XML_Name, true);
                // Drops the started and completed markers for the tournament level, so the next
                // run begins without them.
                PlayerPrefs.DeleteKey("Tournament_LevelStarted");
                PlayerPrefs.DeleteKey("Tournament_LevelCompleted");
                // With FillDetails true, the last unlocked level and CurrentLevelProgress are
                // reset to 1 before the theme details are reread. The reread uses the theme
                // reported by GetCurrentRunningSpecialTheme, so it sees the reset. Passing false
                // only wipes the data.
                if (FillDetails == true)
                {
                    SetThemeLastUnlokedLevel(1);
                    Singleton<LevelTournamentManager>.Instance.CurrentLevelProgress = 1;
                    GetThemeLevelDetails(GetCurrentRunningSpecialTheme());
                }
            }
        }
    }
}
