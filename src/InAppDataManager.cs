/*
 * Loads in-app product and coin-pack definitions from XML resources, keeps their prices and reward
 * amounts current, and carries a store purchase through verification to the game's success or
 * failure handling. On enable it fills InAppData and coinData, then starts the store after a
 * delay, and the store's static events call back into OnSuccess, OnFailure and
 * OnProductRequestSuccess. For a live user, the Google receipt is posted to a verification server
 * by a coroutine that races a timeout, and the responceState flag lets only the first outcome
 * reach purchaseResult. That method shows subscription screens or schedules the delayed success
 * coroutine, syncs the purchase and logs analytics, while failures end in OnPurchaseCompleted with
 * false.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine.Networking;

using LannoLin.Controllers;

/// <summary>
/// Singleton holding the product catalogue and the state of the purchase in progress. Only one
/// purchase is tracked at a time, because pId, responceState, OrderReceiptId and PurchaseToken are
/// plain fields that each PurchaseProduct call overwrites.
/// </summary>
public class InAppDataManager : Singleton<InAppDataManager>
{
    /// <summary>
    /// Lower-case alias for the inherited Instance, so callers can write InAppDataManager.instance.
    /// </summary>
    public static InAppDataManager instance { get { return Instance; } }
    /// <summary>
    /// Parsed InAppData XML, loaded once by InitInAppXML and reused afterwards.
    /// </summary>
    public XDocument xDoc_InAppData;
    [HideInInspector]
    public int ProductListReceived;
    private static string _samsungGroupId = "YOUR_SAMSUNG_GROUP_ID";
    /// <summary>
    /// Guard for purchaseResult. It is false while a purchase outcome is pending and true once one
    /// has been handled, so a late server reply or a late timeout for the same purchase is ignored.
    /// PurchaseProduct and VerifyPurchases reset it to false.
    /// </summary>
    private bool responceState;
    [HideInInspector]
    public float UsdAmount;
    [HideInInspector]
    public bool isVerifiedInApp;
    [HideInInspector]
    public bool CalledFromAwake = false;
    private bool CalledFromPurchase = false;
    private string DetectedCountry;
    /// <summary>
    /// Chooses the branch in OnSuccess: when true, a store callback is treated as a restore and
    /// only the remove-ads product is acted on.
    /// </summary>
    public bool IsFromRestore = false;
    /// <summary>
    /// Products read from the InAppData XML. Store callbacks look entries up here by sku, and
    /// OnProductRequestSuccess overwrites their price and currency with store values.
    /// </summary>
    public List<SkuData> InAppData = new List<SkuData>();
    /// <summary>
    /// Coin packs read from the GoldsData XML. They are looked up by GetSkuDataForKey1, not by
    /// GetSkuDataForKey.
    /// </summary>
    public List<CoinData> coinData = new List<CoinData>();
    [HideInInspector]
    public List<string> InAppSKUs = new List<string>();
    [HideInInspector]
    public string OrderReceiptId = string.Empty;
    [HideInInspector]
    public string PurchaseToken = string.Empty;
    [HideInInspector]
    public string CurrancyCode = "USD";
    /// <summary>
    /// Product id of the purchase in progress, set by PurchaseProduct. purchaseResult does nothing
    /// on success while it is empty.
    /// </summary>
    public string pId = string.Empty;
    /// <summary>
    /// Product from the last live OnSuccess. ReVerifyInAppPurchase resends its receipt, so it must
    /// have been set first.
    /// </summary>
    private Product inappPurchaseresult;
    [HideInInspector]
    public string PurchaseReceipt = string.Empty;
    [HideInInspector]
    public string Signature = string.Empty;
    string ErrorCode = string.Empty;
    /// <summary>
    /// Handle to the running verification coroutine, kept so the timeout coroutine can stop it by
    /// reference.
    /// </summary>
    private IEnumerator coroutine_GetResponceFromServer;
    /// <summary>
    /// Raised with the product id and a success flag. CallPurchaseFailed raises it with false, and
    /// CallPurchaseCompleteEvent raises it with true.
    /// </summary>
    public static event System.Action<string, bool> OnPurchaseCompleted;

    public static string SamsungGroupId
    {
        get { return _samsungGroupId; }
    }
    // Use this for initialization
    void Awake()
    {
        // Marks that no purchase has started yet. PurchaseProduct clears this flag again.
        CalledFromAwake = true;
        // Placeholder currency until the store reports product metadata.
        CurrancyCode = "Unknown";
    }

    /// <summary>
    /// The order matters. Products are loaded into InAppData before the store starts 1.5 seconds
    /// later, so that OnProductRequestSuccess can find each store product by sku and overwrite its
    /// price. The handlers are attached here and detached in OnDisable, so a disabled manager
    /// receives no store events.
    /// </summary>
    void OnEnable()
    {
        UnityPurchaseManager.OnSuccess += OnSuccess;
        UnityPurchaseManager.OnFailure += OnFailure;
        UnityPurchaseManager.OnProductRequestSuccess += OnProductRequestSuccess;
        SubscriptionController.OnSubscriptionStarted += OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted += OnSubscriptionExpired;
        GetInAppData();
        InitInAppProducts();
        GetGoldData();
        // Delayed through Invoke by name, so InitPurchase runs 1.5 seconds after enable and not in
        // the same frame.
        Invoke("InitPurchase", 1.5f);
    }

    void InitPurchase()
    {
        Singleton<UnityPurchaseManager>.Instance.Init();
    }

    /// <summary>
    /// Removes exactly the handlers OnEnable added. Without this, the static events would keep
    /// calling a disabled instance, and re-enabling it would attach every handler a second time.
    /// </summary>
    void OnDisable()
    {
        UnityPurchaseManager.OnSuccess -= OnSuccess;
        UnityPurchaseManager.OnFailure -= OnFailure;
        UnityPurchaseManager.OnProductRequestSuccess -= OnProductRequestSuccess;
        SubscriptionController.OnSubscriptionStarted -= OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted -= OnSubscriptionExpired;
    }

    /// <summary>
    /// Only the MonthlyRescue and MonthlyOffer subscription types raise the coin rewards of the six
    /// coin skus. Each boosted value is the base value from OnSubscriptionExpired times 1.1, for
    /// example 50 becomes 55 and 225 (247.5) becomes 248. The display text and the first reward
    /// entry are changed together, so the catalogue must give these skus at least one reward
    /// element.
    /// </summary>
    void OnSubscriptionStart(SubscriptionController.SubscriptionTypes type)
    {
        if (type == SubscriptionController.SubscriptionTypes.MonthlyRescue || type == SubscriptionController.SubscriptionTypes.MonthlyOffer)
        {
            foreach (SkuData skuData in InAppData)
            {
                if (skuData != null)
                {
                    switch (skuData.sku)
                    {
                        case "com.lannolin.bubble.pop.coins1":
                            skuData.rewardtext = "11";
                            skuData.purchaserewardsdata[0].rewardvalue = 11;
                            break;
                        case "com.lannolin.bubble.pop.coins2":
                            skuData.rewardtext = "55";
                            skuData.purchaserewardsdata[0].rewardvalue = 55;
                            break;
                        case "com.lannolin.bubble.pop.coins3":
                            skuData.rewardtext = "121";
                            skuData.purchaserewardsdata[0].rewardvalue = 121;
                            break;
                        case "com.lannolin.bubble.pop.coins4":
                            skuData.rewardtext = "248";
                            skuData.purchaserewardsdata[0].rewardvalue = 248;
                            break;
                        case "com.lannolin.bubble.pop.coins5":
                            skuData.rewardtext = "660";
                            skuData.purchaserewardsdata[0].rewardvalue = 660;
                            break;
                        case "com.lannolin.bubble.pop.coins6":
                            skuData.rewardtext = "1375";
                            skuData.purchaserewardsdata[0].rewardvalue = 1375;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores the base coin rewards for any subscription type. This runs on every
    /// SubscriptionCompleted event, even for types that never raised the rewards. Skus not listed
    /// in the switch are left unchanged.
    /// </summary>
    void OnSubscriptionExpired(SubscriptionController.SubscriptionTypes type)
    {
        foreach (SkuData skuData in InAppData)
        {
            if (skuData != null)
            {
                switch (skuData.sku)
                {
                    case "com.lannolin.bubble.pop.coins1":
                        skuData.rewardtext = "10";
                        skuData.purchaserewardsdata[0].rewardvalue = 10;
                        break;
                    case "com.lannolin.bubble.pop.coins2":
                        skuData.rewardtext = "50";
                        skuData.purchaserewardsdata[0].rewardvalue = 50;
                        break;
                    case "com.lannolin.bubble.pop.coins3":
                        skuData.rewardtext = "110";
                        skuData.purchaserewardsdata[0].rewardvalue = 110;
                        break;
                    case "com.lannolin.bubble.pop.coins4":
                        skuData.rewardtext = "225";
                        skuData.purchaserewardsdata[0].rewardvalue = 225;
                        break;
                    case "com.lannolin.bubble.pop.coins5":
                        skuData.rewardtext = "600";
                        skuData.purchaserewardsdata[0].rewardvalue = 600;
                        break;
                    case "com.lannolin.bubble.pop.coins6":
                        skuData.rewardtext = "1250";
                        skuData.purchaserewardsdata[0].rewardvalue = 1250;
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Copies each catalogue sku into InAppSKUs once. The Contains check keeps repeated calls, for
    /// example on every OnEnable, from adding duplicates.
    /// </summary>
    public void InitInAppProducts()
    {
        if (InAppData != null && InAppData.Count >= 1)
        {
            foreach (SkuData data in InAppData)
            {
                if (!InAppSKUs.Contains(data.sku))
                {
                    InAppSKUs.Add(data.sku);
                }
            }
        }
        Invoke("InitSkus", 0.3f);
    }
    void InitSkus()
    {

    }
    /// <summary>
    /// Gets InApp data from XML and initialize it
    /// </summary>
    public void InitInAppXML()
    {
        // Loads the XML only on the first call, so later calls are cheap and return the already
        // parsed document.
        if (xDoc_InAppData == null)
        {
            xDoc_InAppData = XMLParser.ParseXML("DataFiles/InAppData", XMLParser.FileLocation.ApplicationResource, false, "None");
       }
    }

    /// <summary>
    /// Reads every skudetail element of the GoldsData XML into coinData. The file is parsed on
    /// every call, but the list is filled only while it is empty, so a second OnEnable adds
    /// nothing.
    /// </summary>
    public  void GetGoldData()
    {
        XDocument xdoc = XMLParser.ParseXML("DataFiles/GoldsData", XMLParser.FileLocation.ApplicationResource, false, "None");

        int cnt = 0;
        if (coinData == null || coinData.Count <= 0)
        {
            List<XElement> skulst = xdoc.Descendants("skudetail").ToList();

            foreach (XElement goldData in skulst)
            {
                CoinData goldofferData = GetGoldOfferData(goldData);
                if (goldofferData != null)
                {
                    if (!coinData.Contains(goldofferData))
                    {
                        coinData.Add(goldofferData);
                    }
                    cnt++;
                }
            }
        }
    }

    /// <summary>
    /// Builds one CoinData from a skudetail element. The sku, price, id, rewardtext, description,
    /// actualprice and discount attributes must all be present, because .Value on a missing
    /// attribute throws. A null element yields null, which GetGoldData skips.
    /// </summary>
    private CoinData GetGoldOfferData(XElement golddetail)
    {
        if (golddetail != null)
        {
            string _sku = golddetail.Attribute("sku").Value;
            string _price = golddetail.Attribute("price").Value;
            // TryParse writes 0 to _id when parsing fails, so an id such as "x" gives 0, not the
            // initial 1. The discount is parsed the same way.
            int _id = 1; int.TryParse(golddetail.Attribute("id").Value, out _id);
            string _rewardtext = golddetail.Attribute("rewardtext").Value;
            string _desc = golddetail.Attribute("description").Value;
            // The store's price is kept as given, while actualprice gets a dollar sign prepended,
            // so "4.99" becomes "$4.99".
            string _actualPrice = ("$" + golddetail.Attribute("actualprice").Value.ToString());

            List<PurchaseRewards> lstRewards = new List<PurchaseRewards>();
            int _dis = 0; int.TryParse(golddetail.Attribute("discount").Value, out _dis);
            if (golddetail.HasElements)
            {
                // Each child reward element gives a reward type and an integer amount. An
                // unparsable amount becomes 0.
                foreach (XElement inappdetail in golddetail.Elements("reward"))
                {
                    string _rewardtype = inappdetail.Attribute("rewardtype").Value;
                    int _rewardInt = 0; int.TryParse(inappdetail.Attribute("reward").Value, out _rewardInt);

                    PurchaseRewards tempStoreRewards = new PurchaseRewards(_rewardtype, _rewardInt);
                    if (!lstRewards.Contains(tempStoreRewards))
                    {
                        lstRewards.Add(tempStoreRewards);
                    }
                }
            }
            return new CoinData(_sku, _price, _id, _rewardtext, _desc, lstRewards, _dis, _actualPrice);
        }
        return null;
    }

    /// <summary>
    /// Get InApp offer data from XML and populate it
    /// </summary>
    public void GetInAppData()
    {
        // Loads the XML first, because the list below reads xDoc_InAppData directly.
        InitInAppXML();
        int cnt = 0;
        // Fills the catalogue only while it is empty, so calling this again does not reparse or
        // duplicate the entries.
        if (InAppData == null || InAppData.Count <= 0)
        {
            List<XElement> skulst = xDoc_InAppData.Descendants("skudetail").ToList();

            foreach (XElement inappdata in skulst)
            {
                SkuData offerData = GetSKUOfferData(inappdata);
                if (!InAppData.Contains(offerData))
                {
                    InAppData.Add(offerData);
                }
                cnt++;
            }
        }
    }

    /// <summary>
    /// Read the given offerData and store the values in a class
    /// </summary>
    private SkuData GetSKUOfferData(XElement skudetail)
    {
        if (skudetail != null)
        {
            string _sku = skudetail.Attribute("sku").Value;
            string _price = skudetail.Attribute("price").Value;
            string _baseprice = skudetail.Attribute("baseprice").Value;
            string _currnacy = skudetail.Attribute("currancyCode").Value;

            // The base price is kept both as text and as a float. The text form is what
            // verification sends as the price field.
            float baseAmt = float.Parse(_baseprice);
            int _isconsumable = 1;
            int _id = 1;
            int.TryParse(skudetail.Attribute("iscosumable").Value, out _isconsumable);
            int.TryParse(skudetail.Attribute("id").Value, out _id);
            string _rewardtext = skudetail.Attribute("rewardtext").Value;
            string _desc = skudetail.Attribute("description").Value;
            string _actualPrice = ("$" + skudetail.Attribute("actualprice").Value.ToString());

            List<PurchaseRewards> lstRewards = new List<PurchaseRewards>();
            int _dis = 0; int.TryParse(skudetail.Attribute("discount").Value, out _dis);
            if (skudetail.HasElements)
            {
                foreach (XElement inappdetail in skudetail.Elements("reward"))
                {
                    string _rewardtype = inappdetail.Attribute("rewardtype").Value;
                    int _rewardInt = 0; int.TryParse(inappdetail.Attribute("reward").Value, out _rewardInt);

                    PurchaseRewards tempRewards = new PurchaseRewards(_rewardtype, _rewardInt);
                    if (!lstRewards.Contains(tempRewards))
                    {
                        lstRewards.Add(tempRewards);
                    }
                }
            }
            return new SkuData(_sku, _currnacy, _price,_isconsumable, _id, _rewardtext, _desc, lstRewards, _baseprice, baseAmt, _dis, _actualPrice);
        }
        return null;
    }

    /// <summary>
    /// A restore only re-grants remove ads. A normal purchase by a live user is sent to server
    /// verification with its receipt ids stored first. Any other user gets a generated order id
    /// made from the short unique id, an underscore and the total in-app count, and succeeds at
    /// once.
    /// </summary>
    void OnSuccess(Product product)
    {
        if (IsFromRestore)
        {
            if (product.definition.id.Equals("com.lannolin.bubble.pop.removeads"))
            {
                PlayerPrefs.SetInt("RemoveAdsPref", 1);
            }
        }
        else
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
            {
                GooglePurchaseReceipt receiptDetails = Singleton<UnityPurchaseManager>.Instance.GetGooglePurchaseData(product.receipt);
                OrderReceiptId = receiptDetails.orderId;
                PurchaseToken = receiptDetails.purchaseToken;
                // Stored so that ReVerifyInAppPurchase can send the same receipt again later.
                inappPurchaseresult = product;
                VerifyPurchases(product);
            }
            else
            {
                OrderReceiptId = UserProfile.instance.GetShortUniqueId() + "_" + UserProfile.GetTotalInAppCount();
                purchaseResult(true, product);
            }
        }
    }

    /// <summary>
    /// Decides whether a subscription receipt can be passed to the subscription checker. The
    /// receipt is a JSON wrapper with Store and Payload. For GooglePlay, Payload holds a json
    /// field, that json holds developerPayload, and developerPayload must itself decode to JSON
    /// with is_free_trial and has_introductory_price_trial keys. The listed Amazon and Apple stores
    /// pass without further checks, and any other store fails.
    /// </summary>
    private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
    {
        //Checking whether the product is purchase by 1.19 or later SDK since it will not be able to be managed by SubscriptionManager class.
        Dictionary<string, object> receipt_wrapper = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode(receipt);
        if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
        {
            Debug.Log("The product receipt does not contain enough information");
            return false;
        }
        string store = (string)receipt_wrapper["Store"];
        string payload = (string)receipt_wrapper["Payload"];
        // A Payload that is present but null fails the check, the same as a missing one.
        if (payload != null)
        {
            switch (store)
            {
                case "GooglePlay":
                    //This is "payload" for GooglePlay store.
                    Dictionary<string, object> payload_wrapper = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode(payload);
                    if (!payload_wrapper.ContainsKey("json"))
                    {
                        Debug.LogError("IAP The product receipt does not contain enough information, the 'json' field is missing");
                        return false;
                    }
                    //This is "payload" field for the "payload" (wrapped SkuDetails) because it's wrapped.
                    Dictionary<string, object> skuDeails_wrapper = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode((string)payload_wrapper["json"]);
                    if (skuDeails_wrapper != null && !skuDeails_wrapper.ContainsKey("developerPayload"))
                    {
                        Debug.LogError("IAP The product receipt does not contain enough information, the 'developerPayload' field is missing");
                        return false;
                    }
                    //This is "payload" filed for the actual payload.
                    string actual_payload = (string)skuDeails_wrapper["developerPayload"];
                    Dictionary<string, object> developerPayloads = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode(actual_payload);
                    if (developerPayloads == null || !developerPayloads.ContainsKey("is_free_trial") || !developerPayloads.ContainsKey("has_introductory_price_trial"))
                    {
                        Debug.LogError("IAP The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                        return false;
                    }
                    return true;
                case "AmazonApps":
                case "AppleAppStore":
                case "MacAppStore":
                    return true;
                default:
                    return false;
            }
        }
        return false;
    }

    /// <summary>
    /// The receipt ids are cleared first, so a failed purchase leaves no stale ids from an earlier
    /// one. A DuplicateTransaction on remove ads means the item is already owned, so it is granted,
    /// with sync released, input paused for half a second and the success screen shown. Any other
    /// failure goes to purchaseResult as a failure.
    /// </summary>
    void OnFailure(Product product, string message)
    {
        OrderReceiptId = string.Empty;
        PurchaseToken = string.Empty;

        if (product.definition.id.Equals("com.lannolin.bubble.pop.removeads") && message.Equals("DuplicateTransaction"))
        {
            PlayerPrefs.SetInt("RemoveAdsPref", 1);
            Singleton<DataBaseManager>.Instance.DisableCommonSync(false);
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameController.instance.SpawnUIScreen("RemoveAdsSuccess", false, 1.75f);
            if (UserProfile.instance != null)
            {
                UserProfile.instance.InvokeRemoveAdsInapp();
            }
            Debug.LogError("Duplicate InApp...");
        }
        else {
            // Failure still goes through purchaseResult, so it is ignored if an outcome was
            // already handled for this purchase.
            purchaseResult(false, null);
        }
        
    }

    /// <summary>
    /// Runs when the store returns its product list. Each product that matches a catalogue sku gets
    /// the store's localized price string and currency code in place of the XML values. The
    /// currency code is also stored in DetectedCountry, which getLanguageFromCurrancyCode reads.
    /// </summary>
    void OnProductRequestSuccess(Product[] products)
    {
        foreach (Product p in products)
        {
            bool isproducAvailable = true;

            int index = InAppData.FindIndex(f => f.sku == p.definition.id);
            if (index > -1 && isproducAvailable )
            {
                InAppData[index].currencycode = p.metadata.isoCurrencyCode;
                if (string.IsNullOrEmpty(p.metadata.isoCurrencyCode))
                {
                    CurrancyCode = "USD";
                }
                else
                {
                    CurrancyCode = p.metadata.isoCurrencyCode;
                }
                CurrancyCode = p.metadata.isoCurrencyCode;
                DetectedCountry = p.metadata.isoCurrencyCode;
                InAppData[index].price = p.metadata.localizedPriceString;
            }

            // Owned subscriptions are checked with "init", not "success", so startup only
            // re-applies existing state. The remove-ads product is matched on its store-specific
            // id, and a receipt on it re-grants remove ads.
            if (p.definition.type == ProductType.Subscription && p.hasReceipt)
            {
                Singleton<SubscriptionController>.Instance.checkForSubscription(p, "init");
            }
            else if (p.definition.storeSpecificId.Equals("com.lannolin.bubble.pop.removeads") && p.hasReceipt)
            {
                PlayerPrefs.SetInt("RemoveAdsPref", 1);
                if (UserProfile.instance != null)
                {
                    UserProfile.instance.InvokeRemoveAdsInapp();
                }
            }
        }

    }
    /// <summary>
    /// Live users resend the stored receipt to the server. Other users only sync, and only when
    /// Constants.AWSSync is on.
    /// </summary>
    public void ReVerifyInAppPurchase()
    {
        if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
        {
            ReVerifyPurchases(inappPurchaseresult);
        }
        else
        {
          if (Constants.AWSSync)
            {
                Singleton<DataBaseManager>.Instance.InsertUserPurchaseData(false, null);
            }
        }
    }
    /// <summary>
    /// Builds the same form as VerifyPurchases from the stored product. The reply is handled by
    /// GetAgainResponceFromServer, which never calls purchaseResult, so a re-check never changes
    /// the screens shown for the purchase. The coroutine is started by name with a WWW request.
    /// </summary>
    void ReVerifyPurchases(Product result)
    {
        GooglePurchaseReceipt receiptDetails = Singleton<UnityPurchaseManager>.Instance.GetGooglePurchaseData(result.receipt);

        string verifyUrl = "https://purchase-verify.example/games/verify_google_com.php";
        WWWForm form = new WWWForm();
        var data = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode(result.receipt);
        string jsonPayload = (string)data["Payload"];
        var payload = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode(jsonPayload);
        string jsonField = (string)payload["json"];
        form.AddField("data", jsonField.Trim());
        form.AddField("signature", receiptDetails.signature.Trim());
        form.AddField("currencycode", CurrancyCode);
        // GetSkuDataForKey returns null for an id not in InAppData, so the product must be in the
        // catalogue or this line throws.
        form.AddField("price", GetSkuDataForKey(result.definition.id).baseprice.ToString());
        form.AddField("isnew", "1");
        form.AddField("gamename", "pp");

        StartCoroutine("GetAgainResponceFromServer", new WWW(verifyUrl, form));
    }

    /// <summary>
    /// Syncs the purchase only when the server reply contains "true" and sync is enabled. A network
    /// error or a negative reply does nothing.
    /// </summary>
    IEnumerator GetAgainResponceFromServer(WWW purchaseData)
    {
        StartCoroutine("ThresholdTimerForServerResponseAgain");
        yield return purchaseData;
        StopCoroutine("ThresholdTimerForServerResponseAgain");

        bool purchaseState = true;
        if (purchaseData.error == null)
        {
            // The check is a case-insensitive substring test, so a reply such as "TRUE" or
            // {"valid":true} counts as verified.
            purchaseState = purchaseData.text.Trim().ToLower().Contains("true") ? true : false;

            if (purchaseState && Constants.AWSSync)
            {
                Singleton<DataBaseManager>.Instance.InsertUserPurchaseData(false, null);
            }
        }
    }

    IEnumerator ThresholdTimerForServerResponseAgain()
    {
        yield return new WaitForSeconds(UserProfile.DefaultThresoldTime);
        if (coroutine_GetResponceFromServer != null)
            StopCoroutine(coroutine_GetResponceFromServer);
    }

    /// <summary>
    /// Verify the productid we get with the google server using jSon data received from Google
    /// </summary>
    /// <param name="result"></param>
    void VerifyPurchases(Product result)
    {
        responceState = false;
        GooglePurchaseReceipt receiptDetails = Singleton<UnityPurchaseManager>.Instance.GetGooglePurchaseData(result.receipt);


            string verifyUrl = "https://purchase-verify.example/games/verify_google_com.php";
            WWWForm form = new WWWForm();
            var data = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode(result.receipt);
            string jsonPayload = (string)data["Payload"];
            var payload = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode(jsonPayload);
            string jsonField = (string)payload["json"];
            form.AddField("data", jsonField.Trim());
            form.AddField("signature", receiptDetails.signature.Trim());
            form.AddField("currencycode", CurrancyCode);
            form.AddField("price", GetSkuDataForKey(result.definition.id).baseprice.ToString());
            form.AddField("isnew", "1");
            form.AddField("gamename", "pp");
            coroutine_GetResponceFromServer = GetResponceFromServer(new WWW(verifyUrl, form), result);
            StartCoroutine(coroutine_GetResponceFromServer);

     }

    /// <summary>
    /// A timeout coroutine runs alongside the request. Whichever finishes first calls
    /// purchaseResult first and wins because of responceState. A network error leaves purchaseState
    /// false, so it is reported as a failed purchase.
    /// </summary>
    IEnumerator GetResponceFromServer(WWW purchaseData,Product product)
    {
        StartCoroutine("ThresholdTimerForServerResponse");
        yield return purchaseData;

        // Stopping the timer by name works because it was started by name just above.
        StopCoroutine("ThresholdTimerForServerResponse");

        bool purchaseState = false;
        if (purchaseData.error == null)
        {
            purchaseState = purchaseData.text.Trim().ToLower().Contains("true") ? true : false;

            if (!purchaseState)
            {
                isVerifiedInApp = false;
            }
            else
            {
                isVerifiedInApp = true;
            }
        }
        purchaseResult(purchaseState,product);
    }

    /// <summary>
    /// After UserProfile.DefaultThresoldTime seconds it stops the pending verification request and
    /// reports failure. If the reply already arrived, this coroutine was stopped and never gets
    /// here.
    /// </summary>
    IEnumerator ThresholdTimerForServerResponse()
    {
        yield return new WaitForSeconds(UserProfile.DefaultThresoldTime);
        if (coroutine_GetResponceFromServer != null)
            StopCoroutine(coroutine_GetResponceFromServer);
        purchaseResult(false,null);
    }

    public string GetActualPriceFromDiscount(string inappPrice, string discountprice)
    {
        return "0";
    }

    /// <summary>
    /// Save data on purchase success
    /// </summary>
    void purchaseResult(bool boolpurchaseResult, Product product = null)
    {
        if (!responceState)
        {
            responceState = true;
            if (boolpurchaseResult)
            {
                if (pId != string.Empty)
                {
                    if (GameController.instance.PeekScreen() != null)
                    {
                        if (GameController.instance.PeekScreen().name != "MainScreen")
                        {
                            if (product == null)
                            {
                                StartCoroutine("CallPurchaseSuccessfully");
                            }
                            else
                            {
                                if (product.hasReceipt)
                                {
                                    if (product.definition.type == ProductType.Subscription)
                                    {
                                        // Subscriptions are applied and the success screen is
                                        // chosen by id substring, checked in order. subscription1
                                        // shows SubscriptionSuccess2 when the top screen is a
                                        // SubscriptionRed screen and SubscriptionSuccess1
                                        // otherwise. subscription2 always shows
                                        // SubscriptionSuccess3. Ids 3 and 4, or 5 and 6, change
                                        // screens only when a Subscription screen is on top.
                                        // Contains also matches longer ids, so "subscription10" is
                                        // taken by the subscription1 branch.
                                        if (checkIfProductIsAvailableForSubscriptionManager(product.receipt))
                                        {
                                            Singleton<SubscriptionController>.Instance.checkForSubscription(product, "success");
                                            Singleton<DataBaseManager>.Instance.DisableCommonSync(false);
                                            if (product.definition.id.Contains("subscription1"))

                                            {
                                                if (GameController.instance.PeekScreen().name.Contains("SubscriptionRed"))
                                                {
                                                    GameController.instance.DespawnUIScreen(true);

                                                    GameController.instance.SpawnUIScreenWithDealy("SubscriptionSuccess2", 1.00f,0.5f);
                                                }
                                                else
                                                {
                                                    GameController.instance.DespawnUIScreen(true);

                                                    GameController.instance.SpawnUIScreenWithDealy("SubscriptionSuccess1", 1.00f,0.65f);
                                                }

                                                

                                            }
                                            else if (product.definition.id.Contains("subscription2"))
                                            {
                                                if (GameController.instance.PeekScreen().name.Contains("SubscriptionRescue"))
                                                {
                                                    GameController.instance.DespawnUIScreen(true);
                                                }
                                                GameController.instance.SpawnUIScreenWithDealy("SubscriptionSuccess3", 1.00f,0.5f);
                                            }
                                            else if ((product.definition.id.Contains("subscription3")) || (product.definition.id.Contains("subscription4")))
                                            {
                                                if (GameController.instance.PeekScreen().name.Contains("Subscription"))
                                                {
                                                    GameController.instance.DespawnUIScreen(true);

                                                    GameController.instance.SpawnUIScreenWithDealy("SubscriptionSuccess2", 1.00f,0.5f);
                                                }
                                            }
                                            else if ((product.definition.id.Contains("subscription5")) || (product.definition.id.Contains("subscription6")))
                                            {
                                                if (GameController.instance.PeekScreen().name.Contains("Subscription"))
                                                {
                                                    GameController.instance.DespawnUIScreen(true);
                                                    
                                                    GameController.instance.SpawnUIScreenWithDealy("SubscriptionSuccess3", 1.00f,0.5f);
                                                }
                                            }
                                            // Should save to AWS Server after success of Subcription
                                            if (Constants.AWSSync)
                                            {
                                                Singleton<DataBaseManager>.Instance.InsertUserPurchaseData(false,null);
                                            }
                                        }
                                        else
                                        {
                                            Debug.LogError("IAP This product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.");
                                        }
                                    }
                                    else
                                    {
                                        // A consumable or non-consumable product succeeds after
                                        // the one-second delay in CallPurchaseSuccessfully, is
                                        // synced when enabled, and is reported to analytics.
                                        StartCoroutine("CallPurchaseSuccessfully");
                                        Debug.LogError("AppsFlyerTrackerCallbacks INAPP DONE");
                                        if (Constants.AWSSync)
                                        {
                                            Singleton<DataBaseManager>.Instance.InsertUserPurchaseData(false, null);
                                        }
                                        // The sku comes from the ProductId preference written in
                                        // PurchaseProduct. It must be in InAppData, because its
                                        // sku and description are read below when the Facebook
                                        // purchase log is enabled.
                                        string sku = PlayerPrefs.GetString("ProductId", string.Empty);
                                        SkuData currentSkuData = GetSkuDataForKey(sku);
                                        string strType = "Consumable";
                                        if (product.definition.type == ProductType.Subscription)
                                        {
                                            strType = "Subscription";
                                        }
                                        else if (product.definition.type == ProductType.NonConsumable)
                                        {
                                            strType = "NonConsumable";
                                        }

                                        GooglePurchaseReceipt receiptDetails = Singleton<UnityPurchaseManager>.Instance.GetGooglePurchaseData(product.receipt);
                                        OrderReceiptId = receiptDetails.orderId;
                                        PurchaseToken = receiptDetails.purchaseToken;
                                        // Takes apart the same Payload and json wrapping as
                                        // verification, so AppsFlyer receives the raw purchase
                                        // json and signature along with the store price and
                                        // currency.
                                        var data = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode(product.receipt);
                                        string jsonPayload = (string)data["Payload"];
                                        var payload = (Dictionary<string, object>)UnityEngine.Purchasing.MiniJson.JsonDecode(jsonPayload);
                                        string jsonField = (string)payload["json"];
                                        appsFlyerManager.instance.TrackInAppPurchaseValidateEvent(jsonField.Trim(), receiptDetails.signature.Trim(), ((float)product.metadata.localizedPrice).ToString(), product.metadata.isoCurrencyCode,null,null);
                                        if (Singleton<FacebookManager>.Instance.EnableFacebookEventLog && Singleton<FacebookManager>.Instance.EnableFacebookPurchaseEventLog)
                                        {
                                            Singleton<FacebookManager>.Instance.TrackInAppPurchaseEvent((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, currentSkuData.sku, strType, currentSkuData.inappdescription);
                                        }

                                    }
                                }
                            }
                            
                        }

                    }
                }
            }
            else
            {
                StartCoroutine("CallPurchaseFailed");
            }
        }
    }

    /// <summary>
    /// The one-second wait delays the sync release and the profile update, which is sent the
    /// catalogue entry for pId. For a coin-pack sku that is not in InAppData, this entry is null.
    /// </summary>
    IEnumerator CallPurchaseSuccessfully()
    {
        yield return new WaitForSeconds(1.0f);
        Singleton<DataBaseManager>.Instance.DisableCommonSync(false);

        SkuData skuData = GetSkuDataForKey(pId);

        UserProfile.instance.UpdateInappInAWS(skuData, CalledFromAwake);
    }

    /// <summary>
    /// The failure is recorded on the profile and the event raised only when the event has
    /// subscribers. After the one-second wait, sync is released in either case.
    /// </summary>
    IEnumerator CallPurchaseFailed()
    {
        yield return new WaitForSeconds(1.0f);
        Singleton<DataBaseManager>.Instance.DisableCommonSync(false);
        if (OnPurchaseCompleted != null)
        {
            UserProfile.instance.purchaseFailed = true;

            OnPurchaseCompleted(pId, false);
        }
    }

    /// <summary>
    /// Raises the completion event as a success for the given sku, skipped when nobody is
    /// subscribed.
    /// </summary>
    public void CallPurchaseCompleteEvent(string sku)
    {
        if (OnPurchaseCompleted != null)
        {
            OnPurchaseCompleted(sku, true);
        }
    }

    /// <summary>
    /// Starts a purchase. It records the id, resets the per-purchase flags and stores the id under
    /// ProductId, then turns on sync with a 30-second argument. Debug builds skip the store: they
    /// make an order id from the short unique id, a dash and a random number from 200000 to 499999,
    /// and report success with no product. Release builds ask the store, whose callbacks arrive
    /// later in OnSuccess or OnFailure.
    /// </summary>
    public void PurchaseProduct(string productId)
    {
        pId = productId;
        responceState = false;
        CalledFromAwake = false;
        isVerifiedInApp = false;
        PlayerPrefs.SetString("ProductId", pId);
        Singleton<DataBaseManager>.Instance.EnableCommonSync(true, 30.0f);
        ErrorCode = string.Empty;
        CalledFromPurchase = true;
        CalledFromAwake = false;

        if (Debug.isDebugBuild)
        {
            // Test Purchase
            OrderReceiptId = UserProfile.instance.GetShortUniqueId() + "-" + UnityEngine.Random.Range(200000, 500000);
            purchaseResult(true);
        }
        else
        {
            Singleton<UnityPurchaseManager>.Instance.Purchase(productId);
        }
    }
    /// <summary>
    /// Looks up a coin pack by sku. SingleOrDefault returns null when no entry matches and throws
    /// when two or more match.
    /// </summary>
    public CoinData GetSkuDataForKey1(string _sku)
    {
        return coinData.SingleOrDefault(item => item.sku == _sku);
    }
    /// <summary>
    /// Looks up a catalogue product by sku. It returns null when the sku is unknown and throws if
    /// the catalogue holds the sku twice.
    /// </summary>
    public SkuData GetSkuDataForKey(string _sku)
    {
        return InAppData.SingleOrDefault(item => item.sku == _sku);
    }
    /// <summary>
    /// Matches the exact description first. Failing that, it drops the first word and matches any
    /// description containing the rest, so "Buy Starter Pack" falls back to "Starter Pack". A
    /// one-word description leaves an empty string, which every description contains, so lookup by
    /// it returns the single product only when the catalogue has exactly one. SingleOrDefault
    /// throws when more than one entry matches.
    /// </summary>
    public SkuData GetSkuDataForDescriptions(string _description)
    {
        if (InAppData.SingleOrDefault(item => item.inappdescription == _description) != null)
        {
            return InAppData.SingleOrDefault(item => item.inappdescription == _description);
        }
        else
        {
            string[] nameParts = _description.Split(' ');
            string paymentName = string.Empty;
            for (int i = 1; i < nameParts.Length; ++i)
            {
                paymentName += nameParts[i] + " ";
            }
            paymentName = paymentName.Trim();
            if (InAppData.SingleOrDefault(item => item.inappdescription.Contains(paymentName)) != null)
            {
                return InAppData.SingleOrDefault(item => item.inappdescription.Contains(paymentName));
            }
        }
        return null;
    }
    public string RemoveCurrenncySymbol(string inappPrice, string discountprice)
    {

        //  price = 214.15, discount = 80.00; actualprice = 214.15*100/(100-80) = 1070.75;
        string temp = System.Text.RegularExpressions.Regex.Replace(inappPrice, "[^0-9.,]", string.Empty);

        // Undoes a percentage discount. The price with its currency symbol removed is divided by
        // the fraction left after the discount. For "$4.99" with discount "50", temp is "4.99",
        // the result is 4.99 * 100 / 50 = 9.98, and the numeric part is replaced in place, so
        // "$9.98" is returned.
        float actualprice = (float.Parse(temp) * 100 / (100 - float.Parse(discountprice)));
        // The number is formatted with the invariant culture, so the output always uses a dot for
        // decimals and commas for thousands.
        string disPrice = inappPrice.Replace(temp, actualprice.ToString("##,#0.00", System.Globalization.CultureInfo.InvariantCulture));

        return disPrice;
    }

    /// <summary>
    /// Maps the currency code seen in the last product callback to a language code. EUR, an
    /// unlisted code, and a DetectedCountry that was never set all give an empty string.
    /// </summary>
    public string getLanguageFromCurrancyCode()
    {
        string language = string.Empty;
        switch (DetectedCountry)
        {
            case "EUR":
                break;
            case "CZK":
                language = "CS";
                break;
            case "DKK":
                language = "DA";
                break;
            case "IDR":
                language = "IN";
                break;
            case "JPY":
                language = "JA";
                break;
            case "KRW":
                language = "KO";
                break;
            case "MYR":
                language = "MS";
                break;
            case "NOK":
                language = "NO";
                break;
            case "PLN":
                language = "PL";
                break;
            case "RUB":
                language = "RU";
                break;
            case "SEK":
                language = "SV";
                break;
            case "TRY":
                language = "TR";
                break;
            case "VND":
                language = "VN";
                break;
            case "CNY":
                language = "ZHsi";
                break;
        }
        return language;
    }
    /// <summary>
    /// Maps a two-letter country code to a language code. Some codes pass through unchanged, while
    /// others differ, for example JP gives JA, SE gives SV and DK gives DA. MY and SG both give MS,
    /// and any unlisted code gives an empty string.
    /// </summary>
    public string GetcountryFromAlphaCode(string alpha2Code)
    {
        string language = string.Empty;
        switch (alpha2Code)
        {
            case "FR":
                language = "FR";
                break;
            case "CZ":
                language = "CS";
                break;
            case "DK":
                language = "DA";
                break;
            case "DE":
                language = "DE";
                break;
            case "ES":
                language = "ES";
                break;
            case "FI":
                language = "FI";
                break;
            case "ID":
                language = "ID";
                break;
            case "IT":
                language = "IT";
                break;
            case "JP":
                language = "JA";
                break;
            case "KR":
                language = "KO";
                break;
            case "MY":
            case "SG":
                language = "MS";
                break;
            case "NL":
                language = "NL";
                break;
            case "NO":
                language = "NO";
                break;
            case "PT":
                language = "PT";
                break;
            case "PL":
                language = "PL";
                break;
            case "RU":
                language = "RU";
                break;
            case "SE":
                language = "SV";
                break;
            case "TR":
                language = "TR";
                break;
            case "VN":
                language = "VN";
                break;
            case "CN":
                language = "ZHsi"; //Simplified Chinese
                break;
        }
        return language;
    }
}
