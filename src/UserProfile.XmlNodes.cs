/*
 * Keeps the player's level and purchase records in two places at once: in-memory lists and
 * XDocument trees, which the Commit...XML methods write out. Level records go to xdoc_levelData,
 * or to Theme_xdoc_levelData with a Theme attribute when a non-empty theme name is passed.
 * UpdateXmlData rewrites the matching level node's attributes, or appends a new node through
 * AddNewDataToXML when there is none. Purchases are appended as PurchasedProduct nodes numbered by
 * their count. UpdatePurchaseDetailsNode then marks the node whose id equals that count, which is
 * the one CreatePurchaseDetailsNode appended last while ids run 1..n without gaps.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml.Linq;
using UnityEngine.Networking;
using System.Linq;



public partial class UserProfile : MonoBehaviour
{
    /// <summary>
    /// Createnodes with default values 
    /// </summary>
    /// <param name="LevelNumber"></param>
    public void CreatenodeWithDefaultValue(int LevelNumber, string ThemeName = "")
    {
        // Only the empty string selects the plain branch; a null ThemeName is not equal to
        // string.Empty, so it takes the themed branch too.
        if (ThemeName != string.Empty)
        {
            // The themed list is searched by level number alone, so an existing themed record for
            // this level blocks a new one whatever its theme.
            int index = _ThemelevelDetails.FindIndex(o => o.LevelNo == LevelNumber);
            // A new record is built only when the level is missing, so calling this again for a
            // known level changes nothing in memory or XML.
            if (index == -1)
            {
                //if not found 
                LevelData data = new LevelData
                {
                    EpisodeNumber = GetEpisodeNumberFromLevelNumber(LevelNumber, ThemeName),
                    Unique_Id = uniqueId,
                    FB_Id = FacebookManager.Instance.MeId,
                    LevelNo = LevelNumber,
                    TotalCoins = CoinBalance,
                    Theme= GetCurrentRunningSpecialTheme()
                };
                // The Theme field comes from GetCurrentRunningSpecialTheme() rather than from
                // ThemeName, while the XML node below gets its Theme attribute from ThemeName.
                _ThemelevelDetails.Add(data);

                //to resort the list 
                _ThemelevelDetails = _ThemelevelDetails.OrderBy(o => o.LevelNo).ToList();

                // Appending to the themed document and saving it right away; doSaveXML is true
                // here.
                AddNewDataToXML(data,true,ThemeName);
            }
        }
        else
        {
            //checking level is already saved or not 
            //otherwise create new node 
            int index = _levelDetails.FindIndex(o => o.LevelNo == LevelNumber);
            if (index == -1)
            {
                //if not found 
                LevelData data = new LevelData
                {
                    EpisodeNumber = GetEpisodeNumberFromLevelNumber(LevelNumber, ThemeName),
                    Unique_Id = uniqueId,
                    FB_Id = FacebookManager.Instance.MeId,
                    LevelNo = LevelNumber,
                    TotalCoins = CoinBalance
                };
                // Plain records carry no Theme; otherwise they get the same defaults as the themed
                // branch: current profile id, Facebook id and coin balance.
                _levelDetails.Add(data);

                //to resort the list 
                _levelDetails = _levelDetails.OrderBy(o => o.LevelNo).ToList();

                // Defaults of doSaveXML and ThemeName send this to xdoc_levelData and commit it
                // immediately.
                AddNewDataToXML(data);

                //also need to add in FB
                int FBindex = FacebookManager.Instance.lstFriendsLevelData.FindIndex(f => f.FB_Id == FacebookManager.Instance.MeId &&
                           f.LevelNo == LevelNumber);
                // Adds the player's own entry to the friends' level list only if none exists for
                // this Facebook id and level. It starts with 0 in the third argument, so adding
                // the same level twice cannot create two rows.
                if (FBindex == -1)
                {
                    //if not found then add details  
                    FacebookManager.Instance.lstFriendsLevelData.Add(new FriendsLevelData(FacebookManager.Instance.MeId, LevelNumber, 0, uniqueId));


                }
            }
        }
    }

    /// <summary>
    /// Re-records an existing purchase object as a new XML node. TotalCoins and currentEpisode are
    /// taken from the profile's current state, not from the purchase object.
    /// </summary>
    public void AddOldPurchaseDeteilsInXML(UserPurchaseDetails data)
    {

        int purchasedid = 0;
        // The new id is the current node count plus one. With 3 PurchasedProduct nodes under
        // Resources the new node gets id 4. The node is added through Root, so this numbering
        // assumes the root element is Resources.
        purchasedid = xdoc_purchaseDetails.Element("Resources").Elements("PurchasedProduct").Select(e => e).Count();
        purchasedid++;

        xdoc_purchaseDetails.Root.Add(new XElement("PurchasedProduct",
           new XAttribute("id", purchasedid),
           new XAttribute("Unique_Id", uniqueId),
           new XAttribute("sku", data.sku),
           new XAttribute("Order_Id", data.Order_Id),
           new XAttribute("price", data.price),
           new XAttribute("PurchasedCoins", data.PurchasedCoins),
           new XAttribute("CurrancyCode", data.CurrancyCode),
           new XAttribute("PurchaseDate", data.PurchaseDate),
           new XAttribute("InAppType", data.InAppType),
           new XAttribute("Plateform", data.Plateform),
           new XAttribute("PlayingDay", data.PlayingDay),
           new XAttribute("ProcessComplete", data.ProcessComplete),
           new XAttribute("SessionCount", data.SessionCount),
           new XAttribute("ShopOpenCount", data.ShopOpenCount),
           new XAttribute("Verified", data.Verified),
           new XAttribute("LastUnlockedLevel", data.LastUnlockedLevel),
           new XAttribute("fbLogin", data.FBLogin),
           new XAttribute("LevelRetry", data.LevelRetry),
           new XAttribute("Baseprice", data.Baseprice),
           new XAttribute("TotalCoins", CoinBalance),
           new XAttribute("currentEpisode", GetEpisodeNumberFromLevelNumber(LastUnlokedLevel)))
        );

        //save xml data 
        CommitPurchaseDataXML();

        // The object is stamped with this profile's id and kept in the in-memory list only after
        // the XML has been committed.
        data.Unique_Id = uniqueId;
        _PurchaseDetails.Add(data);

    }





    /// <summary>
    /// Writes one purchase to the XML with ProcessComplete 0, then builds a matching in-memory
    /// UserPurchaseDetails. Sku metadata, session and shop counters, and login and verification
    /// flags are read from the singleton managers at call time.
    /// </summary>
    public void CreatePurchaseDetailsNode(string sku, string price, int CoinsBalance, int ReasonId = 0)
    {
        int totalLevelRetry = 0;
        // Retries are read from the last unlocked level's record. If that level has no record,
        // LevelRetry is written as 0.
        LevelData data = GetLevelData(LastUnlokedLevel);
        if (data != null)
            totalLevelRetry = data.TotalLevelRetry;

        // The SKU's reward text, description and base price all come from this lookup and are read
        // below without a null check.
        SkuData _skudataobj = InAppDataManager.Instance.GetSkuDataForKey(sku);

            int purchasedid = 0;
        purchasedid = xdoc_purchaseDetails.Element("Resources").Elements("PurchasedProduct").Select(e => e).Count();
        purchasedid++;

        // Sets the shared currency code to USD before it is read for both the XML attribute and
        // the in-memory record, so every purchase recorded here carries USD.
        InAppDataManager.Instance.CurrancyCode = "USD";

        // Attribute names such as CurrancyCode and Plateform are stored as written; lookups
        // elsewhere must use the same spelling.
        xdoc_purchaseDetails.Root.Add(new XElement("PurchasedProduct",
           new XAttribute("id", purchasedid),
           new XAttribute("Unique_Id", uniqueId),
           new XAttribute("sku", sku),
           new XAttribute("Order_Id", InAppDataManager.Instance.OrderReceiptId),
           new XAttribute("price", price),
           new XAttribute("PurchasedCoins", _skudataobj.rewardtext.TryParseInt()),
           new XAttribute("CurrancyCode", InAppDataManager.Instance.CurrancyCode),
           new XAttribute("PurchaseDate", IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss")),
           new XAttribute("InAppType", _skudataobj.inappdescription),
           new XAttribute("Plateform", PlatForm),
           new XAttribute("PlayingDay", GetPlayingDay()),
           new XAttribute("ProcessComplete", (int)0),
           new XAttribute("SessionCount", SessionManager.Instance.SessionCount),
           new XAttribute("ShopOpenCount", GetShopOpenCount()),
           new XAttribute("Verified", InAppDataManager.Instance.isVerifiedInApp ? 1 : 0),
           new XAttribute("LastUnlockedLevel", LastUnlokedLevel),
           new XAttribute("fbLogin", FacebookManager.Instance.isUserLoggedIn() ? 1 : 0),
           new XAttribute("LevelRetry", totalLevelRetry),
           new XAttribute("Baseprice", _skudataobj.baseprice),
           new XAttribute("TotalCoins", CoinBalance),
           new XAttribute("currentEpisode", GetEpisodeNumberFromLevelNumber(LastUnlokedLevel)
             )
            )
        );

        //save xml data 
        CommitPurchaseDataXML();

        // The in-memory record mirrors the XML node except for price and ProcessType. It does not
        // set TotalCoins or currentEpisode.
        UserPurchaseDetails purchaseDetails = new UserPurchaseDetails();
        // Drops the first character. A price of "$4.99" is kept in memory as "4.99", while the XML
        // node above keeps "$4.99"; an empty price string would throw here.
        purchaseDetails.price = price.Remove(0, 1); //We remove the $ simbol
        purchaseDetails.Baseprice = _skudataobj.baseprice;
        purchaseDetails.Order_Id = InAppDataManager.Instance.OrderReceiptId;
        purchaseDetails.Unique_Id = uniqueId;
        purchaseDetails.CurrancyCode = InAppDataManager.Instance.CurrancyCode;
        // The server time is read again here, so if the two calls straddle a second boundary the
        // XML and in-memory dates can differ.
        purchaseDetails.PurchaseDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
        purchaseDetails.PurchasedCoins = _skudataobj.rewardtext.TryParseInt();
        purchaseDetails.InAppType = _skudataobj.inappdescription;
        purchaseDetails.Plateform = PlatForm;
        purchaseDetails.PlayingDay = GetPlayingDay();
        // Both copies start unprocessed; UpdatePurchaseDetailsNode later sets the flag, to 1 by
        // default.
        purchaseDetails.ProcessComplete =    0;
        // ProcessType exists only on the in-memory record; no XML attribute is written for it.
        purchaseDetails.ProcessType = "0";
        purchaseDetails.SessionCount = SessionManager.Instance.SessionCount;
        purchaseDetails.ShopOpenCount = GetShopOpenCount();
        purchaseDetails.Verified = InAppDataManager.Instance.isVerifiedInApp ? 1 : 0;
        purchaseDetails.LastUnlockedLevel = LastUnlokedLevel;
        purchaseDetails.FBLogin = FacebookManager.Instance.isUserLoggedIn() ? 1 : 0;
        purchaseDetails.LevelRetry = totalLevelRetry;
        purchaseDetails.sku = sku;
        _PurchaseDetails.Add(purchaseDetails);
    }

    /// <summary>
    /// Marks a purchase with the given completion value in both the XML node and the in-memory
    /// record that shares its Order_Id.
    /// </summary>
    public void UpdatePurchaseDetailsNode(int processcomplete = 1)
    {
        int id = 0;
        // The target id equals the node count. With 4 PurchasedProduct nodes numbered 1..4, the
        // node with id "4" is selected, which is the last one appended.
        id = xdoc_purchaseDetails.Element("Resources").Elements("PurchasedProduct").Select(e => e).Count();
        string orderid = string.Empty;

        XElement temp = (from e1 in xdoc_purchaseDetails.Root.Elements("PurchasedProduct")
                         where e1.Attribute("id").Value == id.ToString()
                         select e1).FirstOrDefault();

        // If no node carries that id, nothing is changed, but the XML is still committed below.
        if (temp != null)
        {
            temp.Attribute("ProcessComplete").Value = processcomplete.ToString();
            orderid = temp.Attribute("Order_Id").Value;
            // The value is read back from the attribute just set and parsed with a fallback of 0.
            // The list is searched by Order_Id, so the first record with that order id is the one
            // updated.
            PurchaseDetails.Find(f => f.Order_Id == orderid).ProcessComplete = ExtentionMethods.TryParseInt(temp.Attribute("ProcessComplete").Value, 0);
        }

        CommitPurchaseDataXML();
    }

    /// <summary>
    /// add or update a level record in the level xml
    /// </summary>
    /// <param name="data"></param>
    public void UpdateXmlData(LevelData data, bool doSaveXML = true, string ThemeName = "")
    {
        // Themed nodes are matched on both LevelNo and Theme; plain nodes are matched on LevelNo
        // alone. Only the first match is updated.
        XElement _levelElement;
        if (ThemeName != string.Empty)
        {
            // Every level node must carry LevelNo and Theme attributes, since Attribute(...).Value
            // is read on each one while searching.
            _levelElement = (from a in Theme_xdoc_levelData.Root.Descendants("level")

                             where a.Attribute("LevelNo").Value.TryParseInt() == data.LevelNo && a.Attribute("Theme").Value == ThemeName
                             select a).FirstOrDefault();

            // A missing node is appended through AddNewDataToXML, which honours doSaveXML and the
            // theme name just like the update path.
            if (_levelElement == null)
                AddNewDataToXML(data, doSaveXML, ThemeName);
            else
            {
                _levelElement.Attribute("Theme").Value = ThemeName + string.Empty;
                UpdateXmlElementData(_levelElement, data, doSaveXML);
                if (doSaveXML)
                    CommitThemeLevelDataXML();
            }
        }
        else
        {
            _levelElement = (from a in xdoc_levelData.Root.Descendants("level")

                             where a.Attribute("LevelNo").Value.TryParseInt() == data.LevelNo
                             select a).FirstOrDefault();

            // Adding here always commits, because AddNewDataToXML is called with its defaults. The
            // update path commits only when doSaveXML is true.
            if (_levelElement == null)
                AddNewDataToXML(data);
            else
            {
                UpdateXmlElementData(_levelElement, data, doSaveXML);
                if (doSaveXML)
                    CommitLevelDataXML();
            }
        }
    }


    /// <summary>
    /// Copies every tracked field of the record onto an existing level node as strings. LevelNo and
    /// Theme are not touched, so the node keeps its identity.
    /// </summary>
    private void UpdateXmlElementData(XElement LevelElement, LevelData data, bool doSaveXml = true)
    {

        // Unlike AddNewDataToXML, which writes the profile's own ids, this copies Unique_Id and
        // FB_Id from the record passed in.
        LevelElement.Attribute("Unique_Id").Value = data.Unique_Id + string.Empty;
        LevelElement.Attribute("FB_Id").Value = data.FB_Id + string.Empty;

        LevelElement.Attribute("LevelScore").Value = data.LevelScore + string.Empty;
        LevelElement.Attribute("LevelStar").Value = data.LevelStar + string.Empty;
        LevelElement.Attribute("LevelType").Value = data.LevelType + string.Empty;
        LevelElement.Attribute("RemainingMoves").Value = data.RemainingMoves + string.Empty;
        // Status is set with SetAttributeValue, which adds the attribute if the node lacks it. All
        // the other attributes here are assigned through Attribute(...).Value and must already
        // exist on the node.
        LevelElement.SetAttributeValue("Status", data.status + string.Empty);
        LevelElement.Attribute("CompTime").Value = data.CompTime + string.Empty;
        LevelElement.Attribute("StartTime").Value = data.StartTime + string.Empty;
        LevelElement.Attribute("RemainingObjectives").Value = data.RemainingObjectives + string.Empty;

        //New Keys
        LevelElement.Attribute("StartSession").Value = data.StartSession + string.Empty;
        LevelElement.Attribute("EndSession").Value = data.EndSession + string.Empty;
        LevelElement.Attribute("TotalSpentCoin").Value = data.TotalSpentCoin + string.Empty;
        LevelElement.Attribute("BoostPowerUsed").Value = data.BoostPowerUsed + string.Empty;
        LevelElement.Attribute("InGamePowerUsed").Value = data.InGamePowerUsed + string.Empty;
        LevelElement.Attribute("TotalRescueCount").Value = data.TotalRescueCount + string.Empty;
        LevelElement.Attribute("TotalMultiRescueCount").Value = data.TotalMultiRescueCount + string.Empty;
        LevelElement.Attribute("MaxRescueCount").Value = data.MaxRescueCount + string.Empty;
        LevelElement.Attribute("TotalLevelRetry").Value = data.TotalLevelRetry + string.Empty;

        LevelElement.Attribute("ObjectiveType").Value = data.ObjectiveType + string.Empty;

        LevelElement.Attribute("OnfireFireBall").Value = data.OnfireFireBall + string.Empty;
        LevelElement.Attribute("OnfireBomb").Value = data.OnfireBomb + string.Empty;
        LevelElement.Attribute("OnfireStripe").Value = data.OnfireStripe + string.Empty;
        LevelElement.Attribute("RainbowPower").Value = data.RainbowPower + string.Empty;
        LevelElement.Attribute("SwapPower").Value = data.SwapPower + string.Empty;
        LevelElement.Attribute("BigBombPower").Value = data.BigBombPower + string.Empty;
        LevelElement.Attribute("RainbowBubbleFusion").Value = data.RainbowBubbleFusion + string.Empty;
        LevelElement.Attribute("OnfirePowerPumper").Value = data.OnfirePowerPumper + string.Empty;
        LevelElement.Attribute("SurpriseBubbleBlower").Value = data.SurpriseBubbleBlower + string.Empty;
        LevelElement.Attribute("BossRollingPin").Value = data.BossRollingPin + string.Empty;

        LevelElement.Attribute("LifeRefillCoins").Value = data.LifeRefillCoins + string.Empty;
        LevelElement.Attribute("LevelSequence").Value = data.LevelSequence + string.Empty;
        LevelElement.Attribute("TotalCoins").Value = data.TotalCoins + string.Empty;
        LevelElement.Attribute("UserType").Value = data.UserType + string.Empty;

        LevelElement.Attribute("PurchaseCount").Value = data.PurchaseCount + string.Empty;
        LevelElement.Attribute("ShopOpenCount").Value = data.ShopOpenCount + string.Empty;
        LevelElement.Attribute("DifficultyBy").Value = data.DifficultyBy + string.Empty;

        LevelElement.Attribute("FreeCoins").Value = data.FreeCoins + string.Empty;
        LevelElement.Attribute("FreeRescue").Value = data.FreeRescue + string.Empty;
        LevelElement.Attribute("TotalAdSeen").Value = data.TotalAdSeen + string.Empty;
        LevelElement.Attribute("FreePowers").Value = data.FreePowers + string.Empty;
        LevelElement.Attribute("CrownEnabled").Value = data.CrownEnabled + string.Empty;
        LevelElement.Attribute("CrownStatus").Value = data.CrownStatus + string.Empty;
    }
    /// <summary>
    /// Builds a complete level node with every attribute that UpdateXmlElementData later rewrites,
    /// so nodes created here can always be updated in place.
    /// </summary>
    public void AddNewDataToXML(LevelData data, bool doSaveXML = true, string ThemeName = "")
    {
        // Numbers are turned into attribute text by concatenating with string.Empty, so level 12
        // is stored as "12" and parsed back with TryParseInt.
        XElement LevelElement = new XElement("level",
                                       new XAttribute("LevelNo", string.Empty + data.LevelNo + string.Empty),
                                       new XAttribute("Unique_Id", uniqueId),
                                       new XAttribute("FB_Id", FacebookManager.Instance.MeId),
                                       new XAttribute("LevelScore", data.LevelScore + string.Empty),
                                       new XAttribute("LevelStar", data.LevelStar + string.Empty),
                                       new XAttribute("LevelType", data.LevelType + string.Empty),
                                       new XAttribute("RemainingMoves", data.RemainingMoves + string.Empty),
                                       new XAttribute("Status", data.status + string.Empty),
                                       new XAttribute("CompTime", data.CompTime + string.Empty),
                                       new XAttribute("StartTime", data.StartTime + string.Empty),
                                       new XAttribute("RemainingObjectives", data.RemainingObjectives + string.Empty),

                                       //New Keys
                                       new XAttribute("StartSession", data.StartSession + string.Empty),
                                       new XAttribute("EndSession", data.EndSession + string.Empty),
                                       new XAttribute("TotalSpentCoin", data.TotalSpentCoin + string.Empty),
                                       new XAttribute("BoostPowerUsed", data.BoostPowerUsed + string.Empty),
                                       new XAttribute("InGamePowerUsed", data.InGamePowerUsed + string.Empty),
                                       new XAttribute("TotalRescueCount", data.TotalRescueCount + string.Empty),
                                       new XAttribute("TotalMultiRescueCount", data.TotalMultiRescueCount + string.Empty),
                                       new XAttribute("MaxRescueCount", data.MaxRescueCount + string.Empty),
                                       new XAttribute("TotalLevelRetry", data.TotalLevelRetry + string.Empty),

                                       new XAttribute("ObjectiveType", data.ObjectiveType + string.Empty),

                                       new XAttribute("OnfireFireBall", data.OnfireFireBall + string.Empty),
                                       new XAttribute("OnfireBomb", data.OnfireBomb + string.Empty),
                                       new XAttribute("OnfireStripe", data.OnfireStripe + string.Empty),
                                       new XAttribute("RainbowPower", data.RainbowPower + string.Empty),
                                       new XAttribute("SwapPower", data.SwapPower + string.Empty),
                                       new XAttribute("BigBombPower", data.BigBombPower + string.Empty),
                                       new XAttribute("RainbowBubbleFusion", data.RainbowBubbleFusion + string.Empty),
                                       new XAttribute("OnfirePowerPumper", data.OnfirePowerPumper + string.Empty),
                                       new XAttribute("SurpriseBubbleBlower", data.SurpriseBubbleBlower + string.Empty),
                                       new XAttribute("BossRollingPin", data.BossRollingPin + string.Empty),


                                       new XAttribute("LifeRefillCoins", data.LifeRefillCoins + string.Empty),
                                       new XAttribute("LevelSequence", data.LevelSequence + string.Empty),
                                       new XAttribute("TotalCoins", data.TotalCoins + string.Empty),
                                       new XAttribute("UserType", data.UserType + string.Empty),
                                       new XAttribute("PurchaseCount", data.PurchaseCount + string.Empty),
                                       new XAttribute("ShopOpenCount", data.ShopOpenCount + string.Empty),
                                       new XAttribute("DifficultyBy", data.DifficultyBy + string.Empty),



                                       new XAttribute("FreeCoins", data.FreeCoins + string.Empty),
                                       new XAttribute("FreeRescue", data.FreeRescue + string.Empty),
                                       new XAttribute("TotalAdSeen", data.TotalAdSeen + string.Empty),
                                       new XAttribute("FreePowers", data.FreePowers + string.Empty),

                                       new XAttribute("CrownEnabled", data.CrownEnabled + string.Empty),
                                       new XAttribute("CrownStatus", data.CrownStatus + string.Empty)
                                   );
        // Only themed nodes get a Theme attribute. Themed lookups in UpdateXmlData depend on it,
        // and plain lookups never read it.
        if (ThemeName != string.Empty)
        {
            LevelElement.Add(new XAttribute("Theme", ThemeName + string.Empty)
                            );

            // Themed nodes live in a separate document and are saved with their own commit, so
            // plain and themed levels with the same number do not collide.
            Theme_xdoc_levelData.Root.Add(LevelElement);
            if (doSaveXML)
                CommitThemeLevelDataXML();
        }
        else {
            // Plain nodes are appended at the end of the document without sorting. The in-memory
            // list is re-sorted by level number, but XML order simply follows insertion.
            xdoc_levelData.Root.Add(LevelElement);
            if (doSaveXML)
                CommitLevelDataXML();
        }

    }



}
