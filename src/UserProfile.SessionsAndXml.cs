/*
 * Keeps the profile's session, purchase and level records in XML documents and derives analytics
 * and offer values from them. Each session lives twice: in the _sessionDetails list and as a
 * Session element of xdoc_sessionDetails. SetSessionData and CreateSessionNode update both, and
 * CommitSessionDataXML writes the document out. Purchases are graded into a paying user type.
 * CheckForOffer turns the user's in-app prices into an offer id through GetNextHigherIAP and
 * GetOfferIdFromPrice and hands the results to DataBaseManager. DataLoader runs the startup
 * sequence: load the stores, reconcile the level XML, read user data, then start the event and
 * tournament managers.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using System.Text.RegularExpressions;
using System.IO;
using LannoLin.Controllers;

public partial class UserProfile : MonoBehaviour {

    /// <summary>
    /// Removes only the level elements whose Theme attribute names one of the two level tournament
    /// types, and saves the theme XML at once. It then clears every tournament PlayerPrefs key and
    /// resets the theme unlock to level 1. Nothing happens while the theme document is null.
    /// </summary>
    public void DeleteAllProgress_Tournament() {
        if (Theme_xdoc_levelData != null) {
            Theme_xdoc_levelData.Descendants("level").Where(o => o.Attribute("Theme").Value == TournamentTypes.Level_5.ToString() || o.Attribute("Theme").Value == TournamentTypes.Level_10.ToString()).Remove();
            XMLParser.SaveXML(Theme_xdoc_levelData, Theme_level_XML_Name);
            PlayerPrefs.DeleteKey("Tournament_LevelStarted");
            PlayerPrefs.DeleteKey("Tournament_LevelCompleted");

            PlayerPrefs.DeleteKey("LevelTournamentDetails");
            PlayerPrefs.DeleteKey("LevelTournamentRewardsDetails");
            PlayerPrefs.DeleteKey("LevelTournamentEndTime");
            PlayerPrefs.DeleteKey("LevelTournamentPopup");
            PlayerPrefs.DeleteKey("levelTournament_randomlevels");

            SetThemeLastUnlokedLevel(1);
        }
    }
    //	Set the Session Data to Corresponding Session
    public void SetSessionData(SessionData data, bool doSaveXMl = true) {
        // Matches on SessionId. A known id replaces the list entry and overwrites the element's
        // attributes. An unknown id appends both a list entry and a new element. Passing doSaveXMl
        // false lets a caller apply several changes and commit once.
        int index = _sessionDetails.FindIndex(f => f.SessionId == data.SessionId);
        if (index > -1) {
            _sessionDetails[index] = data;
            // The id attribute is compared as a parsed integer. If no element matches, the list
            // entry is still replaced but the document keeps its old values.
            XElement xe_SessionDetail = xdoc_sessionDetails.Root.Descendants("Session").Where(o => o.Attribute("id").Value.TryParseInt(1) == data.SessionId).FirstOrDefault();
            if (xe_SessionDetail != null) {
                // Each attribute is written through .Value, so it must already exist on the
                // element.
                xe_SessionDetail.Attribute("StartTime").Value = data.StartTime;
                xe_SessionDetail.Attribute("CompTime").Value = data.CompTime;
                xe_SessionDetail.Attribute("SpentAmount").Value = data.SpentAmount.ToString();
                xe_SessionDetail.Attribute("TotalPurchase").Value = data.TotalPurchase.ToString();

                xe_SessionDetail.Attribute("InterSessionTime").Value = data.InterSessionTime;
                xe_SessionDetail.Attribute("SessionDuration").Value = data.SessionDuration;
                xe_SessionDetail.Attribute("PlayedTotalLevels").Value = data.PlayedTotalLevels.ToString();
                xe_SessionDetail.Attribute("TimeChanged").Value = data.TimeChanged.ToString();
                xe_SessionDetail.Attribute("CompletedLevels").Value = data.CompletedLevels.ToString();
                xe_SessionDetail.Attribute("TotalRetries").Value = data.TotalRetries.ToString();
                xe_SessionDetail.Attribute("TotalSpentCoins").Value = data.TotalSpentCoins.ToString();

                xe_SessionDetail.Attribute("GameLoadingTime").Value = data.GameLoadingTime.ToString();
                xe_SessionDetail.Attribute("ScreenFlow").Value = data.ScreenFlow;
            }
            if (doSaveXMl) {
                CommitSessionDataXML();
            }
        } else {
            // The new element carries every attribute the update branch writes, so a later call
            // with this id can overwrite them all.
            xdoc_sessionDetails.Root.Add(new XElement("Session",
                                                      new XAttribute("id", data.SessionId + string.Empty),
                                                      new XAttribute("StartTime", data.StartTime),
                                                      new XAttribute("CompTime", data.CompTime),
                                                      new XAttribute("SpentAmount", data.SpentAmount),
                                                      new XAttribute("TotalPurchase", data.TotalPurchase),

                                                      new XAttribute("InterSessionTime", data.InterSessionTime),
                                                      new XAttribute("SessionDuration", data.SessionDuration),
                                                      new XAttribute("PlayedTotalLevels", data.PlayedTotalLevels),
                                                      new XAttribute("TimeChanged", data.TimeChanged),
                                                      new XAttribute("CompletedLevels", data.CompletedLevels),
                                                      new XAttribute("TotalRetries", data.TotalRetries),
                                                      new XAttribute("TotalSpentCoins", data.TotalSpentCoins),
                                                      new XAttribute("GameLoadingTime", data.GameLoadingTime),
                                                      new XAttribute("ScreenFlow", data.ScreenFlow)));

            _sessionDetails.Add(data);
            if (doSaveXMl) {
                CommitSessionDataXML();
            }
        }
    }

    public string GetTotalSessionDuration(int day = 1, bool ForAverageData = false) {
        // Only sessions with a stored duration that is neither empty nor "0" are counted. The loop
        // below also skips those whose TimeChanged is 1.
        List<SessionData> lstSessionDetails = _sessionDetails.FindAll(f => f.SessionDuration != "0" && !string.IsNullOrEmpty(f.SessionDuration));
        TimeSpan tmspan = TimeSpan.Zero;
        double totalsec = 0;
        foreach (SessionData sdata in lstSessionDetails) {
            if (sdata.TimeChanged != 1) {
                TimeSpan sessionduratoin = TimeSpan.Zero;
                // When TryParse fails, the out value is TimeSpan.Zero, so an unreadable duration
                // adds nothing.
                TimeSpan.TryParse(sdata.SessionDuration, out sessionduratoin);
                tmspan = tmspan.Add(sessionduratoin);
            }
        }

        // The running session is added live, as server time minus its StartTime. The total
        // therefore grows between calls without any stored duration changing.
        SessionData currentsession = GetSessionData(SessionManager.Instance.SessionCount);
        if (currentsession != null && currentsession.TimeChanged != 1) {
            DateTime currsessionstarttime = DateTime.Parse(currentsession.StartTime);
            TimeSpan timespanofcurrsession = IpAddressManager.Instance.GetCurrentServerTime() - currsessionstarttime;
            tmspan = tmspan.Add(timespanofcurrsession);
        }

        //  Get Total Session Duration
        totalsec = tmspan.TotalSeconds;

        // day must be above zero. Dividing by 0 gives an infinite value that TimeSpan.FromSeconds
        // rejects. For example, a 36-hour total with day = 3 gives 43200 seconds, returned as
        // "12:00:00".
        if (ForAverageData) {
            totalsec /= day;
            tmspan = TimeSpan.FromSeconds(totalsec);
        }
        string sessionduration;
        // A day field is added in front only when it is non-zero. 1 day 2 h 3 min 4 s gives
        // "01:02:03:04", and 2 h 3 min 4 s gives "02:03:04".
        if (tmspan.Days > 0) {
            sessionduration = tmspan.Days.ToString("D2") + ":" + tmspan.Hours.ToString("D2") + ":" + tmspan.Minutes.ToString("D2") + ":" + tmspan.Seconds.ToString("D2");
        } else {
            sessionduration = tmspan.Hours.ToString("D2") + ":" + tmspan.Minutes.ToString("D2") + ":" + tmspan.Seconds.ToString("D2");
        }

        lstSessionDetails.Clear();
        lstSessionDetails = null;
        return sessionduration;
    }

    /// <summary>
    /// Builds a session with zeroed counters, StartTime from the server clock and the gap since the
    /// previous session, in the same optional-day format as GetTotalSessionDuration. It adds the
    /// session to the list and the document and saves, but only for a new id; a repeated id changes
    /// nothing.
    /// </summary>
    public void CreateSessionNode(int sessionId, TimeSpan timeSpan) {
        string _interSessionTime = string.Empty;
        if (timeSpan.Days > 0) {
            _interSessionTime = timeSpan.Days.ToString("D2") + ":" + timeSpan.Hours.ToString("D2") + ":" + timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
        } else {
            _interSessionTime = timeSpan.Hours.ToString("D2") + ":" + timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
        }
        SessionData data = new SessionData {
            SessionId = sessionId,
            StartTime = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
            CompTime = "0",

            SpentAmount = 0,
            TotalPurchase = 0,

            InterSessionTime = _interSessionTime,
            SessionDuration = "00:00:00",
            PlayedTotalLevels = 0,
            TimeChanged = 0,
            CompletedLevels = 0,
            TotalRetries = 0,
            TotalSpentCoins = 0,
            GameLoadingTime = GameLoadingTime,
            ScreenFlow = "NA"
        };


        int index = _sessionDetails.FindIndex(o => o.SessionId == sessionId);
        if (index == -1) {
            xdoc_sessionDetails.Root.Add(new XElement("Session",
                                                      new XAttribute("id", data.SessionId + string.Empty),
                                                      new XAttribute("StartTime", data.StartTime),
                                                      new XAttribute("CompTime", data.CompTime),
                                                      new XAttribute("SpentAmount", data.SpentAmount),
                                                      new XAttribute("TotalPurchase", data.TotalPurchase),

                                                      new XAttribute("InterSessionTime", data.InterSessionTime),
                                                      new XAttribute("SessionDuration", data.SessionDuration),
                                                      new XAttribute("PlayedTotalLevels", data.PlayedTotalLevels),
                                                      new XAttribute("TimeChanged", data.TimeChanged),
                                                      new XAttribute("CompletedLevels", data.CompletedLevels),
                                                      new XAttribute("TotalRetries", data.TotalRetries),
                                                      new XAttribute("TotalSpentCoins", data.TotalSpentCoins),
                                                      new XAttribute("TotalSpentGems", data.TotalSpentCoins),
                                                      new XAttribute("GameLoadingTime", data.GameLoadingTime),
                                                      new XAttribute("ScreenFlow", data.ScreenFlow)));

            _sessionDetails.Add(data);
            CommitSessionDataXML();
        }
    }

    /// <summary>
    /// Rebuilds the session document from the DataFiles/SessionDetails template through CreateXMl
    /// and saves it. It then reloads, so the in-memory list matches the rebuilt file.
    /// </summary>
    public void DeleteSessionData() {
        xdoc_sessionDetails = CreateXMl(xdoc_sessionDetails, session_XML_Name, "DataFiles/SessionDetails");
        CommitSessionDataXML();
        LoadSessionData();
    }

    public void CommitSessionDataXML() {
        XMLParser.SaveXML(xdoc_sessionDetails, session_XML_Name);
    }

    /// <summary>
    /// Three or more purchases count as Frequent, and one or two as BabyFish. Whale means a single
    /// product priced 9.99 or more, or a total of at least 9.99. Whale and Frequent together give
    /// Both. For example, three purchases at 4.99 total 14.97, which gives Both. Two purchases at
    /// 4.99 total 9.98, which gives BabyFish. SKUs with no catalogue data still count toward the
    /// purchase number but add no price.
    /// </summary>
    private void ReadPurchaseDetails(bool shouldUpdateData = true) {
        List<XElement> xe_PurchasedProducts = xdoc_purchaseDetails.Root.Descendants("PurchasedProduct").ToList();
        bool isWhale = false, isFrequent = false, isBabyfish = false;
        if (xe_PurchasedProducts.Count >= 3) {
            isFrequent = true;
        } else if (xe_PurchasedProducts.Count > 0) {
            isBabyfish = true;
        }
        float totalPurchase = 0;
        foreach (XElement xe_Products in xe_PurchasedProducts) {
            string sku = xe_Products.Attribute("sku").Value;
            var skuData = InAppDataManager.Instance.GetSkuDataForKey(sku);
            if (skuData != null) {
                totalPurchase += skuData.baseprice.TryParseFloat(0.99f);
                if (skuData.baseprice.TryParseFloat(0.99f) >= 9.99f) {
                    isWhale = true;
                }
            }
        }
        if (totalPurchase >= 9.99f) {
            isWhale = true;
        }

        if (isWhale && isFrequent) {
            PayingUserType = "Both";
        } else if (isWhale) {
            PayingUserType = "Whale";
        } else if (isFrequent) {
            PayingUserType = "Frequent";
        } else if (isBabyfish) {
            PayingUserType = "BabyFish";
        } else {
            PayingUserType = "NonPayer";
        }
    }

    /// <summary>
    /// Collects the catalogue prices of the user's in-app purchase descriptions in list order;
    /// descriptions with no data are skipped. With no prices, it returns without setting any offer.
    /// Each branch below sets offerId and a ratio code naming the branch, and all of them are
    /// reported together at the end.
    /// </summary>
    public void CheckForOffer() {
        var allSkus = DataBaseManager.Instance.lstUserInAppTypes;
        List<float> allSkuPrices = new List<float>();
        foreach (string desc in allSkus) {
            var skuData = InAppDataManager.Instance.GetSkuDataForDescriptions(desc);
            if (skuData != null) {
                allSkuPrices.Add(skuData.baseprice.TryParseFloat(0.99f));
            }
        }
        if (allSkuPrices.Count == 0) {
            return;
        }

        int countOfLastIaps = 0;
        float offerPercent = 0;
        float maxIAP = allSkuPrices.Max();
        int total = allSkuPrices.Count;
        int offerId = 0;
        bool isconditional = false;
        string ratio = "1";

        // With one or two prices, a maximum of 9.99 or less always targets one tier higher, and it
        // is conditional only if the last price is the maximum. A larger maximum targets one tier
        // higher only when it is the last price; otherwise the maximum itself is offered. For
        // example, [4.99, 19.99] gives ratio 1-2-1, a target of 24.99 and offer id 5.
        if (allSkuPrices.Count <= 2) {
            countOfLastIaps = total;
            offerPercent = 0;
            if (maxIAP <= 9.99f) {
                ratio = "1-1";
                offerId = GetOfferIdFromPrice(GetNextHigherIAP(maxIAP));
                DataBaseManager.Instance.SetUserOfferId(offerId);
                if (allSkuPrices[total - 1] == maxIAP) {
                    isconditional = true;
                }
            } else if (allSkuPrices[total - 1] == maxIAP) {
                //  It was whale 
                ratio = "1-2-1";
                isconditional = true;
                offerId = GetOfferIdFromPrice(GetNextHigherIAP(maxIAP));
                DataBaseManager.Instance.SetUserOfferId(offerId);
            } else {
                ratio = "1-2-2";
                isconditional = false;
                offerId = GetOfferIdFromPrice(maxIAP);
                DataBaseManager.Instance.SetUserOfferId(offerId);
            }
        } else {
            // With three or more prices and a maximum of 9.99 or less, the code checks only the
            // last two entries for the maximum.
            countOfLastIaps = total;
            offerPercent = 0;
            //  Check if Max IAP is not a Whale
            if (maxIAP <= 9.99f) {
                //  If last or second last is max
                //  conditional offer
                //  Look for next offer ID
                if (allSkuPrices[total - 1] == maxIAP || allSkuPrices[total - 2] == maxIAP) {
                    ratio = "2-1-1";
                    offerId = GetOfferIdFromPrice(GetNextHigherIAP(maxIAP));
                    DataBaseManager.Instance.SetUserOfferId(offerId);
                    isconditional = true;
                } else {
                    //  classic offer
                    ratio = "2-1-2";
                    offerId = GetOfferIdFromPrice(maxIAP);
                    DataBaseManager.Instance.SetUserOfferId(offerId);
                    isconditional = false;
                }
            } else {
                //  If max is a whale
                if (total > 30) {
                    ratio = "2-2-1";
                    offerPercent = 15;
                    countOfLastIaps = Mathf.RoundToInt(total * 15f / 100f);
                } else if (total > 15) {
                    ratio = "2-2-2";
                    offerPercent = 25;
                    countOfLastIaps = Mathf.RoundToInt(total * 25f / 100f);
                } else if (total > 6) {
                    ratio = "2-2-3";
                    offerPercent = 33;
                    countOfLastIaps = Mathf.RoundToInt(total * 33f / 100f);
                } else {
                    ratio = "2-2-4";
                    offerPercent = 50;
                    countOfLastIaps = Mathf.RoundToInt(total * 50f / 100f);
                }
                int startindex = total - countOfLastIaps;
                bool isWhaleInLast = false;
                for (int i = startindex; i < total; i++) {
                    if (allSkuPrices[i] == maxIAP) {
                        isWhaleInLast = true;
                    }
                }
                // If the maximum falls inside that window, the offer is one tier above it.
                // Otherwise the maximum itself is offered, and ratio 2-2-5 replaces the 2-2-x code
                // set above.
                if (isWhaleInLast) {
                    //  conditional
                    isconditional = true;
                    //  Set offer conditional
                    offerId = GetOfferIdFromPrice(GetNextHigherIAP(maxIAP));
                    DataBaseManager.Instance.SetUserOfferId(offerId);
                    //  conditional offer
                } else {
                    ratio = "2-2-5";
                    isconditional = false;
                    //  Set offer classic
                    offerId = GetOfferIdFromPrice(maxIAP);
                    DataBaseManager.Instance.SetUserOfferId(offerId);
                }
            }
        }
        // GetOfferIdFromPrice gives -1 for any target above 84.99, for example a maximum of 90
        // stepped up to 99.99. That is reported as "No"; only a positive id is "Yes".
        DataBaseManager.Instance.UpdateConditionalOfferData(offerId, total, offerPercent, maxIAP, countOfLastIaps, isconditional, ratio, (offerId > 0 ? "Yes" : "No"));
    }

    /// <summary>
    /// Steps a price up the ladder 1.99, 4.99, 9.99, 14.99, 24.99, 34.99, 49.99, 74.99, 84.99,
    /// 99.99. A price exactly on a tier moves up one, so 9.99 gives 14.99. Anything below 1.99
    /// gives 1.99, and anything above 84.99 gives 99.99.
    /// </summary>
    private float GetNextHigherIAP(float lastIAP) {
        if (lastIAP > 84.99f) {
            return 99.99f;
        } else if (lastIAP >= 74.99f) {
            return 84.99f;
        } else if (lastIAP >= 49.99f) {
            return 74.99f;
        } else if (lastIAP >= 34.99f) {
            return 49.99f;
        } else if (lastIAP >= 24.99f) {
            return 34.99f;
        } else if (lastIAP >= 14.99f) {
            return 24.99f;
        } else if (lastIAP >= 9.99f) {
            return 14.99f;
        } else if (lastIAP >= 4.99f) {
            return 9.99f;
        } else if (lastIAP >= 1.99f) {
            return 4.99f;
        }
        return 1.99f;
    }

    /// <summary>
    /// Returns the id of the lowest tier covering the price: up to 1.99 gives 13, up to 4.99 gives
    /// 14, up to 9.99 gives 15, and the tiers from 14.99 through 84.99 give 4 through 9. Anything
    /// higher gives -1.
    /// </summary>
    private int GetOfferIdFromPrice(float price) {
        if (price <= 1.99f) {
            return 13;
        } else if (price <= 4.99f) {
            return 14;
        } else if (price <= 9.99f) {
            return 15;
        } else if (price <= 14.99f) {
            return 4;
        } else if (price <= 24.99f) {
            return 5;
        } else if (price <= 34.99f) {
            return 6;
        } else if (price <= 49.99f) {
            return 7;
        } else if (price <= 74.99f) {
            return 8;
        } else if (price <= 84.99f) {
            return 9;
        } else {
            return -1;
        }
    }

    /// <summary>
    /// Reads a SKU's catalogue base price, with 0.99 passed as the TryParseFloat default.
    /// </summary>
    private float GetBasePriceFromSku(string sku) {
        var skuData = InAppDataManager.Instance.GetSkuDataForKey(sku);
        return skuData.baseprice.TryParseFloat(0.99f);
    }

    public void ShowGameUpdateScreen() {
        InputController.Instance.DisableInputForDelay(1f);
    }


    /// <summary>
    /// Removes every character except digits and dots before parsing, so "$4.99" gives 4.99.
    /// float.Parse throws when nothing numeric is left.
    /// </summary>
    public float Parse1(string input) {
        return float.Parse(Regex.Replace(input, @"[^\d.]", string.Empty));
    }

    private void ConnectThemeLevelmanagerXml() {

    }

    /// <summary>
    /// Each Commit method writes one in-memory document to its file through XMLParser.SaveXML.
    /// Edits to a document persist only when its matching Commit runs.
    /// </summary>
    public void CommitThemeLevelDataXML() {
        XMLParser.SaveXML(Theme_xdoc_levelData, Theme_level_XML_Name);
    }
    private void ConnectlevelmanagerXml() {

    }

    public void CommitLevelDataXML() {
        XMLParser.SaveXML(xdoc_levelData, level_XML_Name);
    }

    private void ConnectSessionDataXML() {

    }

    private void ConnectUserXml() {

    }

    public void CommitUserDataXML() {
        XMLParser.SaveXML(xdoc_userData, userData_XML_Name);
    }

    private void ConnectPurchaseDetailsXML() {

    }

    public void CommitPurchaseDataXML() {
        XMLParser.SaveXML(xdoc_purchaseDetails, purchaseDetails_XML_Name);
    }

    /// <summary>
    /// Sets all four storyboard flags to 0, then sets a flag to 1 when LastUnlokedLevel passes its
    /// threshold: above 31 turns on 4, above 61 turns on 5, above 81 turns on 2, and above 161
    /// turns on 3. For example, level 70 leaves only 4 and 5 on.
    /// </summary>
    public void SetStoryBoardPrefs() {
        PlayerPrefs.SetInt("storyBoard2_display", 0);
        PlayerPrefs.SetInt("storyBoard3_display", 0);
        PlayerPrefs.SetInt("storyBoard4_display", 0);
        PlayerPrefs.SetInt("storyBoard5_display", 0);

        if (LastUnlokedLevel > 31)
            PlayerPrefs.SetInt("storyBoard4_display", 1);

        if (LastUnlokedLevel > 61)
            PlayerPrefs.SetInt("storyBoard5_display", 1);

        if (LastUnlokedLevel > 81)
            PlayerPrefs.SetInt("storyBoard2_display", 1);

        if (LastUnlokedLevel > 161)
            PlayerPrefs.SetInt("storyBoard3_display", 1);
    }

    /// <summary>
    /// Removes the user, level and purchase files from persistentDataPath, then calls
    /// ParseDataFiles. File.Delete does not throw for a file that is absent.
    /// </summary>
    private void DeleteAllFiles() {
        File.Delete(Application.persistentDataPath + "/" + userData_XML_Name);
        File.Delete(Application.persistentDataPath + "/" + level_XML_Name);
        File.Delete(Application.persistentDataPath + "/" + purchaseDetails_XML_Name);
        ParseDataFiles();
    }

    /// <summary>
    /// Replaces the user document with a fresh parse of the DataFiles/UserData resource and saves
    /// it over the stored file.
    /// </summary>
    public void DeleteUserData() {
        xdoc_userData = XMLParser.ParseXML("DataFiles/UserData");
        CommitUserDataXML();
    }

    /// <summary>
    /// Removes every level element, recreates level 1 with default values and saves. It then resets
    /// the list to one level-1 entry that carries the current coin balance. Since that is the only
    /// entry, the sort and Max give 1, and the story-step branch below does not run for it.
    /// </summary>
    public void DeleteLevelData() {
        xdoc_levelData.Descendants("level").Remove();
        CreatenodeWithDefaultValue(1, string.Empty);
        CommitLevelDataXML();
        _levelDetails = null;
        _levelDetails = new List<LevelData>();
        LevelData levelData = new LevelData {
            EpisodeNumber = 1,
            Unique_Id = uniqueId,
            FB_Id = FacebookManager.Instance.MeId,
            LevelNo = 1,
            TotalCoins = CoinBalance
        };

        _levelDetails.Add(levelData);
        _levelDetails = _levelDetails.OrderBy(o => o.LevelNo).ToList();
        int _maxcompleted = _levelDetails.Max(o => o.LevelNo);
        // Caps the unlocked level at TotalLevels.
        _maxcompleted = (_maxcompleted >= TotalLevels) ? TotalLevels : _maxcompleted;
        SetLastUnlokedLevel(_maxcompleted);
        if (_maxcompleted > 3) {
            if (PlayerPrefs.GetInt("StoryStep1Completed", 0) == 0) {
                PlayerPrefs.SetInt("StoryStep1Completed", 1);
            }
            if (_maxcompleted > 8 && PlayerPrefs.GetInt("StoryStep6Completed", 0) == 0) {
                PlayerPrefs.SetInt("StoryStep6Completed", 1);
            }
            if (_maxcompleted > 502 && PlayerPrefs.GetInt("StoryStep7Completed", 0) == 0) {
                PlayerPrefs.SetInt("StoryStep7Completed", 1);
            }
        }
    }

    /// <summary>
    /// The PlayingDay check reads xdoc_userData, so it has to follow LoadUserData. The half-second
    /// wait means the installed-game check and the gift and tournament managers start only after
    /// everything above has run.
    /// </summary>
    IEnumerator DataLoader() {
        yield return UnlockTemporaryLevels();
        LoadSessionData();
        LoadLevelData();
        LoadPurchaseDetails();

        UpdateLevelIfCompelteAll();
        UpdateLevelXmlIfNeeded(true);
        UpdateThemeLevelXmlIfNeeded(true);

        LoadUserData();
        if (!isInternetAvailable()) {
            FillSpotAdPriorityList();
        }
        UserEmailId = PlayerPrefs.GetString("UserEmailId", UserEmailId);
        DataBaseManager.Instance.FillListOnStartUp();
        // A stored "0" means no playing day is recorded yet. The current server time is saved,
        // then read back on the next line, with the server time also passed as the parse fallback.
        if (xdoc_userData.Root.Element("PlayingDay").Attribute("value").Value == "0") {
            SetPlayingDay(IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"));
        }
        firstPlayingDay = xdoc_userData.Root.Element("PlayingDay").Attribute("value").Value.TryParseDateTime(IpAddressManager.Instance.GetCurrentServerTime());
        DeviceInfo = GameUIController.instance.isPhone ? "Phone" : "Tablet";
        UpdateCurrentUserType();
        yield return new WaitForSeconds(0.5f);
        CheckIfOtherGameInstalled();
        LevelGiftEventController.Instance.InitLevelGiftEvent();
        LevelTournamentManager.Instance.InitLevelTournament();
        CrownTournamentManager.Instance.InitCrownTournamnet();
    }

    /// <summary>
    /// currentEpisode is one less than the episode number of LastUnlokedLevel, so the retry check
    /// runs only when it equals exactly 1. The band is chosen once. While PlayerPrefs still holds 4
    /// (NotDefined), retries over levels 1 to 40 are summed and compared with thresholds whose
    /// defaults are 20, 34 and 50. Later calls reuse the stored band. For example, 30 retries gives
    /// Good.
    /// </summary>
    public void UpdateCurrentUserType() {
        int currentEpisode = GetEpisodeNumberFromLevelNumber(LastUnlokedLevel) - 1;
        if (currentEpisode > 0 && currentEpisode < 2) {
            if (PlayerPrefs.GetInt("CurrentUserType", 4) == 4) {
                int endLevel = currentEpisode * 40;
                int startLevel = endLevel - 40;
                int _totalRetries = LevelDetails.FindAll(f => f.LevelNo > startLevel && f.LevelNo <= endLevel).Sum(f => f.TotalLevelRetry);
                if (_totalRetries <= PlayerPrefs.GetInt("ExpertUserRetries", 20)) {
                    currentUserType = UserType.Expert;
                } else if (_totalRetries <= PlayerPrefs.GetInt("GoodUserRetries", 34)) {
                    currentUserType = UserType.Good;
                } else if (_totalRetries <= PlayerPrefs.GetInt("AverageUserRetries", 50)) {
                    currentUserType = UserType.Average;
                } else {
                    currentUserType = UserType.Poor;
                }
                PlayerPrefs.SetInt("CurrentUserType", (int)currentUserType);
            } else {
                currentUserType = (UserType)PlayerPrefs.GetInt("CurrentUserType", 4);
            }
        } else {
            currentUserType = (UserType)PlayerPrefs.GetInt("CurrentUserType", 4);
        }

        // The band goes into the user document but is not committed here.
        xdoc_userData.Root.Element("UserType").Attribute("value").SetValue(currentUserType.ToString());
    }

    /// <summary>
    /// Checks a fixed set of package ids and records a short code for each one installed.
    /// </summary>
    public void CheckIfOtherGameInstalled(bool updateStatus = false) {
        if (CheckForAppInstalled("com.lannolin.match3_balloon_puzzle_game")) {
            AddInstalledGames("BP");
        }
        if (CheckForAppInstalled("com.lannolin.christmascookie")) {
            AddInstalledGames("CC");
        }
        if(CheckForAppInstalled("com.lannolin.ice.cream.paradise.match3")) {
            AddInstalledGames("ICP");
        }
        if (CheckForAppInstalled("com.lannolin.tap.blast.match3.puzzle")) {
            AddInstalledGames("FCB");
        }
        if (CheckForAppInstalled("com.lannolin.gummy.paradise.drag.match")) {
            AddInstalledGames("GP");
        }
    }

    /// <summary>
    /// Builds a comma-separated list and skips any code already found in the string. A current
    /// value of "NA", or one of at most one character, is replaced instead of appended to. For
    /// example, "NA" plus "BP" gives "BP", then adding "CC" gives "BP,CC".
    /// </summary>
    public void AddInstalledGames(string gameName) {
        if (!OtherInstalledGames.Contains(gameName)) {
            if (OtherInstalledGames.Length > 1 && OtherInstalledGames != "NA") {
                OtherInstalledGames = OtherInstalledGames + "," + gameName;
            } else {
                OtherInstalledGames = gameName;
            }
        }
    }

    public void SendCampaignData(bool updateUniqueId = false) {
        StartCoroutine(SendCampaignDataWithDelay(updateUniqueId));
    }
    /// <summary>
    /// Waits 1.5 seconds, then posts the stored referral fields, app version and platform. This
    /// happens only for live users who have an advertising id. When updateUniqueId is false, the
    /// unique id is sent as "NA".
    /// </summary>
    IEnumerator SendCampaignDataWithDelay(bool updateUniqueId) {
        yield return new WaitForSeconds(1.5f);
        if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Live && !string.IsNullOrEmpty(AdvertIdController.Instance.AdvertisingId)) {
            string ServerUrl = "https://campaigns.example/api/insertfbcampaign.php";
            WWWForm form = new WWWForm();

            form.AddField("advertisingid", AdvertIdController.Instance.AdvertisingId);
            form.AddField("targeturl", PlayerPrefs.GetString("Facebook_TargetUrl", "NA"));
            form.AddField("ref", PlayerPrefs.GetString("Facebook_Ref", "NA"));
            form.AddField("url", PlayerPrefs.GetString("Facebook_Url", "NA"));
            form.AddField("version", AppVersion);
            form.AddField("platform", PlatForm);
            //  Add Unique ID

            if (!updateUniqueId) {
                form.AddField("uniqueid", "NA");
            } else {
                form.AddField("uniqueid", uniqueId);
            }

            WWW www = new WWW(ServerUrl, form);
            // Yielding the WWW object pauses the coroutine until the request finishes.
            yield return www;
            if (www.error == null) {
                // A "true" reply sets FetchDeferredAppLinkData to 1 on the call without the unique
                // id, or to 2 on the call with it. Any other reply sets 2. A request error leaves
                // the key unchanged.
                if (www.text == "true") {
                    //  Deffered deeplinking success
                    if (!updateUniqueId) {
                        PlayerPrefs.SetInt("FetchDeferredAppLinkData", 1);
                    } else {
                        PlayerPrefs.SetInt("FetchDeferredAppLinkData", 2);
                    }
                } else {
                    //  No Data present for the Advert ID
                    PlayerPrefs.SetInt("FetchDeferredAppLinkData", 2);
                }
            }
            www.Dispose();
        }
    }

    /// <summary>
    /// Returns the last two hyphen-separated parts of the text after the first colon. For example,
    /// "ab:1-2-3-4-5678901" gives "4-5678901". An id that is empty, "NA", shorter than 15
    /// characters or without a colon gives an empty string.
    /// </summary>
    public string GetShortUniqueId() {
        string id = string.Empty;
        if (!string.IsNullOrEmpty(UserProfile.uniqueId) && UserProfile.uniqueId != "NA") {
            if (UserProfile.uniqueId.Length >= 15) {
                string[] _temparray = UserProfile.uniqueId.Split(':');
                if (_temparray.Length > 1) {
                    _temparray = _temparray[1].Split('-');
                    id = _temparray[_temparray.Length - 2] + "-" + _temparray[_temparray.Length - 1];
                } else {
                    id = string.Empty;
                }
            } else {
                id = string.Empty;
            }
        } else {
            id = string.Empty;
        }
        return id;
    }

    /// <summary>
    /// A logged-in user's account name comes first. Otherwise, a stored name that is empty or still
    /// "Guest User" is replaced by the localized "txtYou" text, and any other stored name is
    /// returned as it is.
    /// </summary>
    public string GetUserName() {
        string defaultName = PlayerPrefs.GetString("GameUserName", string.Empty);
        if (FacebookManager.Instance.isUserLoggedIn()) {
            return FacebookManager.Instance.MeName;
        } else if (defaultName == "Guest User" || string.IsNullOrEmpty(defaultName)) {
            defaultName = LocaleManager.Instance.GetTextFromID("txtYou");
            return defaultName;
        }

        return PlayerPrefs.GetString("GameUserName", defaultName);
    }

    /// <summary>
    /// Updates both the static UserName and the PlayerPrefs key that GetUserName reads.
    /// </summary>
    public void SetUserName(string name) {
        UserName = name;
        PlayerPrefs.SetString("GameUserName", UserName);
    }
}
