/*
 * Runs the coin shop screen. On enable it fills each offer row from InAppDataManager's coinData,
 * staggers the buy-button animations and starts the total-coin tweens. A buy press stores the
 * offer number taken from the button's parent name. With AWSSync it shows a loader, arms a timeout
 * and asks DataBaseManager for the user's data, and the OnUserCoinDetailFetched handler subscribed
 * while enabled then calls OnPurchase; without sync OnPurchase runs at once. OnPurchase spends
 * coins on the offer, pushes the new balance and undoes the change if the server update fails;
 * with too few coins it sets static flags about the calling screen and reopens the shop.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
using System.Collections.Generic;
using System.Globalization;

public class ShopScreen2 : MonoBehaviour
{
    /// <summary>
    /// Set in Awake only while still null, so the first shop instance to wake keeps it; nothing in
    /// this class resets it.
    /// </summary>
    public static ShopScreen2 instance = null;
    public static int CoinValue;
    /// <summary>
    /// Flags naming the screen the shop was reached from: OnPurchase sets exactly one of them when
    /// the balance is too low, and OnEnable clears the rescue and game-power flags but leaves the
    /// no-life-left flag as it was.
    /// </summary>
    public static bool IsRescueOpen = false;
    public static bool IsGamePowerOpen = false;
    public static bool IsNoLifeLeftOpen = false;
    /// <summary>
    /// Set true together with the CoinPurchase PlayerPrefs key when OnPurchaseCompletedEvent
    /// reports success.
    /// </summary>
    public static bool IsAnyCoinPurchase = false;
    public string LastScreen = string.Empty;
    [SerializeField]
    private GameObject ShopContentRoot;
    /// <summary>
    /// Offer rows; SetShopData fills the i-th row from coinData[i], so coinData needs at least as
    /// many entries as this list.
    /// </summary>
    public List<Transform> lstShopTransforms = new List<Transform>();
    /// <summary>
    /// 1-based offer number read from the pressed button's parent name; it is kept between the
    /// press and the delayed OnPurchase, which reads coinData[PressIndex - 1].
    /// </summary>
    private int PressIndex;
    public Transform LoadingScreen;

    /// <summary>
    /// Tracks the server request phase; the update callback in OnPurchase only acts while it is
    /// still Updating.
    /// </summary>
    DataBaseManager.RequestStages lastRequestStage = DataBaseManager.RequestStages.NotDefined;

    void OnEnable()
    {
        IsRescueOpen = false;
        IsGamePowerOpen = false;
        // Paired with the removal in OnDisable, so each enable registers the handler once.
        DataBaseManager.OnUserCoinDetailFetched += DataBaseManager_OnUserGoldDetailFetched;
        SetShopData();
        LastScreen = string.Empty;
        
        Invoke("StartTotalCoinAnim", 0.3f);
        GameController.instance.PopUpScreen = string.Empty;
    }

    /// <summary>
    /// Ends the wait begun in CheckGoldOnServer: it hides the loader, stops the pending threshold
    /// timer and runs OnPurchase for the stored PressIndex. The bool argument is not used.
    /// </summary>
    private void DataBaseManager_OnUserGoldDetailFetched(bool obj)
    {
        FinishLoading();
        CancelInvoke("StartThresholdTimer");
        OnPurchase();
    }

    private void SetShopData()
    {
        int counter = 0;
        int editorSPrice = 0;
        List<float> timeIn = new List<float>();
        timeIn.Add(0.25f);
        timeIn.Add(0.3f);
        timeIn.Add(0.35f);
        timeIn.Add(0.4f);
        timeIn.Add(0.45f);
        timeIn.Add(0.50f);
        foreach (Transform btnGold in lstShopTransforms)
        {
            CoinData data = Singleton<InAppDataManager>.Instance.coinData[counter];
            // The reward text must parse as an int or int.Parse throws; the pattern adds invariant
            // group separators, so "1500" becomes "1,500".
            btnGold.Find("txt-NoOfCoins").GetComponent<Text>().text = int.Parse(data.rewardtext).ToString("##,#", CultureInfo.InvariantCulture);
            btnGold.Find("btn-BuyCoin/txt-price").GetComponent<Text>().text = data.price.ToString();
            btnGold.Find("txt_sku").GetComponent<Text>().text = data.sku;

            counter += 1;
        }
        // Each SetAsFirstSibling moves a row to the front, so going through the list in order
        // leaves the rows at the top in reverse list order: rows A, B, C end up as C, B, A, ahead
        // of any other children.
        if (UserProfile.GetTotalGoldCount() >= 1)
        {
            foreach (Transform btnGold in lstShopTransforms)
            {
                btnGold.SetAsFirstSibling();
            }
        }

        // Runs over the first six children in current sibling order, so it sees any reordering
        // done above. Each pass takes the front of timeIn, giving child i a delay of 0.25 + 0.05·i
        // s (child 0 waits 0.25 s, child 5 waits 0.5 s). ShopContentRoot needs at least six
        // children, each with btn-BuyCoin carrying a ButtonUIState.
        for (int i = 0; i <= 5; i++)
        {
            ShopContentRoot.transform.GetChild(i).Find("btn-BuyCoin").GetComponent<ButtonUIState>().initDelay = timeIn[0];
            timeIn.RemoveAt(0);
            ShopContentRoot.transform.GetChild(i).Find("btn-BuyCoin").GetComponent<ButtonUIState>().StartAnimationAfterDelay();
            editorSPrice += 1;
        }
        timeIn = null;
    }

    void StartTotalCoinAnim()
    {
        transform.Find("TotalCoin").gameObject.SetActive(true);
        transform.Find("TotalCoin").gameObject.GetComponent<DG.Tweening.DOTweenAnimation>().DORestartById("0");
        transform.Find("Gems").gameObject.GetComponent<DG.Tweening.DOTweenAnimation>().DORestartById("0");
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
            Invoke("OnClose", 0.3f);
        }
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    public void OnPurchaseButtonPressed(Button btn)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1f);

            // The parent name is split on '-' and its second part parsed, so "offer-3" gives 3; a
            // name without a '-' throws at index [1].
            PressIndex = ((btn.transform.parent.name).Split('-')[1]).TryParseInt(0);
            
            // With AWSSync the balance is checked against the server before buying, and only when
            // online; otherwise the purchase runs at once on local data.
            if (Constants.AWSSync)
            {
                if (UserProfile.instance.isInternetAvailable())
                {
                    lastRequestStage = DataBaseManager.RequestStages.Sending;
                    GameUIController.instance.OnButtonTap(btn,GameUIController.ButtonType.Green_type_1);
                    Invoke("CheckGoldOnServer", 0.4f);
                }
                else
                {
                }
            }
            else
            {
                OnPurchase();
            }
        }
    }

    void CheckGoldOnServer()
    {
        if (Constants.AWSSync)
        {
            CancelInvoke("StartThresholdTimer");
            // Restarts the timeout so an earlier one cannot fire early; the fetch handler cancels
            // it when the answer arrives.
            Invoke("StartThresholdTimer", UserProfile.DefaultThresoldTime);

            ShowLoading();
            // The first sync fetches the whole profile; later syncs fetch only the coin value.
            if (!Singleton<DataBaseManager>.Instance.isSyncBefore)
            {
                Singleton<DataBaseManager>.Instance.GetUserProfileData(UserProfile.uniqueId);
            }
            else
            {
                Singleton<DataBaseManager>.Instance.GetUserCoin();
            }
        }
        else if (UserProfile.allowToUseGoldDirectly)
        {
            DataBaseManager_OnUserGoldDetailFetched(true);
        }
    }

    void ShowLoading()
    {
        if (LoadingScreen != null)
            LoadingScreen.gameObject.SetActive(true);
    }

    void FinishLoading()
    {
        if (LoadingScreen != null)
            LoadingScreen.gameObject.SetActive(false);
    }

    void OnPurchase()
    {
        // PressIndex is 1-based, so pressing offer 1 reads coinData[0].
        CoinData golddata = Singleton<InAppDataManager>.Instance.coinData[PressIndex - 1];
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        // Coins are spent here. With a balance of 500 and a price of "300", 300 is deducted, the
        // offer's reward is granted and the balance is refreshed.
        if (UserProfile.CoinBalance >= int.Parse(golddata.price))
        {
            UserProfile.DeductCoin(int.Parse(golddata.price), false);
            UserProfile.ProcessCoinReward(golddata);
            UserProfile.UpdateCoinBalance();

            if (Constants.AWSSync)
            {
                // Marks the request as in flight and arms a timeout. The callback cancels that
                // timeout and ignores its result unless the stage is still Updating.
                lastRequestStage = DataBaseManager.RequestStages.Updating;
                Invoke("StartThresholdTimerForDeductGems", UserProfile.DefaultThresoldTime);
                Singleton<DataBaseManager>.Instance.EnableCommonSync(true, UserProfile.DefaultThresoldTime);
                Singleton<DataBaseManager>.Instance.UpdateUserProfileCoins(true, status =>
                {
                    Singleton<InputController>.Instance.DisableInputForDelay(1f);
                    CancelInvoke("StartThresholdTimerForDeductGems");
                    if (lastRequestStage == DataBaseManager.RequestStages.Updating)
                    {
                        if (status == DataBaseManager.RequestStatus.Success)
                        {
                            lastRequestStage = DataBaseManager.RequestStages.Successful;
                            Singleton<SessionManager>.Instance.UpdateTotalSpentCoins(int.Parse(golddata.price));
                        }
                        else
                        {
                            // On failure the local change is undone: the price is refunded, the
                            // amount parsed from rewardtext is taken back, the balance is
                            // refreshed and common sync is turned off.
                            lastRequestStage = DataBaseManager.RequestStages.Exception;
                            UserProfile.AddCoins(int.Parse(golddata.price), false, "Purchased");
                            UserProfile.DeductCoin(int.Parse(golddata.rewardtext), false);
                            UserProfile.UpdateCoinBalance();
                            Singleton<DataBaseManager>.Instance.DisableCommonSync(false);
                        }
                    }
                });
            }
            else
            {
                GameController.instance.SpawnUIScreen("CommonMessage", false, 1.75f);
            }
        }
        else
        {
            // Too few coins: the screen is closed, the flag matching the screen it came from is
            // set and LastScreen_Object is cleared, then the shop is reopened.
            Singleton<InputController>.Instance.EnableInput();
            GameController.instance.DespawnUIScreen(true);
            if(GameController.instance.LastScreen_Object == "Rescue_New")
            {
                IsRescueOpen = true;
                IsGamePowerOpen = false;
                IsNoLifeLeftOpen = false;
                GameController.instance.LastScreen_Object = string.Empty;
            }
            else if(GameController.instance.LastScreen_Object == "GamePowerPurchase_Open")
            {
                IsGamePowerOpen = true;
                IsRescueOpen = false;
                IsNoLifeLeftOpen = false;
                GameController.instance.LastScreen_Object = string.Empty;
            }
            else if(GameController.instance.LastScreen_Object == "NoLifeLeft_Open")
            {
                IsGamePowerOpen = false;
                IsRescueOpen = false;
                IsNoLifeLeftOpen = true;
                GameController.instance.LastScreen_Object = string.Empty;
            }
            GameController.instance.OpenShopScreen(1f, 0, false);
        }
    }

    void OnPurchaseCompletedEvent(string ProductId, bool didSucceded)
    {
        Singleton<InputController>.Instance.EnableInput();
        if (didSucceded)
        {
            SkuData sku = Singleton<InAppDataManager>.Instance.GetSkuDataForKey(ProductId);

            IsAnyCoinPurchase = true;
            PlayerPrefs.SetInt("CoinPurchase", 1);
            GameController.instance.SpawnUIScreen("CommonMessage", false, 1.75f);
        }
        else
        {
        }
    }

    private void OnDisable()
    {
        DataBaseManager.OnUserCoinDetailFetched -= DataBaseManager_OnUserGoldDetailFetched;
        // When the shop was opened over another screen, that screen is spawned again as the shop
        // goes away.
        if(GameController.instance.LastScreen_Object != string.Empty)
        {
            GameController.instance.SpawnUIScreen(GameController.instance.LastScreen_Object, false, 1.75f);
        }
    }
}
