/*
 * Runs the starter-offer popup. On each enable it picks one of three in-app products from the
 * offer show count, fills the coins or bundle panel with reward text, price, SKU and discount, and
 * listens for purchase completion. A buy tap blocks input, checks connectivity after 0.4 s and
 * starts the store purchase. The completion event re-enables input and, for a successful
 * starter-offer product, marks the purchase and closes the screen. OnDisable stops listening,
 * measures how long the popup stayed open excluding unfocused time, optionally records the offer
 * shown and its outcome, and reopens any remembered previous screen.
 */
using System.Collections;
using System.Globalization;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class StartupScreen : MonoBehaviour {
  /// <summary>
  /// spentTime holds the open timestamp while the popup is shown and becomes elapsed whole seconds
  /// in OnDisable; pauseStartTime is the rounded-up time at which focus was lost.
  /// </summary>
  private float spentTime, pauseStartTime;
  public Transform CoinsContent,BundleContent;
  private string clickedInApp = string.Empty;
   /// <summary>
   /// Set only by a successful starter-offer purchase and read in OnDisable.
   /// </summary>
   private bool didPurchase = false;
    [SerializeField] public AudioClip a_BadgeSound;
  public void OnCloseButtonPressed(Transform clickedButton)
  {
    if (InputController.canInput)
    {
      InputController.Instance.DisableInputForDelay(1f);
      GameUIController.instance.OnButtonTap(clickedButton,GameUIController.ButtonType.close_button);
      OnClose();
    }

  }

    /// <summary>
    /// Start runs once for the component, so the badge sound plays 0.75 s after the first show
    /// only, and only when sound is enabled.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.75f);
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(a_BadgeSound);
        }
    }
    void OnClose()
  {
    GameController.instance.DespawnUIScreen();
  }

  void OnEnable()
  {
    FirebaseController.analytics.LogScreenName(ScreenName.offer_startup.ToString());
    InAppDataManager.OnPurchaseCompleted += OnPurchaseCompletedEvent;
    spentTime = Time.realtimeSinceStartup;
    SetStarterPackData();
  }

  void SetStarterPackData()
  {
    string productName = "com.lannolin.bubble.pop.startofferbundle1";
    // The show count modulo 3 picks the product: remainder 1 gives coins1, 2 gives coins2 and 0
    // the bundle, so a count of 5 gives coins2. OnDisable repeats this mapping for its record
    // label, so both must change together.
    if(StartupOfferController.Instance.GetOfferShowCount() % 3 == 1)
    {
      productName = "com.lannolin.bubble.pop.startoffercoins1";
    }else if(StartupOfferController.Instance.GetOfferShowCount() % 3 == 2)
    {
      productName = "com.lannolin.bubble.pop.startoffercoins2";
    }else
    {
      productName = "com.lannolin.bubble.pop.startofferbundle1";
    }
    // Coins products fill CoinsContent and everything else fills BundleContent; each path
    // activates only its own panel.
    if (productName.Contains("coins"))
    {
      var skuData = InAppDataManager.Instance.GetSkuDataForKey(productName);
      // rewardtext must parse as an integer, or a FormatException ends setup. "##,#" with the
      // invariant culture turns 25000 into "25,000", which then replaces "###" in the localized
      // template.
      string coinsAmount = int.Parse(skuData.rewardtext).ToString("##,#", CultureInfo.InvariantCulture);
      coinsAmount = LocaleManager.Instance.GetTextFromID("txt_coins_TB").Replace("###", coinsAmount);
      CoinsContent.Find("Text").GetComponent<Text>().text = coinsAmount;
      CoinsContent.parent.Find("btn-buy/Text").GetComponent<Text>().text = skuData.price;
      // The SKU stored on the buy button is what OnPurchase later sends to the store.
      CoinsContent.parent.Find("btn-buy").GetComponent<StoreSKU>().sku = skuData.sku;
      CoinsContent.parent.Find("btn-buy").GetComponent<StoreSKU>().isConsumable = (skuData.isconsumable == 1) ? true : false;
            if (InAppDataManager.Instance.CurrancyCode == "USD") {
                BundleContent.parent.Find("btn-buy/previous-discount").gameObject.SetActive(true);
            }
      CoinsContent.gameObject.SetActive(true);
      CoinsContent.parent.Find("Sale-Container/Image-sale-tag/Text-offer").GetComponent<Text>().text = skuData.discount.ToString()+ "%";
    }
    else
    {
      var skuData = InAppDataManager.Instance.GetSkuDataForKey(productName);
      string coinsAmount = int.Parse(skuData.rewardtext).ToString("##,#", CultureInfo.InvariantCulture);
      coinsAmount = LocaleManager.Instance.GetTextFromID("txt_coins_TB").Replace("###", coinsAmount);
      // Counts the non-coin rewards with a nonzero value; with three such rewards the powers
      // template gets "3", appended after " + ".
      var val = skuData.purchaserewardsdata.FindAll(f=> f.rewardtype != "coins" && f.rewardvalue != 0);
      coinsAmount = coinsAmount + " + " + LocaleManager.Instance.GetTextFromID("txtPowers").Replace("###",val.Count.ToString());
      BundleContent.Find("Text").GetComponent<Text>().text = coinsAmount;
      BundleContent.parent.Find("btn-buy/Text").GetComponent<Text>().text = skuData.price;
      BundleContent.parent.Find("btn-buy").GetComponent<StoreSKU>().sku = skuData.sku;
      BundleContent.parent.Find("btn-buy").GetComponent<StoreSKU>().isConsumable = (skuData.isconsumable == 1) ? true : false;
            if (InAppDataManager.Instance.CurrancyCode == "USD") {
                BundleContent.parent.Find("btn-buy/previous-discount").gameObject.SetActive(true);
            }
      BundleContent.gameObject.SetActive(true);
      BundleContent.parent.Find("Sale-Container/Image-sale-tag/Text-offer").GetComponent<Text>().text = skuData.discount.ToString() + "%";
    }
  }

  void OnDisable()
  {
    InAppDataManager.OnPurchaseCompleted -= OnPurchaseCompletedEvent;

    // Turns the stored open timestamp into whole elapsed seconds, rounded up, so opening at 10.2
    // and closing at 14.9 gives 5.
    spentTime = Mathf.Ceil(Time.realtimeSinceStartup - spentTime);
    if (spentTime < 0)
    {
      // A negative value is replaced by a random whole number from 3 to 6, since the int overload
      // excludes its upper bound.
      spentTime = Random.Range(3, 7);
    }

    // The label follows the same modulo-3 mapping as SetStarterPackData, with 1 for purchased and
    // 0 otherwise.
    if (Constants.AWSSync)
    {
      if(StartupOfferController.Instance.GetOfferShowCount() % 3 == 1)
      {
        DataBaseManager.Instance.InsertStarterOfferData("coin1", didPurchase?1:0);
      }else if(StartupOfferController.Instance.GetOfferShowCount() % 3 == 2)
      {
         DataBaseManager.Instance.InsertStarterOfferData("coin2",didPurchase ? 1 : 0);
      }else
      {
         DataBaseManager.Instance.InsertStarterOfferData("bundle1", didPurchase ? 1:0);
      }
    }
        if (didPurchase)
        {
            UserProfile.instance.ResetShopCountOnPurchase();
        }
        // Reopens the screen named in LastScreen_Object, passing false and 1.75f, and blocks input
        // for 0.5 s. The name is cleared afterwards except for "Rescue_New", which stays
        // remembered.
        if (!string.IsNullOrEmpty(GameController.instance.LastScreen_Object))
        {
       
        InputController.Instance.DisableInputForDelay(0.5f); 
            GameController.instance.SpawnUIScreen(GameController.instance.LastScreen_Object,false,1.75f);
            if (GameController.instance.LastScreen_Object != "Rescue_New")
            {
                GameController.instance.LastScreen_Object = string.Empty;
            }
        }
  }

  public void OnBuyButtonPressed(Transform clicked)
  {
    if (InputController.canInput)
    {
      // Input stays disabled with no timeout; it comes back in OnPurchase when offline, or in
      // OnPurchaseCompletedEvent.
      InputController.Instance.DisableInput();
      GameUIController.instance.OnButtonTap(clicked,GameUIController.ButtonType.Green_type_1);
      // Started by name with the tapped button as its argument; the 0.4 s wait runs before
      // anything else.
      StartCoroutine("OnPurchase", clicked);
    }
  }


  IEnumerator OnPurchase(Transform btn)
  {
    yield return new WaitForSeconds(0.4f);
    if (!UserProfile.instance.isInternetAvailable())
    {
      InputController.Instance.EnableInput();
      GameController.instance.SpawnUIScreen("NoInternetAvailable",false, 1.75f);
    }
    else
    {
      // The result arrives later through InAppDataManager.OnPurchaseCompleted, which
      // OnPurchaseCompletedEvent handles while the screen is enabled.
      InAppDataManager.Instance.PurchaseProduct(btn.GetComponent<StoreSKU>().sku);
      SkuData skuData = InAppDataManager.Instance.GetSkuDataForKey(btn.GetComponent<StoreSKU>().sku);
      if (skuData != null)
      {
        clickedInApp = skuData.inappdescription;
      }
    }
  }

  void OnPurchaseCompletedEvent(string ProductId, bool didSucceded)
  {
    // Input is restored on every completion, including failures and other products.
    InputController.Instance.EnableInput();
    if (didSucceded && ProductId != string.Empty && ProductId.Contains("startoffer"))
    {
            // Set before OnClose so that, whenever OnDisable runs, the purchase is counted in the
            // record and in the shop count reset.
            didPurchase = true;
            OnClose();
      // Only bundle products refresh the gameplay UI's counts for power ids 4 and 7, read fresh
      // from the profile.
      if (GamePlay_UI.instance != null && ProductId.Contains("startofferbundle"))
      {
        GamePlay_UI.instance.StartCoroutine(GamePlay_UI.instance.ReIntializePowerCount(4, UserProfile.instance.GetPowerCount(4)));
          GamePlay_UI.instance.StartCoroutine(GamePlay_UI.instance.ReIntializePowerCount(7, UserProfile.instance.GetPowerCount(7)));
      }
     
    }
  }

  /// <summary>
  /// Shifts the open timestamp forward by the unfocused time so that time is not counted. Opening
  /// at 100, losing focus at 130 and regaining it at 150 moves the start to 120, so closing at 160
  /// records 40 s.
  /// </summary>
  void OnApplicationFocus(bool isFocus)
  {
    if (isFocus)
    {
      spentTime += (Mathf.Ceil(Time.realtimeSinceStartup) - pauseStartTime);
    }
    else
    {
      pauseStartTime = Mathf.Ceil(Time.realtimeSinceStartup);
    }
  }
}
