/*
 * Drives the boost-selection screen shown before a tournament level, where the player picks up to
 * four power-ups, buys them with coins, or watches a rewarded video for a random one. OnEnable
 * resets per-visit state, loads the level XML (GetLevel, GetPowerData), decides which four power
 * slots are unlocked through PlayerPrefs "Power_k_Status" keys, and schedules SetOnfirePowerData
 * and SetTitleText. Taps go through OnPowerClick, which updates the PowerDetails entries, coin
 * balance and directSelectedBoost, then redraws a slot with SetPowerData. On leaving, OnDisable
 * copies the choices into GameController.boost_seq_list through AddDataToSeqList, logs coin
 * purchases, optionally opens the shop, and unsubscribes from the ad events.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LannoLin.Controllers;

public class LevelTournament_Boost : MonoBehaviour
{
    /// <summary>
    /// Scene-wide singleton set in Awake; a second instance destroys its own GameObject.
    /// </summary>
    public static LevelTournament_Boost instance;
    /// <summary>
    /// Gates OnWatchAddButton; reset to true on every OnEnable.
    /// </summary>
    bool isWatchVideoAvailable = true;

    #region Level details.

    [Header("Event fields")]
    public Transform LevelContainer;
    public Sprite icon_CurrentLevel;
    public Sprite icon_CompletedLevel;
    public Sprite icon_HardLevel;

    public Text levelTitle;
    Transform button;
    public int ID;
    PowerData powerid;
    [SerializeField]
    public Transform powerContainer;
    /// <summary>
    /// Power ids the player chose by tapping during this visit (owned or bought with coins),
    /// compared with totalPowerAvailableForBoost to hide the video button and excluded from the
    /// video reward draw.
    /// </summary>
    List<int> directSelectedBoost = new List<int>();
    /// <summary>
    /// Coin price paid for each power bought on this screen, keyed by its analytics item; removed
    /// on refund and logged once in OnDisable when not empty.
    /// </summary>
    Dictionary<VirtualItem, int> PurchasedPowers = new Dictionary<VirtualItem, int>();


    XDocument xDoc;
    XElement element;
    int LastId;
    XDocument xDocLevel;
    /// <summary>
    /// One flag per position of the comma-separated "OnFire" node of the level XML; parsed with
    /// bool.Parse, so any other token throws.
    /// </summary>
    bool[] OnfireArray;
    Transform StarObj;
    /// <summary>
    /// Per-power state for this screen; lookups go by power_id, while the PlayerPrefs status keys
    /// use the list index found for each slot.
    /// </summary>
    public List<PowerDetails> powerDetails;

    /// <summary>
    /// Set when a coin purchase fails for lack of coins; OnDisable then opens the shop instead of
    /// clearing LastScreen_Object.
    /// </summary>
    bool IsShopOpen;

    /// <summary>
    /// Zero means no id picked yet; AdMobController_OnAdVideoCompleted fills it with a random id
    /// and resets it to zero afterwards.
    /// </summary>
    int Power_Id_Watch;
    public GameObject btnVideo;

    [SerializeField]
    public AudioClip TapSound;
    [SerializeField]
    public AudioClip BottomPower;
    [SerializeField]
    public AudioClip VipBatchsound;
    #endregion

    #region Video
    /// <summary>
    /// Id of the power granted by the rewarded video, or -1 when none; SetPowerData hides the
    /// checkmark for this id.
    /// </summary>
    public int watchVideoPowerId = -1;
    public GameObject btnWatchVideo;
    #endregion

    /// <summary>
    /// Number of unlocked slots counted in GetPowerData, capped at 3 even when all four slots are
    /// unlocked.
    /// </summary>
    int totalPowerAvailableForBoost = 0;

    [SerializeField]
    List<Transform> RewardPower = new List<Transform>();
    [SerializeField]
    Transform VipTreasurebox;
    public Sprite NormalLevelHeaderImg;
    public Sprite HardLevelHeaderImg;
    public Sprite NormalLevelMainPatternImg;
    public Sprite HardLevelMainPatternImg;

    GameObject VipPower;

    /// <summary>
    /// Clears the title first so no stale text shows before SetTitleText runs 0.15 s after enable.
    /// </summary>
    private void Awake()
    { 
        levelTitle.text = string.Empty;
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
    }

    // Populate level data.
    void GetPowerData()
    {
        // GetLevel swallows every exception and returns null, so a missing level file only skips
        // the OnFire parsing below.
        xDocLevel = GetLevel(UserProfile.CurrentLevel);
        if (xDocLevel != null)
        {
            var levelname = xDocLevel.Root.Element("Level-Main");
            XElement tempOnFireNode = levelname.Element("OnFire");
            if (tempOnFireNode != null)
            {
                string data = tempOnFireNode.Value;
                // OnFireId ends as the 1-based position of the last true flag; for example
                // "false,true,false" gives OnFireId 2, and all false leaves it at the 0 set in
                // OnEnable.
                OnfireArray = data.Split(',').Select(bool.Parse).ToArray();
                for (int i = 0; i < OnfireArray.Length; i++)
                {
                    if (OnfireArray[i])
                    {
                        GamePlay_UI.OnFireId = i + 1;
                    }

                }
            }
        }

        // Every status key is reset to locked before the loop below, so a slot locked for this
        // level never keeps an earlier unlocked state.
        PlayerPrefs.SetInt("Power_0_Status", 0);
        PlayerPrefs.SetInt("Power_1_Status", 0);
        PlayerPrefs.SetInt("Power_2_Status", 0);
        PlayerPrefs.SetInt("Power_3_Status", 0);
        // Walks the first four children of powerContainer, whose names are "power-<id>", and
        // parses the id after the dash to find the matching PowerDetails entry. A slot unlocks
        // when the player's last unlocked level reaches the power's UnlockLevelNo; for example
        // UnlockLevelNo 12 with LastUnlokedLevel 15 stores 1 under the entry's index.
        for (int i = 1; i <= 4; i++)
        {
            int p_index = powerDetails.FindIndex(o => o.power_id == int.Parse((powerContainer.GetChild(i - 1).name.Split('-')[1])));
             if(p_index!=-1)
            {
                if (UserProfile.LastUnlokedLevel >= powerDetails[p_index].UnlockLevelNo)
                {
                    if (totalPowerAvailableForBoost < 3)
                    {
                        totalPowerAvailableForBoost++;
                    }
                    PlayerPrefs.SetInt("Power_" + p_index + "_Status", 1);
                }

            }
            
        }

        // Second pass copies the owned count from the profile into each entry and clears the
        // per-visit flags (isUsed, free-power fields, direct-purchase mark), so each visit starts
        // with nothing selected.
        for (int i = 1; i <= 4; i++)
        {
            int p_index = powerDetails.FindIndex(o => o.power_id == int.Parse((powerContainer.GetChild(i - 1).name.Split('-')[1])));
            powerDetails[p_index].isFromDirectPurchase = false;
            PowerData pData = UserProfile.instance.GetPowerDetails(powerDetails[p_index].power_id);

            // A missing key reads as 0, so a slot counts as locked unless the first loop stored 1.
            bool isLocked = (PlayerPrefs.GetInt("Power_" + p_index + "_Status", 0) == 0) ? true : false;
            if (pData != null)
            {
                if (p_index != -1)
                {
                    powerDetails[p_index].power_count = pData._powerCount;
                    powerDetails[p_index].isLocked = isLocked;
                    powerDetails[p_index].isUsed = false;
                    powerDetails[p_index].GetFreePowerCount = 0;
                    powerDetails[p_index].isGetFreePower = false;
                }
                else
                {
                    powerDetails.Add(new PowerDetails(i, pData._powerCount, isLocked,0,false,0,false,0,false));
                }
            }
        }
    }

    /// <summary>
    /// Returns false and closes the video-help overlay when it is open, so the first back press
    /// only dismisses the help; returns true when the caller may handle back normally.
    /// </summary>
    public bool OnBackButton()
    {
        if (powerContainer.Find("blackbg/WatchVideoHelp").gameObject.activeSelf)
        {
            OnWatchVideoHelpBgClicked();
            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Swaps the header and background sprites, the "Hard-level" marker and the header text outline
    /// color, depending on whether the current level is in the hard theme list.
    /// </summary>
    void SetPatternForHardLevel()
    {
        if (SetHardLevelData.instance.HardThemeLevelList.Contains(UserProfile.CurrentLevel))
        {
            transform.Find("Main-Content/img-Header").GetComponent<Image>().sprite = HardLevelHeaderImg;
            transform.Find("Main-Content").GetComponent<Image>().sprite = HardLevelMainPatternImg;
            levelTitle.transform.parent.Find("Hard-level").gameObject.SetActive(true);
            var header_texts = transform.Find("Main-Content/img-Header/txt-Title").GetComponentsInChildren<Outline>();

            foreach (var item in header_texts)
            {
                item.effectColor = new Color32(115, 62, 169, 255);
            }
        }
        else
        {
            transform.Find("Main-Content/img-Header").GetComponent<Image>().sprite = NormalLevelHeaderImg;
            transform.Find("Main-Content").GetComponent<Image>().sprite = NormalLevelMainPatternImg;
            levelTitle.transform.parent.Find("Hard-level").gameObject.SetActive(false);
            var header_texts = transform.Find("Main-Content/img-Header/txt-Title").GetComponentsInChildren<Outline>();

            foreach (var item in header_texts)
            {
                item.effectColor = new Color32(175, 21, 119, 255);
            }
        }

    }

    /// <summary>
    /// Does nothing when no boost-screen video ad is ready. "Disable" also zeroes the scale and the
    /// ButtonUIState initDelay so the button vanishes at once; OnDisable restores the delay to 0.4.
    /// </summary>
    void SetWatchVideoButtonOpasity(string type)
    {
        if (AdMobController.Instance.IsAdAvailable(AdMobController.AdPlacement.BoostScreen, AdMobController.AdType.Video))
        {
            if (type == "Disable")
            {
                btnWatchVideo.GetComponent<RectTransform>().localScale = Vector3.zero;
                btnWatchVideo.GetComponent<ButtonUIState>().initDelay = 0f;
                btnWatchVideo.gameObject.SetActive(false);
            }
            else if (type == "Enable")
            {
                btnWatchVideo.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Coin cost c is chosen by power id: 6 costs 5, 8 costs 7, 9 and 10 cost 10, any other id
    /// costs 0. Only unlocked entries react, and every accepted tap first plays a short squash
    /// tween on the slot.
    /// </summary>
    public void OnPowerClick(int powerNumber)
    {
        if(powerNumber != 1111111)
        {
            if (InputController.canInput)
            {
                int c = 0;
                if (powerNumber == 6)
                {
                    c = 5;
                }
                else if (powerNumber == 8)
                {
                    c = 7;
                }

                else if (powerNumber == 9)
                {
                    c = 10;
                }
                else if (powerNumber == 10)
                {
                    c = 10;
                }
                PowerDetails power = powerDetails.Find(o => o.power_id == powerNumber);
                if (power != null && !power.isLocked)
                {
                    if (!power.isLocked)
                    {
                        Transform powerObj = powerContainer.Find("power-" + powerNumber);
                        // The idle Animator is switched off so it does not fight the DOTween
                        // scale; OnDisable switches it back on.
                        powerObj.GetComponent<Animator>().enabled = false;
                        powerObj.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.1f).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            powerObj.DOScale(Vector3.one, 0.1f).SetEase(Ease.Linear);
                        });
                        // With owned copies, a tap only toggles selection: unselected adds the id
                        // to directSelectedBoost, selected removes it and clears the active
                        // highlight. No coins or counts change.
                        if (power.power_count > 0)
                        {
                            if (!power.isUsed)
                            {
                                PlayBoostPowerTapSound();
                                directSelectedBoost.Add(powerNumber);
                            }
                            else
                            {
                                powerObj.Find("img-power/boost_power_active").gameObject.SetActive(false);
                                GameUIController.instance.OnButtonTap(powerObj, GameUIController.ButtonType.Blue_Circle, true);
                                directSelectedBoost.Remove(powerNumber);
                            }
                            power.isUsed = !power.isUsed;
                            SetPowerData(power.power_id);
                        }
                        else
                        {

                            // With zero owned, a tap is a coin purchase or its refund. Example for
                            // power 8 with 20 coins: the first tap deducts 7 (13 left), raises the
                            // stored profile count by 1, marks the power used and direct-purchased
                            // and records 7 in PurchasedPowers; a second tap adds the 7 back,
                            // lowers the count by 1 and removes the record. power_count in the
                            // entry stays 0, which keeps later taps on this branch.
                            PlayBoostPowerTapSound();
                            //call direct buy action
                            if (power.isFromDirectPurchase)
                            {
                                power.isFromDirectPurchase = false;
                                UserProfile.instance.isAddCoinInBoost = true;
                                UserProfile.AddCoins(c);
                                UserProfile.UpdateCoinBalance();
                                powerObj.Find("img-power/boost_power_active").gameObject.SetActive(false);
                                UserProfile.instance.SetPowerCount(powerNumber, (UserProfile.instance.GetPowerCount(powerNumber) - 1));
                                power.isUsed = !power.isUsed;
                                SetPowerData(power.power_id);
                                directSelectedBoost.Remove(powerNumber);
                                VirtualItem v_item = UserProfile.instance.GetPowerNameForFirebase(power.power_id);
                                if (PurchasedPowers.ContainsKey(v_item))
                                {
                                    PurchasedPowers.Remove(v_item);
                                }
                            }
                            else
                            {
                                // Not enough coins sets IsShopOpen and closes the screen at once;
                                // OnDisable then opens the shop and stores which boost screen to
                                // come back to.
                                if (UserProfile.CoinBalance >= c)
                                {
                                    UserProfile.instance.isDeductCoinInBoost = true;
                                    UserProfile.DeductCoin(c);
                                    UserProfile.UpdateCoinBalance();
                                    power.isUsed = !power.isUsed;
                                    SetPowerData(power.power_id);
                                    power.isFromDirectPurchase = true;
                                    VirtualItem v_item = UserProfile.instance.GetPowerNameForFirebase(power.power_id);
                                    PurchasedPowers.Add(v_item, c);
                                    UserProfile.instance.SetPowerCount(powerNumber, (UserProfile.instance.GetPowerCount(powerNumber) + 1));
                                    directSelectedBoost.Add(powerNumber);
                                }
                                else
                                {

                                    IsShopOpen = true;
                                    OnClose();
                                }
                            }
                        }

                        // When the tapped selections equal the unlocked slot count (at most 3),
                        // nothing is left for the video to grant, so its button is hidden;
                        // otherwise it is shown again.
                        if (directSelectedBoost.Count == totalPowerAvailableForBoost)
                        {
                            SetWatchVideoButtonOpasity("Disable");
                        }
                        else
                        {
                            SetWatchVideoButtonOpasity("Enable");
                        }
                    }
                }
            }
        }

    }

    void PlayBoostPowerTapSound()
    {
        if (AudioManager.isSoundEnabled)
        {

            // Replaces the shared AudioSource clip each time, so a tap sound cuts off whatever
            // that source was playing.
            GameUIController.instance.GetComponent<AudioSource>().clip = TapSound;
            GameUIController.instance.GetComponent<AudioSource>().Play();}
    }

    /// <summary>
    /// Refreshes counts and lock flags from the profile and PlayerPrefs after the VIP reward
    /// changes stored counts, then redraws every unlocked slot. Unlike GetPowerData it keeps isUsed
    /// and the purchase flags.
    /// </summary>
    public void UpdatePowerData()
    {
        for (int i = 1; i <= 4; i++)
        {
            int p_index = powerDetails.FindIndex(o => o.power_id == int.Parse((powerContainer.GetChild(i - 1).name.Split('-')[1])));
            PowerData pData = UserProfile.instance.GetPowerDetails(powerDetails[p_index].power_id);

            bool isLocked = (PlayerPrefs.GetInt("Power_" + p_index + "_Status", 0) == 0) ? true : false;
            if (pData != null)
            {

                if (p_index != -1)
                {
                    powerDetails[p_index].power_count = pData._powerCount;
                    powerDetails[p_index].isLocked = isLocked;
                }
                else
                {
                    powerDetails.Add(new PowerDetails(i, pData._powerCount, isLocked,0,false,0,false,0,false));
                }
                if (!isLocked)
                {
                    SetPowerData(powerDetails[p_index].power_id);
                }
            }
        }
    }

    /// <summary>
    /// Redraws one slot from its PowerDetails entry. For an unlocked power, the add button shows
    /// only when it is unselected with zero owned, and the count badge only when it is unselected
    /// with copies owned. Example: count 2, not used gives badge "2"; count 0, not used gives the
    /// add button; used gives the checkmark and neither button. A locked power, or one with no
    /// entry, shows only the lock image.
    /// </summary>
    public void SetPowerData(int powerNumber)
    {
        Transform powerObj = powerContainer.Find("power-" + powerNumber);
        PowerDetails power = powerDetails.Find(o => o.power_id == powerNumber);
        if (powerObj != null && power != null)
        {
            if (!power.isLocked)
            {
                powerObj.Find("img-locked").gameObject.SetActive(false);

                // The video-granted power is marked used in AdMobController_OnAdVideoCompleted,
                // but its checkmark stays hidden here.
                if (watchVideoPowerId > -1 && watchVideoPowerId == powerNumber)
                {
                    powerObj.Find("checkmark").gameObject.SetActive(false);
                    powerObj.Find("count-button").gameObject.SetActive((power.power_count > 0) ? true : false);
                }
                else
                {
                    powerObj.Find("checkmark").gameObject.SetActive(power.isUsed);
                    powerObj.Find("count-button").gameObject.SetActive((!power.isUsed) ? ((power.power_count > 0) ? true : false) : false);
                    if (power.isUsed)
                        powerObj.Find("checkmark").GetComponent<RectTransform>().DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear);
                    else
                        powerObj.Find("checkmark").GetComponent<RectTransform>().localScale = Vector3.zero;
                }

                powerObj.Find("add-button").gameObject.SetActive((!power.isUsed) ? ((power.power_count > 0) ? false : true) : false);
                powerObj.Find("count-button").gameObject.SetActive((!power.isUsed) ? ((power.power_count > 0) ? true : false) : false);

                powerObj.Find("count-button/txt-count").GetComponent<Text>().text = power.power_count.ToString();
            }

            else
            {
                powerObj.Find("checkmark").gameObject.SetActive(false);
                powerObj.Find("add-button").gameObject.SetActive(false);
                powerObj.Find("count-button").gameObject.SetActive(false);
                powerObj.Find("img-locked").gameObject.SetActive(true);
                powerObj.Find("checkmark").GetComponent<RectTransform>().localScale = Vector3.zero;
            }
        }
        else if (powerObj != null)
        {
            powerObj.Find("checkmark").gameObject.SetActive(false);
            powerObj.Find("add-button").gameObject.SetActive(false);
            powerObj.Find("count-button").gameObject.SetActive(false);
            powerObj.Find("img-locked").gameObject.SetActive(true);
            powerObj.Find("checkmark").GetComponent<RectTransform>().localScale = Vector3.zero;
        }

    }

    /// <summary>
    /// Replays the tween with id "0" on the friend-list panel.
    /// </summary>
    public void StartAnimationOfFbFrndList()
    {
        transform.Find("FaceBook-FriendList").gameObject.GetComponent<DOTweenAnimation>().DORestartById("0");
    }

    /// <summary>
    /// Chooses where the level XML comes from. With resource loading and a running special theme,
    /// the folder is "Level5_&lt;slot&gt;" for a Level_5 theme and "Level10_&lt;slot&gt;"
    /// otherwise, the level number may be remapped through RandomlevelDetails, and from the second
    /// run onward the "UpperVersion" subfolder is used. Without a theme, a nonzero "LevelSequence"
    /// and a current level inside StartLevel..EndLevel select "Sequence&lt;n&gt;/"; otherwise the
    /// plain resource. Without resource loading it reads "Level-&lt;n&gt;.xml" from
    /// persistentDataPath. Any exception returns null.
    /// </summary>
    private XDocument GetLevel(int levelNo)
    {
        try
        {

            if(Constants.LOADRESOURCELEVEL)
            {
                if(UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
                {
                    string TournamentTotalLevel = (UserProfile.instance.GetCurrentRunningSpecialTheme() == TournamentTypes.Level_5.ToString() ? "Level5"  : "Level10" )+ "_" +  LevelTournamentManager.Instance.CurrentTournamentDetails.levelSlot;

                    int tempLevleNumber = UserProfile.CurrentLevel;
                    if (TournamentManager.Instance.RandomlevelDetails.Count > 0 && TournamentManager.Instance.RandomlevelDetails.ContainsKey(tempLevleNumber))
                    {
                        tempLevleNumber = TournamentManager.Instance.RandomlevelDetails[tempLevleNumber];
                    }

                    if(PlayerPrefs.GetInt("RepeatTournamentCount",0) >= 1)
                    {
                        // Concatenating with "" turns the loaded asset into a string with ToString
                        // before parsing.
                        return XDocument.Parse("" + Resources.Load("TournamentLevels/" + TournamentTotalLevel + "/UpperVersion/Level-" + tempLevleNumber));
                    }else{
                        return XDocument.Parse("" + Resources.Load("TournamentLevels/" + TournamentTotalLevel + "/Level-" + tempLevleNumber));
                    }

                }else{
                    if (PlayerPrefs.GetInt("LevelSequence",0) == 0 || UserProfile.CurrentLevel < UserProfile.instance.StartLevel || UserProfile.CurrentLevel > UserProfile.instance.EndLevel)
                    {
                        return XDocument.Parse("" + Resources.Load("Level-" + levelNo));
                    }
                    else
                    {
                        int SequenceIndex = PlayerPrefs.GetInt("LevelSequence",0);
                        return XDocument.Parse("" + Resources.Load("Sequence" + SequenceIndex + "/Level-" + levelNo));
                    }
                }
            }
            else
                return XDocument.Load("" + Application.persistentDataPath + "/Level-" + levelNo.ToString() + ".xml" + "");
        }
        catch
        {
            return null;
        }
    }

    public void SetTitleText()
    {
        // For a Level_5 theme the title counts levels left: totalLevels − (Theme_LastUnlokedLevel
        // − 1). Example: 5 levels with level 4 unlocked gives 2 and uses the "_2" text id; 1 uses
        // the single form. Other themes show the current level number.
        if(UserProfile.instance.GetCurrentRunningSpecialTheme() == TournamentTypes.Level_5.ToString())
        {

            var RemainLevel = LevelTournamentManager.Instance.CurrentTournamentDetails.totalLevels - (UserProfile.Theme_LastUnlokedLevel - 1);
            if(RemainLevel > 1)
            {
              levelTitle.setFormattedTextWithID("txtEvent_LevelLeft_2", new TextFormation("###", RemainLevel.ToString())); 
            }else{
              levelTitle.setFormattedTextWithID("txtEvent_LevelLeft", new TextFormation("###", RemainLevel.ToString())); 
            }

        }else{
            levelTitle.text = LocaleManager.Instance.GetTextFromID("txt_level").Replace("###", UserProfile.CurrentLevel.ToString()); 
        }
    }

    /// <summary>
    /// Only plays the tap feedback and blocks input briefly; this screen takes no further action
    /// here.
    /// </summary>
    public void SelectBoosterButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
        }
    }

    /// <summary>
    /// Copies the selections into GameController.boost_seq_list, one entry per slot in the order of
    /// powerContainer's first four children. A used power 6, 8 or 9 sets Count 1 and records
    /// whether it came from the video or a direct pick; power 10 counts only when objective flag 10
    /// is set. Every slot's active highlight is cleared afterwards.
    /// </summary>
    public void AddDataToSeqList()
    {
        for (int i = 1; i <= 4; i++)
        {
            int p_index = powerDetails.FindIndex(o => o.power_id == int.Parse((powerContainer.GetChild(i - 1).name.Split('-')[1])));
            PowerData pData = UserProfile.instance.GetPowerDetails(powerDetails[p_index].power_id);

            if (p_index != -1 && powerDetails[p_index].isUsed)
            {
                switch (pData._powerId)
                {
                    case 8:
                        GameController.instance.boost_seq_list[i - 1].Count = 1;
                        if (powerDetails[p_index].power_id == watchVideoPowerId)
                        {
                            GameController.instance.boost_seq_list[i - 1].boostpowerfrom = BoostPowerFrom.IsFromWatchVideo;
                        }
                        else
                        {
                            GameController.instance.boost_seq_list[i - 1].boostpowerfrom = BoostPowerFrom.IsFromDirectBoost;
                        }
                        break;
                    case 6:
                        GameController.instance.boost_seq_list[i - 1].Count = 1;
                        if (powerDetails[p_index].power_id == watchVideoPowerId)
                        {
                            GameController.instance.boost_seq_list[i - 1].boostpowerfrom = BoostPowerFrom.IsFromWatchVideo;
                        }
                        else
                        {
                            GameController.instance.boost_seq_list[i - 1].boostpowerfrom = BoostPowerFrom.IsFromDirectBoost;
                        }
                        break;
                    case 9:
                        GameController.instance.boost_seq_list[i - 1].Count = 1;
                        if (powerDetails[p_index].power_id == watchVideoPowerId)
                        {
                            GameController.instance.boost_seq_list[i - 1].boostpowerfrom = BoostPowerFrom.IsFromWatchVideo;
                        }
                        else
                        {
                            GameController.instance.boost_seq_list[i - 1].boostpowerfrom = BoostPowerFrom.IsFromDirectBoost;
                        }
                        break;
                    case 10:
                        if (GameController.instance.objectivesList.Length > 0 && GameController.instance.objectivesList[10])
                        {
                            GameController.instance.boost_seq_list[i - 1].Count = 1;
                            if (powerDetails[p_index].power_id == watchVideoPowerId)
                            {
                                GameController.instance.boost_seq_list[i - 1].boostpowerfrom = BoostPowerFrom.IsFromWatchVideo;
                            }
                            else
                            {
                                GameController.instance.boost_seq_list[i - 1].boostpowerfrom = BoostPowerFrom.IsFromDirectBoost;
                            }
                        }
                        break;
                }
            }

            powerContainer.Find("power-" + pData._powerId + "/img-power/boost_power_active").gameObject.SetActive(false);
        }
    }

    #region Common Functions

    /// <summary>
    /// Runs when the screen closes, either to play or to the shop. The order matters:
    /// AddDataToSeqList must read the isUsed flags before the slots are hidden and reset below.
    /// </summary>
    void OnDisable()
    {
        if (PurchasedPowers.Count > 0)
        {
            UserProfile.instance.logPurchasedPowers(PurchasedPowers);
        }
        OnWatchVideoHelpBgClicked();

        // Restores the entrance delay that "Disable" in SetWatchVideoButtonOpasity set to zero.
        btnWatchVideo.GetComponent<ButtonUIState>().initDelay = 0.4f;
        UserProfile.instance.isAddCoinInBoost = false;
        UserProfile.instance.isDeductCoinInBoost = false;

        AddDataToSeqList();
        for (int i = 1; i <= 4; i++)
        {
            int p_index = powerDetails.FindIndex(o => o.power_id == int.Parse((powerContainer.GetChild(i - 1).name.Split('-')[1])));
            PowerData pData = UserProfile.instance.GetPowerDetails(powerDetails[p_index].power_id);


            powerContainer.Find("power-" + pData._powerId).gameObject.SetActive(false);
            powerContainer.Find("power-" + pData._powerId).GetComponent<Animator>().enabled = true;
            powerContainer.Find("power-" + pData._powerId + "/checkmark").GetComponent<RectTransform>().localScale = Vector3.zero;
        }

        // Hides all eleven objective panels; SetOnfirePowerData shows the ones for the next level.
        for (int i = 1; i <= 11; i++)
        {
            transform.Find("Main-Content/TargetBord/Content_" + i).gameObject.SetActive(false);
        }


        if (!IsShopOpen)
        {
            GameController.instance.LastScreen_Object = string.Empty;
        }
        else
        {
            SubscriptionController.Instance.isShopFrom = "gameplay-power";
            GameController.instance.OpenShopScreen(1f);
            if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
            {
                GameController.instance.LastScreen_Object = "LevelTournament_10_Boost";
            }
            else
            {
                GameController.instance.LastScreen_Object = "LevelTournament_5_Boost";
            }

        }
        IsShopOpen = false;

        // Parks the main panel off-screen to the left for the next entrance.
        transform.Find("Main-Content").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-800, 0, 0);
        // Unsubscribes the handlers added in OnEnable so a hidden screen does not react to later
        // ads.
        AdMobController.OnAdVideoCompleted -= AdMobController_OnAdVideoCompleted;
        AdMobController.OnAdVideoFailed -= AdMobController_OnAdVideoFailed;
    }

    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            // The 0.3 s delay lets the button tap animation play before the screen is despawned.
            Invoke("OnClose", 0.3f);
        }




    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen();
    }

    public void OnLevelPlay(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1, true);
            GameController.instance.TournamentScreenName = "Boost";
            Invoke("OnPlay", 0.3f);
        }
    }

    /// <summary>
    /// Hides the pressed button right away so it cannot be tapped twice, then starts the ad after
    /// the tap animation.
    /// </summary>
    public void OnWatchAddButton(Button button)
    {
        if (InputController.canInput && isWatchVideoAvailable)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_type_1, true);

            Invoke("OnWatchAdd", 0.3f);
            button.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Without internet nothing happens and the button stays hidden for this visit; with internet a
    /// loading screen covers the wait until a completed or failed ad event.
    /// </summary>
    void OnWatchAdd()
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            btnVideo.SetActive(false);
            GameUIController.instance.ShowLoadingScreen();
            AdMobController.Instance.ShowRewardedVideo(AdMobController.AdPlacement.BoostScreen);
        }
    }

    /// <summary>
    /// Same entry into play as OnLevelPlay, used after a completed rewarded video.
    /// </summary>
    public void WatchVideo_StartGame()
    {
        GameController.instance.TournamentScreenName = "Boost";
        Invoke("OnPlay", 0.3f);
    }

    /// <summary>
    /// When the tournament timer has run out, the screen closes instead of starting the level.
    /// </summary>
    void OnPlay()
    {
        if (LevelTournamentTimer.Instance.RemainingTime > 0)
        {

            if(TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
                LevelTournamentManager.Instance.SetLevelStatus(UserProfile.CurrentLevel,false);

            gameObject.OnUIScreenDespawn();
            GameController.instance.SpawnUIScreen("GamePlayParent",true);
        }
        else
        {
            GameController.instance.DespawnUIScreen();
        }
    }


    void StartGamePlayUI()
    {
        if (GamePlay_UI.instance != null)
        {
            GamePlay_UI.instance.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resets all per-visit state before loading data, since the same instance is reused across
    /// visits.
    /// </summary>
    void OnEnable()
    {
        PurchasedPowers.Clear();
        directSelectedBoost = new List<int>();
        watchVideoPowerId = -1;
        isWatchVideoAvailable = true;
        totalPowerAvailableForBoost = 0;
        SetPatternForHardLevel();
        SetWatchVideoButtonOpasity("Enable");
        GameController.instance.PopUpScreen = "";
        // Clears the four boost entries so nothing from an earlier level is applied if no power is
        // chosen.
        for (int i = 0; i <= 3; i++)
        {
            GameController.instance.boost_seq_list[i].Count = 0;
        }
        // Invoke with zero delay runs on a later frame, after GetPowerData below has loaded
        // xDocLevel, which SetOnfirePowerData reads.
        Invoke("SetOnfirePowerData", 0f);
        Invoke("SetTitleText",0.15f);
        GamePlay_UI.OnFireId = 0;
        GetPowerData();
        PlayerPrefs.SetString("PowerPurchasePowerId", "");

        if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
             DisplayLevelStatus();
        }



        AdMobController.OnAdVideoCompleted  += AdMobController_OnAdVideoCompleted;
        AdMobController.OnAdVideoFailed += AdMobController_OnAdVideoFailed;

        if (AdMobController.Instance.IsAdAvailable(AdMobController.AdPlacement.BoostScreen, AdMobController.AdType.Video))
        {
            btnVideo.SetActive(true);
            // The help overlay appears only while the "BoostWatchVideoHelp" key is 0;
            // ShowWatchVideoHelp sets it to 1, so it shows once.
            if (PlayerPrefs.GetInt("BoostWatchVideoHelp") == 0)
            {
                Invoke("ShowWatchVideoHelp", 1.2f);
            }
        }
        else
        {
            btnVideo.SetActive(false);
        }
        transform.Find("TotalCoin").gameObject.GetComponent<DOTweenAnimation>().DORestartById("0");

        if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
        {
            FirebaseController.analytics.LogScreenName(ScreenName.level_10_boost.ToString());
        }
        else
        {
            FirebaseController.analytics.LogScreenName(ScreenName.level_5_boost.ToString());
        }

        // Reward Boostar for Subscription

        if(PlayerPrefs.GetInt("SubscriptionBoosterRewardCount",0) == 1){
            StartCoroutine(StartAnimationofVipPower());
        }

    }

    /// <summary>
    /// Adding the GraphicRaycaster also adds a Canvas that Unity requires for it; that Canvas is
    /// set to override sorting at order 4 so the video button draws above the dark overlay and
    /// still receives taps.
    /// </summary>
    void ShowWatchVideoHelp()
    {
        if (btnVideo.activeSelf)
        {
            powerContainer.Find("blackbg").gameObject.SetActive(true);
            powerContainer.Find("blackbg/WatchVideoHelp").gameObject.SetActive(true);
            powerContainer.Find("blackbg/WatchVideoHelp").GetComponent<Animator>().SetTrigger("Spawn");
            btnVideo.gameObject.AddComponent<GraphicRaycaster>();
            btnVideo.GetComponent<Canvas>().pixelPerfect = false;
            btnVideo.GetComponent<Canvas>().overrideSorting = true;
            btnVideo.GetComponent<Canvas>().sortingOrder = 4;

            PlayerPrefs.SetInt("BoostWatchVideoHelp", 1);
        }
    }

    /// <summary>
    /// Removes the raycaster and canvas added in ShowWatchVideoHelp, then hides the overlay 0.5 s
    /// later so the "Despawn" animation can play.
    /// </summary>
    public void OnWatchVideoHelpBgClicked()
    {
        powerContainer.Find("blackbg/WatchVideoHelp").GetComponent<Animator>().SetTrigger("Despawn");
        if (btnVideo.GetComponent<GraphicRaycaster>() != null)
        {
            Destroy(btnVideo.GetComponent<GraphicRaycaster>());
            Destroy(btnVideo.GetComponent<Canvas>());
        }
        Invoke("SetHelpdata", 0.5f);
    }
    void SetHelpdata()
    {
        powerContainer.Find("blackbg").gameObject.SetActive(false);
        powerContainer.Find("blackbg/WatchVideoHelp").gameObject.SetActive(false);
    }
    /// <summary>
    /// Reads the comma-separated "Objectives" flags into GameController.objectivesList and shows
    /// the target panel Content_(i+1) for each true flag. Slots 6 and 8 are always shown; flag 10
    /// decides whether slot 10 or slot 9 is the third. For example, eleven flags with the last true
    /// show power 10 and hide power 9.
    /// </summary>
    void SetOnfirePowerData()
    {
        if (xDocLevel != null)
        {
            var levelname = xDocLevel.Root.Element("Level-Main");

            XElement tempOnFireNode = levelname.Element("Objectives");
            if (tempOnFireNode != null)
            {
                string data = tempOnFireNode.Value;
                GameController.instance.objectivesList = data.Split(',').Select(bool.Parse).ToArray();
                for (int i = 0; i < GameController.instance.objectivesList.Length; i++)
                {
                    if (GameController.instance.objectivesList[i])
                    {
                        transform.Find("Main-Content/TargetBord/Content_" + (i + 1)).gameObject.SetActive(true);
                    }
                }
            }
        }

        List<int> A = new List<int>() { 6, 8 };
        if (GameController.instance.objectivesList.Length > 0 && GameController.instance.objectivesList[10])
        {
            A.Add(10);
        }
        else
        {
            A.Add(9);
        }

        for (int i = 0; i < A.Count; i++)
        {
            SetPowerData(A[i]);
            var t = powerContainer.Find("power-" + A[i]);
            t.gameObject.SetActive(true);
        }

        if (GameController.instance.objectivesList.Length > 0 && GameController.instance.objectivesList[10])
        {
            powerContainer.Find("power-9").gameObject.SetActive(false);
        }
        else
        {
            powerContainer.Find("power-10").gameObject.SetActive(false);
        }
        A.Clear();
        A = null;

    }

    #endregion

    /// <summary>
    /// When Power_Id_Watch is 0, a random unlocked, unselected power is drawn and becomes
    /// watchVideoPowerId; that power is marked used and the level starts.
    /// </summary>
    public void AdMobController_OnAdVideoCompleted()
    {

        if (Power_Id_Watch == 0)
        {
            Power_Id_Watch = WatchPowerIdReturn();
            watchVideoPowerId = Power_Id_Watch;
        }
        PowerDetails power = powerDetails.Find(o => o.power_id == watchVideoPowerId);
        if (power != null)
        {
            power.isUsed = true;
        }
        WatchVideo_StartGame();
        Power_Id_Watch = 0;

    }

    /// <summary>
    /// Only removes the loading screen; the video button hidden in OnWatchAddButton stays hidden.
    /// </summary>
    void AdMobController_OnAdVideoFailed()
    {
        GameUIController.instance.HideLoadingScreen();
    }

    /// <summary>
    /// Builds a weighted pool of slots whose status key is 1 and whose power the player did not
    /// already select. The entry at index 0 adds one ticket, index 1 adds three, index 2 adds
    /// sixteen only when objective flag 10 is false, and index 3 adds sixteen only when it is true.
    /// Example: indices 0 and 1 free and flag 10 false give 20 tickets, 16 of them for index 2. An
    /// empty pool returns power id 6.
    /// </summary>
    int WatchPowerIdReturn()
    {
        List<int> l = new List<int>();
        for (int i = 1; i <= 4; i++)
        {
            int p_index = powerDetails.FindIndex(o => o.power_id == int.Parse((powerContainer.GetChild(i - 1).name.Split('-')[1])));

            if (!directSelectedBoost.Contains(powerDetails[p_index].power_id))
            {
                bool isLocked = (PlayerPrefs.GetInt("Power_" + p_index + "_Status", 0) == 1) ? true : false;
                if (isLocked)
                {

                    if (p_index == 0)
                    {
                        for (int j = 0; j < 1; j++)
                        {
                            l.Add(powerDetails[p_index].power_id);
                        }
                    }
                    else if (p_index == 1)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            l.Add(powerDetails[p_index].power_id);
                        }
                    }
                    else if (p_index == 2)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            if(!GameController.instance.objectivesList[10]){
                                l.Add(powerDetails[p_index].power_id);
                            }
                        }
                    }
                    else if (p_index == 3)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            if(GameController.instance.objectivesList[10]){
                                l.Add(powerDetails[p_index].power_id);
                            }
                        }
                    }
                }
            }
        }
        if (l.Count > 0)
        {
            return l[UnityEngine.Random.Range(0, l.Count)];
        }

        return 6;
    }

    /// <summary>
    /// Grants the subscription booster reward: picks two different entries from RewardPower indexes
    /// 0 to 2, reveals them, flies a copy of each icon from the treasure box, and adds 3 to each
    /// power's stored count. Input is disabled for the animation and enabled again before the final
    /// cleanup.
    /// </summary>
    public IEnumerator StartAnimationofVipPower(){
        PlayerPrefs.SetInt("SubscriptionBoosterRewardCount",0);

        List<int> RewardArry = new List<int>
        {
            0, 1, 2
        };
        List<int> ListofRandom = new List<int>();
        ListofRandom.Clear();
        // Drawing without replacement from {0, 1, 2} makes the two picks distinct; sorting makes
        // them animate left to right.
        for (int i = 0; i < 2; i++)
        {
            int index = UnityEngine.Random.Range(0, RewardArry.Count);
            int no = RewardArry[index];
            ListofRandom.Add(no);
            RewardArry.RemoveAt(index);
        }

        ListofRandom.Sort();
        InputController.Instance.DisableInput();

        yield return new WaitForSeconds(0.3f);

        for(int i=0;i<ListofRandom.ToArray().Length;i++){
            // A locked slot keeps its lock frame but has its background hidden and the power image
            // shown in place of the level lock; an unlocked slot switches from the add button to
            // the count badge.
            if(RewardPower[ListofRandom[i]].parent.parent.Find("img-locked").gameObject.activeSelf){
                 RewardPower[ListofRandom[i]].parent.parent.Find("img-locked").GetComponent<Image>().enabled = false;
                RewardPower[ListofRandom[i]].parent.parent.Find("img-locked/img-power").gameObject.SetActive(true);

                RewardPower[ListofRandom[i]].parent.parent.Find("img-locked/Img-LevelLock").gameObject.SetActive(false);

            }else{


                int powerIds = int.Parse(RewardPower[ListofRandom[i]].transform.parent.parent.name.Split('-')[1]);

                powerContainer.Find("power-"+powerIds+"/add-button").gameObject.SetActive(false);
                powerContainer.Find("power-"+powerIds+"/count-button").gameObject.SetActive(true);
                    
            }
        }
        yield return new WaitForSeconds(1f);

        VipPower = (GameObject)Instantiate(Resources.Load("Prefabs/UIScreens 1/VipBoost"));

        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(VipBatchsound);
        }

        yield return new WaitForSeconds(0.35f);

        // Slots whose power object is hidden for this level still receive the 3 copies, just
        // without the flying animation.
        for(int i=0;i< ListofRandom.ToArray().Length;i++){
            int powerId = int.Parse(RewardPower[ListofRandom[i]].transform.parent.parent.name.Split('-')[1]);
             if(powerContainer.Find("power-"+powerId).gameObject.activeSelf){

               Transform Power = Instantiate(RewardPower[ListofRandom[i]].transform);
                Power.gameObject.SetActive(false);

                Power.SetParent(transform);

                Power.GetComponent<RectTransform>().position = VipTreasurebox.position;
                Power.localScale = new Vector3(2f,2f,2f);
                Power.gameObject.SetActive(true);


                UserProfile.instance.SetPowerCount(powerId, (UserProfile.instance.GetPowerCount(powerId) + 3));

                Transform PowerSet_Partilces1 = ParticleSpawner.ParticlePool.Spawn("Vip_boost_trail");
                PowerSet_Partilces1.transform.position = Power.transform.position;
                PowerSet_Partilces1.transform.SetParent(Power.transform);
                PowerSet_Partilces1.transform.localScale = Vector3.one;

                Power.DOScale(Vector3.one,0.5f);

                // The callback reads the loop index i when it fires; the 0.6 s wait below outlasts
                // this 0.5 s move, so it still points at the current entry.
                Power.DOMove(RewardPower[ListofRandom[i]].transform.position,0.5f).OnComplete(()=>{


                    powerContainer.Find("power-"+powerId+"/count-button/txt-count").GetComponent<Text>().text = UserProfile.instance.GetPowerCount(powerId).ToString();

                    Transform PowerSet_Partilces = ParticleSpawner.ParticlePool.Spawn("set_Purcahse_mold");
                    PowerSet_Partilces.transform.position = RewardPower[ListofRandom[i]].transform.position;
           
                    if(AudioManager.isSoundEnabled){
                        GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(BottomPower);
                    }                    
                });
                yield return new WaitForSeconds(0.6f);
                Destroy(Power.gameObject);


             }else{

                UserProfile.instance.SetPowerCount(powerId, (UserProfile.instance.GetPowerCount(powerId) + 3));
            }
        }

    InputController.Instance.EnableInput();
        yield return new WaitForSeconds(1f);

        Destroy(VipPower);

        // Brings the PowerDetails counts and slot visuals in line with the profile counts raised
        // above.
        UpdatePowerData();
    }

    /// <summary>
    /// For a Level_5 tournament, colors each "level-&lt;n&gt;" marker under "Level-Back" against
    /// Theme_LastUnlokedLevel. A hard level already reached gets the hard icon and a checkmark
    /// unless it is the current one; otherwise levels below are completed, the equal one is
    /// current, and higher ones are locked. A parsed value of 0 is skipped.
    /// </summary>
    public void DisplayLevelStatus()
    {
        if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
            foreach (Transform child in LevelContainer.Find("Level-Back"))
            {
                if (child.name.Contains("level-"))
                {
                    int currentLevel = (child.name.Split('-')[1]).TryParseInt();
                    if (currentLevel != 0)
                    {
                        if(SetHardLevelData.instance.HardThemeLevelList.Contains(currentLevel) && currentLevel <= UserProfile.Theme_LastUnlokedLevel)
                        {
                            child.Find("enable").gameObject.SetActive(true);
                            if (currentLevel == UserProfile.Theme_LastUnlokedLevel)
                            {
                                child.Find("checkMark").gameObject.SetActive(false);
                            }
                            else
                            {
                                child.Find("checkMark").gameObject.SetActive(true);
                            }
                            child.Find("enable").GetComponent<Image>().sprite = icon_HardLevel;
                            child.Find("txt-level").GetComponent<Outline>().effectColor = new Color32(52, 0, 108, 255);
                        }

                        // For Completed Level
                        else if (currentLevel < UserProfile.Theme_LastUnlokedLevel)
                        {
                            child.Find("enable").gameObject.SetActive(true);
                            child.Find("checkMark").gameObject.SetActive(true);
                            child.Find("enable").GetComponent<Image>().sprite = icon_CompletedLevel;
                            child.Find("txt-level").GetComponent<Outline>().effectColor = new Color32(148, 91, 0, 255);
                        }
                        else if (currentLevel == UserProfile.Theme_LastUnlokedLevel)
                        {
                            child.Find("enable").gameObject.SetActive(true);
                            child.Find("checkMark").gameObject.SetActive(false);
                            child.Find("enable").GetComponent<Image>().sprite = icon_CurrentLevel;
                            child.Find("txt-level").GetComponent<Outline>().effectColor = new Color32(31, 112, 0, 255);
                        }
                        // For locked level
                        else
                        {
                            child.Find("enable").gameObject.SetActive(false);
                            child.Find("checkMark").gameObject.SetActive(false);
                            child.Find("txt-level").GetComponent<Outline>().effectColor = new Color32(89, 89, 89, 255);

                        }
                    }
                }
            }
        }
    }
}
