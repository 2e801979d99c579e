/*
 * Runs the booster screen shown before a level. There the player picks up to four boost powers,
 * either by spending owned stock, by buying them with coins, by getting them as crown-tournament
 * rewards or by winning one free power from a rewarded video. OnEnable resets the per-visit state
 * and calls GetPowerData at once, which loads the level XML through GetLevel. It then uses Invoke
 * to run the crown, objective and title steps after it returns, and those steps read the xDocLevel
 * and totalPowerAvailableForBoost that GetPowerData filled. Taps go through OnPowerClick, which
 * changes the powerDetails entries, the crownPowerID and directSelectedBoost lists and the coin
 * balance, and SetPowerData redraws one slot from that state. On disable, AddDataToSeqList copies
 * the selected powers into GameController.instance.boost_seq_list, purchases are logged, and the
 * slots are reset for the next visit.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Firebase.Analytics;

/// <summary>
/// Unity component on the booster screen root; every transform.Find path below assumes that
/// screen's child layout, with the first four children of powerContainer named like "power-8".
/// </summary>
public class Boost : MonoBehaviour {
	public Text levelTitle;
	Transform button;
	PowerData powerid;
	XDocument xDoc;
	XElement element;
	int LastId;
	/// <summary>
	/// Level XML for the current level, loaded by GetPowerData; it is null when GetLevel fails, and
	/// then every XML-driven step is skipped.
	/// </summary>
	XDocument xDocLevel;
    /// <summary>
    /// Flags parsed from the level's OnFire element; they are used only to derive
    /// GamePlay_UI.OnFireId.
    /// </summary>
    bool[] OnfireArray;
	Transform StarObj;
	/// <summary>
	/// Saved data for the current level, read at each enable; StarAnimation lights ld.LevelStar
	/// stars from it, and none when it is null.
	/// </summary>
	LevelData ld;

	public Transform powerContainer;
	/// <summary>
	/// Per-power selection state edited on this screen. Entries are found by power_id, and an
	/// entry's list index n also keys the "Power_n_Status" PlayerPrefs flag (1 unlocked, 0 locked).
	/// </summary>
	public List<PowerDetails> powerDetails;

	/// <summary>
	/// Powers granted by the running crown tournament this visit. They are drawn checked and not
	/// clickable, and they count toward totalPowerAvailableForBoost.
	/// </summary>
	private List<int> crownPowerID = new List<int>();

	[SerializeField]
	private List<Transform> RewardPower = new List<Transform>();
	public string RewardPowerIndex = "0,1";
	/// <summary>
	/// Powers the player chose by tapping this visit, either from owned stock or bought with coins.
	/// </summary>
	List<int> directSelectedBoost = new List<int>();
	/// <summary>
	/// Coin purchases made this visit, keyed by item with the coin price. A refund removes its
	/// entry, and whatever is left is logged once in OnDisable.
	/// </summary>
	private Dictionary<VirtualItem, int> PurchasedPowers = new Dictionary<VirtualItem, int>();
	/// <summary>
	/// Set when a tap finds too few coins; OnDisable then opens the shop instead of clearing the
	/// last screen.
	/// </summary>
	private bool IsShopOpen;
	/// <summary>
	/// Zero means no power has been drawn yet for the rewarded video; it is set back to zero after
	/// each completed video.
	/// </summary>
	private int Power_Id_Watch;
	public GameObject btnVideo;
	private bool isWatchVideoAvailable = true;

    [SerializeField] public AudioClip TapSound;
    [SerializeField] public AudioClip BottomPower;
    [SerializeField] public AudioClip VipBatchsound;
	void Awake()
	{
		// Starts empty; SetTitleText fills it 0.15 s after each enable.
		levelTitle.text = string.Empty;
    }

    /// <summary>
    /// Returns false when the back press was used to close the watch-video help, and true when the
    /// caller may handle back as usual.
    /// </summary>
    public bool OnBackButton()
    {
        if (powerContainer.Find("blackbg/WatchVideoHelp").gameObject.activeSelf)
        {
            HideBoostScreenHelp();
            return false;
        }
        else
            return true;
    }

	/// <summary>
	/// Loads the level XML, derives the OnFire power, sets the unlock flags from the player's
	/// progress, copies owned counts into powerDetails and clears last visit's selections. On a
	/// gift-power level it may also start the boost tutorial.
	/// </summary>
	void GetPowerData()
	{		
		xDocLevel = GetLevel(UserProfile.CurrentLevel);
        if (xDocLevel != null)
		{
            XElement root = xDocLevel.Root.Element("Level-Main");

            XElement OnfireLevel = root.Element("OnFire");
			if(OnfireLevel!=null)
			{
				string Onfire = OnfireLevel.Value;
				// bool.Parse takes each comma-separated token as true or false. The loop keeps the
				// last true flag, so "false,true,false,true" sets OnFireId to 4.
				OnfireArray = Onfire.Split(',').Select(bool.Parse).ToArray();

				for(int i = 0;i< OnfireArray.Length;i++)
				{
					if(OnfireArray[i] == true)
					{	
						GamePlay_UI.OnFireId = i+1;
					}
				}
			}
		}

		// All four unlock flags start at 0 (locked) and are raised below only for powers whose
		// unlock level the player has reached.
		PlayerPrefs.SetInt("Power_0_Status", 0);
		PlayerPrefs.SetInt("Power_1_Status", 0);
		PlayerPrefs.SetInt("Power_2_Status", 0);
		PlayerPrefs.SetInt("Power_3_Status", 0);
		for (int i = 1; i <= 4; i++)
		{
			// A child named "power-8" yields 8; id is then the index of that power in
			// powerDetails, not the child position.
			var id = powerDetails.FindIndex(o => o.power_id == int.Parse(powerContainer.GetChild(i - 1).name.Split('-')[1]));
            if (id != -1 && UserProfile.LastUnlokedLevel >= powerDetails[id].UnlockLevelNo)
            {
				// Counts unlocked powers, capped at 3. SetOnfirePowerData may lower the count by
				// one, and the watch-video button hides once selections reach it.
				if (totalPowerAvailableForBoost < 3)
				{
					totalPowerAvailableForBoost = totalPowerAvailableForBoost + 1;
				}
				PlayerPrefs.SetInt("Power_" + id + "_Status", 1);
				transform.Find("Main-Content/txt-selectbooster").gameObject.SetActive(true);
				transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(578, 770);
			}
		}

		for (int i = 1; i <= 4; i++)
		{
            int index = powerDetails.FindIndex(o => o.power_id == int.Parse(powerContainer.GetChild(i - 1).name.Split('-')[1]));
			powerDetails[index].isFromDirectPurchase = false;
			var Power = UserProfile.instance.GetPowerDetails(powerDetails[index].power_id);

			// A status still at 0 after the loop above means locked.
			bool islocked = PlayerPrefs.GetInt("Power_" + index + "_Status", 0) == 0 ? true : false;

			if (Power != null)
			{
				if (index != -1)
				{
					// Takes the owned count from the profile and clears the previous visit's
					// selection and free-power flags.
					powerDetails[index].power_count = Power._powerCount;
					powerDetails[index].isLocked = islocked;
					powerDetails[index].isUsed = false;
					powerDetails[index].GetFreePowerCount = 0;
					powerDetails[index].isGetFreePower = false;
				}
				else
                {

                    powerDetails.Add(new PowerDetails(i, Power._powerCount, islocked, 0, false, 0, false,0,false));
				}
				
                

				if (islocked == false)
				{
					// Ends as the last unlocked power in child order; the tutorial hand points at
					// this slot, and only a tap on it finishes the tutorial.
					LastUnlockPowerId = Power._powerId;
				}
			}
		}

        

        if (EpisodeScrollManager.Instance != null)
        {
            // IndexOf gives -1 when the level is absent, so HelpIndex > 0 also skips the list's
            // first entry.
            HelpIndex = EpisodeScrollManager.Instance.GiftPowerFrequency.IndexOf(UserProfile.LastUnlokedLevel);
            if (HelpIndex > 0)
            {
                // Shows the boost tutorial only when the player is on that newest unlocked gift
                // level and that level's help flag is still 0. Input stays disabled until the
                // highlighted power is tapped.
                if (UserProfile.CurrentLevel == EpisodeScrollManager.Instance.GiftPowerFrequency[HelpIndex] && PlayerPrefs.GetInt("BoosPowerHelp" + HelpIndex, 0) == 0)
                {
                    InputController.Instance.DisableInput();
                    StartCoroutine(ShowBoostScreenHelp());
                }
            }
        }
	}
    /// <summary>
    /// Set when the tutorial power is tapped; only after that does the tutorial's Continue button
    /// start the game.
    /// </summary>
    bool IshelpPowerClicked;
    int HelpIndex;
    int LastUnlockPowerId;
    /// <summary>
    /// Localization IDs for the target board text, indexed like the level's Objectives flags.
    /// </summary>
    [SerializeField] string[] ListOfTargetText;

    /// <summary>
    /// Start point of the icons that fly in during the subscription reward animation.
    /// </summary>
    [SerializeField] Transform VipTreasurebox;
    GameObject VipPower;
    /// <summary>
    /// Resets per-visit state, then runs in a fixed order. GetPowerData runs at once and fills
    /// xDocLevel and the unlock count. CrownTournamentPowerSet, SetOnfirePowerData and the
    /// video-button check are invoked with zero delay, so they run after OnEnable returns, when
    /// that data exists.
    /// </summary>
    private void OnEnable()
	{
        FirebaseController.analytics.LogScreenName(ScreenName.boost_screen.ToString());
		PurchasedPowers.Clear();
		IshelpPowerClicked = false;

		crownPowerID = new List<int>();
		directSelectedBoost = new List<int>();

		// -1 means no free video power has been chosen, so SetPowerData draws every slot normally.
		watchVideoPowerId = -1;
		isWatchVideoAvailable = true;
		SetWatchVideoButtonOpasity("Enable");

		SetPatternForHardLevel();

		totalPowerAvailableForBoost = 0;

        // Clears the four gameplay boost slots; crown rewards and AddDataToSeqList fill them
        // again.
        for (int i = 0; i <= 3; i++)
        {
            GameController.instance.boost_seq_list[i].Count = 0;
        }
		
		ld = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel);
		GameController.instance.PopUpScreen = string.Empty;
        // Ad callbacks are added here and removed in OnDisable, so only an enabled screen reacts
        // to a finished or failed video.
        AdMobController.OnAdVideoCompleted += AdMobController_OnAdVideoCompleted;
        AdMobController.OnAdVideoFailed +=  AdMobController_OnAdVideoFailed;
		if(AdMobController.Instance.IsAdAvailable(AdMobController.AdPlacement.BoostScreen, AdMobController.AdType.Video))
		{
			btnVideo.SetActive(true);

		LevelData Data = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel);
	
		// Skips the watch-video help when the previous-level help will show instead (a starred
		// level whose help flag is 0) or on crown tournament level 5. Otherwise the help shows
		// once, 1.2 s in, unless this is a gift-power level.
		if ((Data != null && Data.LevelStar > 0 && PlayerPrefs.GetInt("Show_PreviousLevel_Help", 0) == 0) || (CrownTournamentManager.IsCrownTournamentRunning && PlayerPrefs.GetInt("CrownTournamentLevel", 0) == 5))
			{
            }
			else
			{
                if (PlayerPrefs.GetInt("BoostWatchVideoHelp") == 0 && !EpisodeScrollManager.Instance.GiftPowerFrequency.Contains(UserProfile.CurrentLevel))
                    Invoke("ShowWatchVideoHelp", 1.2f);
			}
		}		
		else
		{
			btnVideo.SetActive(false);
		}
		Invoke("CrownTournamentPowerSet",0);
        Invoke("SetOnfirePowerData", 0);
		Invoke("SetTitleText", 0.15f);
		// Reset before GetPowerData so that a level without OnFire flags ends with 0.
		GamePlay_UI.OnFireId = 0;
		GetPowerData();

		StarObj = transform.Find("Main-Content/Stars");
		// All three stars start greyed out; StarAnimation lights the earned ones.
		for (int i = 1; i <= 3; i++)
		{
			StarObj.Find("Disable_"+i).gameObject.SetActive(true);
		}
        StartCoroutine("StarAnimation", 0.5f);
		PlayerPrefs.SetString("PowerPurchasePowerId", string.Empty);

        // Input stays locked until CheckForTournamentHelp runs a second later and unlocks it.
        if (PlayerPrefs.GetInt("Show_PreviousLevel_Help", 0) == 0)
		{
			InputController.Instance.DisableInput();
			Invoke("CheckForTournamentHelp", 1.0f);
        }

        Invoke("WatchVideoButtonOpasityCallFromEnable", 0f);
        transform.Find("TotalCoin").gameObject.GetComponent<DOTweenAnimation>().DORestartById("0");
        transform.Find("FaceBook-FriendList").gameObject.GetComponent<DOTweenAnimation>().DORestartById("0");
        // A pending subscription booster reward starts the reward animation, which clears the flag
        // at its start.
        if (PlayerPrefs.GetInt("SubscriptionBoosterRewardCount", 0) == 1)
        {
            StartCoroutine(StartAnimationofVipPower());            
        }
    }
    [SerializeField] GameObject CrownImage;
    [SerializeField] Sprite[] CrownSprite;

    /// <summary>
    /// Dims the power row and lifts the video button above the dim layer. The GraphicRaycaster
    /// needs a Canvas, and GetComponent&lt;Canvas&gt; then sets that Canvas to override sorting at
    /// order 4, so the button draws on top and takes clicks. The flag makes this help appear only
    /// once.
    /// </summary>
    private void ShowWatchVideoHelp()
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
    /// <summary>
    /// A tap on the dimmed background closes the watch-video help; taps while it is hidden do
    /// nothing.
    /// </summary>
    public void OnWatchVideoHelpBgClicked()
    {
        if (powerContainer.Find("blackbg/WatchVideoHelp").gameObject.activeSelf)
        {
            HideBoostScreenHelp();
        }
    }
    /// <summary>
    /// Grants the subscription booster reward: two different powers from the first three reward
    /// slots get 3 more each. Input is locked while the icons fly from the treasure box to their
    /// slots.
    /// </summary>
    public IEnumerator StartAnimationofVipPower()
    {
        // Cleared before the first wait, so reopening the screen cannot grant the reward a second
        // time.
        PlayerPrefs.SetInt("SubscriptionBoosterRewardCount", 0);

        List<int> RewardArry = new List<int>() { 0, 1, 2 };
        List<int> RandomRewardIndexArry = new List<int>();
        RandomRewardIndexArry.Clear();
        // Draws two distinct indices. With {0,1,2}, Range(0,3) giving 1 takes 1 and leaves {0,2};
        // Range(0,2) giving 1 then takes 2, so the sorted result is {1,2}.
        for (int i = 0; i < 2; i++)
        {
            int r = UnityEngine.Random.Range(0, RewardArry.Count);
            int randomno = RewardArry[r];
            RandomRewardIndexArry.Add(randomno);
            RewardArry.RemoveAt(r);
        }
        RandomRewardIndexArry.Sort();

        InputController.Instance.DisableInput();
        yield return new WaitForSeconds(0.3f);
        for (int rewardindex = 0; rewardindex < RandomRewardIndexArry.ToArray().Length; rewardindex++)
        {
            // A still-locked slot shows its power icon and hides the level lock; an unlocked slot
            // switches from the add button to the count button for the new stock.
            if (RewardPower[RandomRewardIndexArry[rewardindex]].parent.parent.Find("img-locked").gameObject.activeSelf)
            {
                RewardPower[RandomRewardIndexArry[rewardindex]].parent.parent.Find("img-locked").GetComponent<Image>().enabled = false;
                RewardPower[RandomRewardIndexArry[rewardindex]].parent.parent.Find("img-locked/img-power").gameObject.SetActive(true);
                RewardPower[RandomRewardIndexArry[rewardindex]].parent.parent.Find("img-locked/Img-LevelLock").gameObject.SetActive(false);
            }
            else
            {
                int id = int.Parse(RewardPower[RandomRewardIndexArry[rewardindex]].transform.parent.parent.name.Split('-')[1]);
                powerContainer.Find("power-" + id + "/add-button").gameObject.SetActive(false);
                powerContainer.Find("power-" + id + "/count-button").gameObject.SetActive(true);
            }
        }

        yield return new WaitForSeconds(1f);
        VipPower = (GameObject)Instantiate(Resources.Load("Prefabs/UIScreens 1/VipBoost"));
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(VipBatchsound);
        }
        yield return new WaitForSeconds(0.35f);
        for (int i = 0; i < RandomRewardIndexArry.ToArray().Length; i++)
        {
            int powerId = int.Parse(RewardPower[RandomRewardIndexArry[i]].transform.parent.parent.name.Split('-')[1]);
            // A hidden slot (power-9 or power-10, whichever the level does not use) still gets +3
            // in the profile, but no animation.
            if (powerContainer.Find("power-" + powerId).gameObject.activeSelf)
            {

                Transform Power = Instantiate(RewardPower[RandomRewardIndexArry[i]].transform);
                Power.gameObject.SetActive(false);
                Power.transform.SetParent(transform);
                Power.GetComponent<RectTransform>().position = VipTreasurebox.position;
                Power.localScale = new Vector3(2, 2, 2);
                Power.gameObject.SetActive(true);
                UserProfile.instance.SetPowerCount(powerId, UserProfile.instance.GetPowerCount(powerId) + 3);
                Transform PowerSet_Partilces1 = ParticleSpawner.ParticlePool.Spawn("Vip_boost_trail");
                PowerSet_Partilces1.transform.position = Power.transform.position;
                PowerSet_Partilces1.transform.SetParent(Power.transform);
                PowerSet_Partilces1.transform.localScale = Vector3.one;
                Power.DOScale(Vector3.one, 0.5f);
                // The callback reads i. It fires at the end of the 0.5 s move while the loop is
                // still paused in its 0.6 s wait, so i still names this reward.
                Power.DOMove(RewardPower[RandomRewardIndexArry[i]].transform.position, 0.5f).OnComplete(() =>
                {
                    powerContainer.Find("power-" + powerId + "/count-button/txt-count").GetComponent<Text>().text = UserProfile.instance.GetPowerCount(powerId).ToString();
                    Transform PowerSet_Partilces = ParticleSpawner.ParticlePool.Spawn("set_Purcahse_mold");
                    PowerSet_Partilces.transform.position = RewardPower[RandomRewardIndexArry[i]].transform.position;
                    if (AudioManager.isSoundEnabled)
                    {
                        GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(BottomPower);
                    }

                    
                });
                yield return new WaitForSeconds(0.6f);
                Destroy(Power.gameObject);
            }
            else
            {
                UserProfile.instance.SetPowerCount(powerId, UserProfile.instance.GetPowerCount(powerId) + 3);
            }
        }
        InputController.Instance.EnableInput();
        yield return new WaitForSeconds(1f);
        Destroy(VipPower);
        // Reloads counts from the profile and redraws the unlocked slots so the new totals show.
        UpdatePowerData();
    }
    /// <summary>
    /// Chooses the header and background sprites, the hard-level badge and the title outline colour
    /// by whether the current level is in the profile's hard level list.
    /// </summary>
    void SetPatternForHardLevel()
    {
        if (UserProfile.instance.HardLevelDataFromList.Contains(UserProfile.CurrentLevel))
        {
            transform.Find("Main-Content/img-Header").GetComponent<Image>().sprite = HardLevelHeaderImg;
            transform.Find("Main-Content").GetComponent<Image>().sprite = HardLevelMainPatternImg;

            levelTitle.transform.parent.Find("Hard-level").gameObject.SetActive(true);
            Outline[] Outline_TitleText = transform.Find("Main-Content/img-Header/txt-Title").GetComponentsInChildren<Outline>();
            foreach(Outline outline in Outline_TitleText)
            {
                outline.effectColor = new Color(115f/255, 62f/255, 169f/255, 1);
            }
        }
        else
        {
            transform.Find("Main-Content/img-Header").GetComponent<Image>().sprite = NormalLevelHeaderImg;
            transform.Find("Main-Content").GetComponent<Image>().sprite = NormalLevelMainPatternImg;

            levelTitle.transform.parent.Find("Hard-level").gameObject.SetActive(false);
            Outline[] Outline_TitleText = transform.Find("Main-Content/img-Header/txt-Title").GetComponentsInChildren<Outline>();
            foreach (Outline outline in Outline_TitleText)
            {
                outline.effectColor = new Color(175f / 255, 21f / 255, 119f / 255, 1);
            }
        }
    }


    /// <summary>
    /// Hides the video button at enable when crown rewards already fill every available slot, for
    /// example 3 crown powers with 3 unlocked.
    /// </summary>
    private void WatchVideoButtonOpasityCallFromEnable()
    {
        if(crownPowerID.Count == totalPowerAvailableForBoost)
        {
            SetWatchVideoButtonOpasity("Disable");
        }
    }    

	/// <summary>
	/// After 1 s, lifts the whole power row above the dim layer with its own Canvas at order 4. It
	/// moves the animated hand onto the LastUnlockPowerId slot by copying that slot's anchored
	/// position.
	/// </summary>
	IEnumerator ShowBoostScreenHelp()
	{
        yield return new WaitForSeconds(1);
        powerContainer.Find("blackbg").gameObject.SetActive(true);
        powerContainer.Find("blackbg/BoostHelpBox").gameObject.SetActive(true);
        powerContainer.gameObject.AddComponent<GraphicRaycaster>();
        powerContainer.GetComponent<Canvas>().overrideSorting = true;
        powerContainer.GetComponent<Canvas>().sortingOrder = 4;
        powerContainer.Find("blackbg/BoostHelpBox/HandAnimObj/HandAnim").gameObject.SetActive(true);
        powerContainer.Find("blackbg/BoostHelpBox/HandAnimObj").GetComponent<RectTransform>().anchoredPosition3D = powerContainer.Find("power-" + LastUnlockPowerId).GetComponent<RectTransform>().anchoredPosition3D;
        powerContainer.Find("blackbg/BoostHelpBox/HandAnimObj/HandAnim").GetComponent<Animator>().SetBool("OnfireClick",true);
    }

    /// <summary>
    /// Plays the video help's despawn animation, removes the video button's added raycaster and
    /// Canvas, and closes the tutorial box. It hides the dim layer now only if the video help is
    /// already hidden; SetHelpdata hides both 0.5 s later in any case.
    /// </summary>
    void HideBoostScreenHelp()
    {
        if (powerContainer.Find("blackbg/WatchVideoHelp").gameObject.activeSelf)
        {
            powerContainer.Find("blackbg/WatchVideoHelp").GetComponent<Animator>().SetTrigger("Despawn");
        }
        if (btnVideo.GetComponent<GraphicRaycaster>()!=null)
        {
            Destroy(btnVideo.GetComponent<GraphicRaycaster>());
            Destroy(btnVideo.GetComponent<Canvas>());
        }
        Invoke("SetHelpdata", 0.5f);

        if (!powerContainer.Find("blackbg/WatchVideoHelp").gameObject.activeSelf)//should not hide if watch video help is still visible.
        {
            powerContainer.Find("blackbg").gameObject.SetActive(false);
        }

        powerContainer.Find("blackbg/BoostHelpBox").gameObject.SetActive(false);


    }

    void SetHelpdata()
    {
        powerContainer.Find("blackbg").gameObject.SetActive(false);
        powerContainer.Find("blackbg/WatchVideoHelp").gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only when a boost-screen video is available. "Disable" zeroes the scale and the init
    /// delay and then hides the button, "Enable" shows it, and any other string does nothing.
    /// OnDisable sets the delay back to 0.4.
    /// </summary>
    private void SetWatchVideoButtonOpasity(string type)
    {
        if(AdMobController.Instance.IsAdAvailable(AdMobController.AdPlacement.BoostScreen, AdMobController.AdType.Video))
        {
            if(type == "Disable")
            {
                btnWatchVideo.GetComponent<RectTransform>().localScale = Vector3.zero;
                btnWatchVideo.GetComponent<ButtonUIState>().initDelay = 0;
                btnWatchVideo.gameObject.SetActive(false);
            }
            else if(type == "Enable")
            {
                btnWatchVideo.gameObject.SetActive(true);
            }
        }
    }
	/// <summary>
	/// Runs 1 s after enable and unlocks the input that OnEnable locked. On a level with at least
	/// one star it shows the tournament help once, as a 600×740 child of this screen.
	/// </summary>
	void CheckForTournamentHelp()
	{
		InputController.Instance.EnableInput();
		LevelData Data = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel);
		if (Data != null && Data.LevelStar > 0)
		{
			PlayerPrefs.SetInt("Show_PreviousLevel_Help", 1);
			GameObject uiObject = GameController.instance.SpawnUIScreen("Tournament_Help", false);
			uiObject.transform.SetParent(transform, false);
			uiObject.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 740);
			uiObject.GetComponent<Tournament_Help>().thisLevelData = Data;
			return;
		}
	}

	/// <summary>
	/// Fills the target board from the level's Objectives flags and picks which four power slots
	/// are visible.
	/// </summary>
	void SetOnfirePowerData()
	{
		if (xDocLevel != null)
		{
			XElement root = xDocLevel.Root.Element("Level-Main");

			XElement ObjectiveLevel = root.Element("Objectives");
			if (ObjectiveLevel != null)
			{
				string Objective = ObjectiveLevel.Value;
				// Each true flag i shows board entry Content_(i+1) and sets the board text to
				// ListOfTargetText[i], so the last true flag sets the text.
				GameController.instance.objectivesList = Objective.Split(',').Select(bool.Parse).ToArray();

				for (int i = 0; i < GameController.instance.objectivesList.Length; i++)
				{
					if (GameController.instance.objectivesList[i])
					{
						transform.Find("Main-Content/TargetBord/Content_" + (i + 1)).gameObject.SetActive(true);
						LocalizationExtention.setTextWithID(transform.Find("Main-Content/TargetBord/txt").GetComponent<Text>(), ListOfTargetText[i]);
					}
				}
			}
		}

		// Powers 6 and 8 always show. The fourth slot is power-10 when objective flag 10 is true
		// and power-9 otherwise, and the other one is hidden below.
		List<int> visiblePowers = new List<int>();
		visiblePowers.Add(6);
		visiblePowers.Add(8);
		if (GameController.instance.objectivesList.Length > 0 && GameController.instance.objectivesList[10])
		{
			visiblePowers.Add(10);
		}
		else
		{
			visiblePowers.Add(9);
		}

		for (int i = 0; i < visiblePowers.Count; i++)
		{
			SetPowerData(visiblePowers[i]);
			Transform powerObj = powerContainer.Find("power-" + visiblePowers[i]);
			powerObj.gameObject.SetActive(true);
		}

		if (GameController.instance.objectivesList.Length > 0 && GameController.instance.objectivesList[10])
		{
			powerContainer.Find("power-9").gameObject.SetActive(false);
		}
		else
		{
			powerContainer.Find("power-10").gameObject.SetActive(false);
		}
		visiblePowers.Clear();

		// With no OnFire flag, power-8 is hidden whenever the first powerDetails entry is
		// unlocked.
		if (GamePlay_UI.OnFireId == 0 && PlayerPrefs.GetInt("Power_0_Status", 0) == 1)
		{
			powerContainer.Find("power-8").gameObject.SetActive(false);
		}

		// Takes one off a full count of 3 when the fourth powerDetails entry is still locked but
		// power-10 is shown.
		if (PlayerPrefs.GetInt("Power_3_Status") == 0 && powerContainer.Find("power-10").gameObject.activeSelf && totalPowerAvailableForBoost >= 3)
		{
			totalPowerAvailableForBoost = totalPowerAvailableForBoost - 1;
		}
	}

	/// <summary>
	/// Draws the power for the rewarded video by weighted chance among the visible, unlocked powers
	/// that are not crown rewards and not already selected.
	/// </summary>
	private int WatchPowerIdReturn()
	{
        List<int> poweruplist = new List<int>();
		for (int i = 1; i <= 4; i++)
        {
            int id = powerDetails.FindIndex(o => o.power_id == int.Parse(powerContainer.GetChild(i - 1).name.Split('-')[1]));
            if (powerContainer.Find("power-" + powerDetails[id].power_id).gameObject.activeSelf && !crownPowerID.Contains(powerDetails[id].power_id) && !directSelectedBoost.Contains(powerDetails[id].power_id))
			{
				// Here a status of 1, an unlocked power, is what puts the power into the draw.
				bool islocked = PlayerPrefs.GetInt("Power_" + id + "_Status", 0) == 1 ? true : false;
				if (islocked)
				{
					// Each eligible entry adds copies to the draw: index 0 once, index 1 three
					// times, index 2 sixteen times when objective flag 10 is false, and index 3
					// sixteen times when it is true. With indices 0, 1 and 2 eligible the list
					// holds 20 entries, so index 2 wins 16 times in 20.
					if (id == 0)
					{
						for (int index = 0; index < 1; index++)
						{
							poweruplist.Add(powerDetails[id].power_id);
						}
					}
					else if (id == 1)
					{
						for (int index = 0; index < 3; index++)
						{
							poweruplist.Add(powerDetails[id].power_id);
						}
					}
                    else if (id == 2)
                    {
                        for (int index = 0; index < 16; index++)
                        {
                            if(!GameController.instance.objectivesList[10])
                            poweruplist.Add(powerDetails[id].power_id);
                        }
                    }
                    else if (id == 3)
                    {
                        for (int index = 0; index < 16; index++)
                        {
                            if (GameController.instance.objectivesList[10])
                                poweruplist.Add(powerDetails[id].power_id);
                        }
                    }
                }
			}
		}

		// With nothing eligible, the draw falls back to power 6.
		if (poweruplist.Count > 0)
			return poweruplist[UnityEngine.Random.Range(0, poweruplist.Count)];
		return 6;
	}

	/// <summary>
	/// Handles a tap on a power slot: it advances the tutorial if the tap is on the highlighted
	/// power, then toggles selection, buys or refunds, and updates the video button.
	/// </summary>
	public void OnPowerClick(int powerNumber)
	{
		// During the boost tutorial, tapping the highlighted power enables the Continue button and
		// marks the tutorial tap as done.
		if (powerContainer.Find("blackbg").gameObject.activeSelf && powerNumber == LastUnlockPowerId)
		{

            if(powerContainer.Find("blackbg/BoostHelpBox/HandAnimObj/HandAnim").gameObject.activeSelf)
            InputController.Instance.EnableInput();

            powerContainer.Find("blackbg/BoostHelpBox/Btn-Continue").GetComponent<Animator>().enabled = true;
            powerContainer.Find("blackbg/BoostHelpBox/Btn-Continue").GetComponent<ButtonUIState>().enabled = true;
			IshelpPowerClicked = true;
			powerContainer.Find("blackbg/BoostHelpBox/HandAnimObj/HandAnim").gameObject.SetActive(false);
		}

        // 1111111 never selects a power. Prices are 6 coins for power 6, 7 for power 8, 10 for
        // powers 9 and 10, and 0 for any other id.
        if (powerNumber != 1111111 && InputController.canInput)
        {
            int coinCount = 0;
            if (powerNumber == 6)
            {
                coinCount = 6;
            }
            else if (powerNumber == 8)
            {
                coinCount = 7;
            }
            else if (powerNumber == 9)
            {
                coinCount = 10;
            }
            else if (powerNumber == 10)
            {
                coinCount = 10;
            }

            var power = powerDetails.Find(o => o.power_id == powerNumber);
            if (power != null && !power.isLocked)
            {
                var powerObj = powerContainer.Find("power-" + powerNumber);

                powerObj.GetComponent<Animator>().enabled = false;
                powerObj.DOScale(new Vector3(0.9f,0.9f,0.9f), .1f).SetEase(Ease.Linear).OnComplete(() =>
                 {
                     powerObj.DOScale(Vector3.one, .1f).SetEase(Ease.Linear);
                 });

                // With owned stock a tap only toggles selection; the count itself is not changed
                // here.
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
                    // Keeps input locked while the dim layer is up.
                    if (powerContainer.Find("blackbg").gameObject.activeSelf)
                    {
                        InputController.Instance.DisableInput();
                    }
                }
                else if (power.power_count == 0 || power.power_count <= 0)
                {
					PlayBoostPowerTapSound();
					if (power.isFromDirectPurchase)
					{
						power.isFromDirectPurchase = false;
						UserProfile.instance.isAddCoinInBoost = true;
                        UserProfile.AddCoins(coinCount, false, "Purchased");
                        UserProfile.UpdateCoinBalance();

                        powerObj.Find("img-power/boost_power_active").gameObject.SetActive(false);
                        UserProfile.instance.SetPowerCount(powerNumber, UserProfile.instance.GetPowerCount(powerNumber) - 1);

                        power.isUsed = !power.isUsed;
                        SetPowerData(power.power_id);
                        directSelectedBoost.Remove(powerNumber);
						VirtualItem Power =	UserProfile.instance.GetPowerNameForFirebase(power.power_id);
						if (PurchasedPowers.ContainsKey(Power))
						{
							PurchasedPowers.Remove(Power);
						}
					}
					else if (UserProfile.CoinBalance >= coinCount)
					{
						UserProfile.instance.isDeductCoinInBoost = true;
						UserProfile.DeductCoin(coinCount);
						UserProfile.UpdateCoinBalance();
						power.isUsed = !power.isUsed;
						SetPowerData(power.power_id);
                        power.isFromDirectPurchase = true;
                        UserProfile.instance.SetPowerCount(powerNumber, UserProfile.instance.GetPowerCount(powerNumber) + 1);
                        directSelectedBoost.Add(powerNumber);

						//Purchase Power Log

						VirtualItem Power =	UserProfile.instance.GetPowerNameForFirebase(power.power_id);
						// Dictionary.Add fails on a key that is already there; the refund branch
						// removes the key, so buy, refund and buy again each work.
						PurchasedPowers.Add(Power, coinCount);

					}
                    else
                    {
                        // Not enough coins: the screen closes and the shop is flagged to open from
                        // OnDisable.
                        IsShopOpen = true;
                        OnClose();
                    }
                }
                // Hides the video button once crown and tapped powers fill every available slot,
                // for example 1 crown plus 2 taps out of 3.
                if (crownPowerID.Count + directSelectedBoost.Count == totalPowerAvailableForBoost)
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

	/// <summary>
	/// Reloads owned counts and lock states from the profile and PlayerPrefs without touching
	/// selections, then redraws the unlocked slots.
	/// </summary>
	public void UpdatePowerData()
	{
		for (int i = 1; i <= 4; i++)
		{
			var id = powerDetails.FindIndex(o => o.power_id == int.Parse(powerContainer.GetChild(i - 1).name.Split('-')[1]));

			var powerUnlockLevel = UserProfile.instance.GetPowerDetails(powerDetails[id].power_id);

			bool islocked = PlayerPrefs.GetInt("Power_" + id + "_Status", 0) == 0 ? true : false;

			if (powerUnlockLevel != null)
			{
				if (id != -1)
				{
					powerDetails[id].power_count = powerUnlockLevel._powerCount;
					powerDetails[id].isLocked = islocked;
				}
				else
				{
					powerDetails.Add(new PowerDetails(i, powerUnlockLevel._powerCount, islocked,0,false, 0, false,0,false));
				}

				if (islocked == false)
				{
					SetPowerData(powerDetails[id].power_id);
				}
			}
		}
	}

	/// <summary>
	/// Redraws one slot from its powerDetails entry. A slot with no entry, or one still locked,
	/// gets the locked look with the checkmark, buttons and glow turned off.
	/// </summary>
	public void SetPowerData(int powerNumber)
	{
		Transform powerObj = powerContainer.Find("power-" + powerNumber);
		var power = powerDetails.Find(o => o.power_id == powerNumber);

		if (powerObj != null && power != null && !power.isLocked)
		{
			powerObj.Find("img-locked").gameObject.SetActive(false);

			// The free video power is drawn without its checkmark.
			if (watchVideoPowerId > -1 && watchVideoPowerId == powerNumber)
			{
				powerObj.Find("checkmark").gameObject.SetActive(false);
			}
			else
			{
				powerObj.Find("checkmark").gameObject.SetActive(power.isUsed);
				if (power.isUsed)
				{
					powerObj.Find("checkmark").DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear);
				}
				else
				{
					powerObj.Find("checkmark").GetComponent<RectTransform>().localScale = Vector3.zero;
				}
			}

			// Crown powers stay checked and show neither the add button nor the count button.
			if (crownPowerID.Contains(powerNumber))
			{
				powerObj.Find("checkmark").gameObject.SetActive(true);
				powerObj.Find("add-button").gameObject.SetActive(false);
				powerObj.Find("count-button").gameObject.SetActive(false);
			}
			else
			{
				// The add button shows when the power is unselected with no stock, and the count
				// button when it is unselected with stock; a selected power shows neither.
				powerObj.Find("add-button").gameObject.SetActive(!power.isUsed && power.power_count <= 0);
				powerObj.Find("count-button").gameObject.SetActive(!power.isUsed && power.power_count > 0);
			}

			if (watchVideoPowerId > -1 && watchVideoPowerId == powerNumber)
			{
				powerObj.Find("count-button").gameObject.SetActive(power.power_count > 0);
			}

			powerObj.Find("count-button/txt-count").GetComponent<Text>().text = power.power_count.ToString();
		}
		else if (powerObj != null)
		{
			powerObj.Find("checkmark").gameObject.SetActive(false);
			powerObj.Find("checkmark").GetComponent<RectTransform>().localScale = Vector3.zero;
			powerObj.Find("add-button").gameObject.SetActive(false);
			powerObj.Find("count-button").gameObject.SetActive(false);
			powerObj.Find("img-locked").gameObject.SetActive(true);
			powerObj.Find("img-power/boost_power_active").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Logs purchases, clears the help overlays and per-visit flags, hands the selections to
	/// gameplay, resets every slot, and opens the shop if a tap lacked coins.
	/// </summary>
	private void OnDisable()
	{
		if (PurchasedPowers.Count > 0)
		{
			UserProfile.instance.logPurchasedPowers(PurchasedPowers);
		}
		btnWatchVideo.GetComponent<ButtonUIState>().initDelay = 0.4f;
		HideBoostScreenHelp();
		UserProfile.instance.isAddCoinInBoost = false;
		UserProfile.instance.isDeductCoinInBoost = false;
		crownPowerID.Clear();

		if (powerContainer.gameObject.GetComponent<GraphicRaycaster>())
		{
			Destroy(powerContainer.gameObject.GetComponent<GraphicRaycaster>());
			Destroy(powerContainer.gameObject.GetComponent<Canvas>());
		}
		// Copies the selections into the gameplay boost list before the loop below resets the
		// slots.
		AddDataToSeqList();
		for (int i = 1; i <= 4; i++)
		{

            int id = powerDetails.FindIndex(o => o.power_id == int.Parse(powerContainer.GetChild(i - 1).name.Split('-')[1]));
			PowerData Power = UserProfile.instance.GetPowerDetails(powerDetails[id].power_id);
			// Each slot goes back to hidden, with no crown badge, clickable, unchecked and with
			// its animator on.
			powerContainer.Find("power-" + Power._powerId).gameObject.SetActive(false);
			powerContainer.Find("power-" + Power._powerId + "/CrownImage").gameObject.SetActive(false);
			powerContainer.Find("power-" + Power._powerId).GetComponent<Button>().interactable = true;

			powerContainer.Find("power-" + Power._powerId + "/checkmark").gameObject.SetActive(false);
			powerContainer.Find("power-" + Power._powerId).GetComponent<Animator>().enabled = true;
			powerContainer.Find("power-" + Power._powerId + "/checkmark").GetComponent<RectTransform>().localScale = Vector3.zero;
		}

		powerContainer.Find("blackbg/BoostHelpBox/Btn-Continue").GetComponent<Animator>().enabled = false;
		powerContainer.Find("blackbg/BoostHelpBox/Btn-Continue").GetComponent<ButtonUIState>().enabled = false;


		// Main-Content is moved to x = -800.
		transform.Find("Main-Content").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-800, 0, 0);

		Transform StarObj = transform.Find("Main-Content/Stars");
		for (int i = 1; i <= 3; i++)
		{
			StarObj.Find("Star_" + i).gameObject.SetActive(false);
		}

		// Hides all 11 target board entries that SetOnfirePowerData may have shown.
		for (int i = 1; i <= 11; i++)
		{
			transform.Find("Main-Content/TargetBord/Content_"+i).gameObject.SetActive(false);
		}

		if (!IsShopOpen)
		{
			GameController.instance.LastScreen_Object = string.Empty;
		}
		else
		{
			// A shop opened from here is marked as coming from gameplay powers, and Boost is
			// recorded as the last screen.
			SubscriptionController.Instance.isShopFrom = "gameplay-power";
			GameController.instance.OpenShopScreen(1.0f, 0.2f,false);
			GameController.instance.LastScreen_Object = "Boost";
		}
		IsShopOpen = false;
        AdMobController.OnAdVideoCompleted -= AdMobController_OnAdVideoCompleted;
        AdMobController.OnAdVideoFailed -= AdMobController_OnAdVideoFailed;
		if(VipPower != null)
		{
			Destroy(VipPower);
		}
        
		// Removes any objects named "Image(Clone)" left under the screen.
		foreach (var o in this.transform.GetComponentsInChildren<Transform>())
		{
			if (o.name.Equals("Image(Clone)"))
				Destroy(o.gameObject);
		}
	}

	/// <summary>
	/// Applies crown tournament rewards: each crown gives one power for free. The power is written
	/// straight into the gameplay boost list, and its slot shows a crown badge and a checkmark and
	/// cannot be tapped.
	/// </summary>
	void CrownTournamentPowerSet()
	{
		crownPowerID.Clear();
		 if (xDocLevel != null)
		{
			XElement root = xDocLevel.Root.Element("Level-Main");

			XElement ObjectiveLevel = root.Element("Objectives");
			if (ObjectiveLevel != null)
			{
				string Objective = ObjectiveLevel.Value;
				GameController.instance.objectivesList = Objective.Split(',').Select(bool.Parse).ToArray();

				int crownIndex = 0;
				if (Singleton<CrownTournamentManager>.Instance.RewardsList.Count > 0)
				{
					// Maps CrownTournamentLevel to crowns: 1 or 2 give 1, 3 or 4 give 2, 5 gives
					// 3, and anything else gives 0.
					switch (PlayerPrefs.GetInt("CrownTournamentLevel", 0))
					{
						case 1:		// one crown
							crownIndex = 1;
							break;
						case 2:
							crownIndex = 1;
							break;
						case 3:		// two crown
							crownIndex = 2;
							break;
						case 4:
							crownIndex = 2;
							break;
						case 5:		// three crown
                            crownIndex = 3;
							break;
					}
					if (crownIndex >= 1 && CrownTournamentManager.IsCrownTournamentRunning)
					{
							// Rewards apply only on the newest unlocked level, and not when
							// LastPlayedLevel equals the total level count.
							if (crownIndex != 0 && UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel && PlayerPrefs.GetInt("LastPlayedLevel") != UserProfile.TotalLevels)
							{
								// The first crownIndex reward entries each fill one gameplay slot:
								// slot 0 for the OnFire power-8, slot 1 for power-6, and slot 3
								// (power-10) or slot 2 (power-9) depending on objective flag 10.
								for (int i = 0; i < crownIndex; i++)
								{
                                    GameObject Crownobj =null;
									switch (Singleton<CrownTournamentManager>.Instance.RewardsList[i][0].Id)
									{
										case GameRewardType.OnfirePowerPumper:
                                            GameController.instance.boost_seq_list[0].Count = 1;
											GameController.instance.boost_seq_list[0].PowerName = Singleton<CrownTournamentManager>.Instance.RewardsList[i][0].Id.ToString();
											GameController.instance.boost_seq_list[0].boostpowerfrom = BoostPowerFrom.IsFromCrownTournament;

                                            powerContainer.Find("power-8/CrownImage").gameObject.SetActive(true);
                                            Crownobj = powerContainer.Find("power-8/CrownImage").gameObject;
                                            Crownobj.GetComponent<Image>().sprite = CrownSprite[crownIndex - 1];
											powerContainer.Find("power-8").GetComponent<Button>().interactable = false;

											powerContainer.Find("power-8/checkmark").gameObject.SetActive(true);
											
											crownPowerID.Add(8);
											break;
										case GameRewardType.RainbowBubbleFusion:
                                            GameController.instance.boost_seq_list[1].Count = 1;
											GameController.instance.boost_seq_list[1].PowerName = Singleton<CrownTournamentManager>.Instance.RewardsList[i][0].Id.ToString();
											GameController.instance.boost_seq_list[1].boostpowerfrom = BoostPowerFrom.IsFromCrownTournament;
                                            powerContainer.Find("power-6/CrownImage").gameObject.SetActive(true);
                                            Crownobj = powerContainer.Find("power-6/CrownImage").gameObject;
                                            Crownobj.gameObject.SetActive(true);
                                            Crownobj.GetComponent<Image>().sprite = CrownSprite[crownIndex - 1];
                                            powerContainer.Find("power-6").GetComponent<Button>().interactable = false;
											powerContainer.Find("power-6/checkmark").gameObject.SetActive(true);
											crownPowerID.Add(6);
											break;
										case  GameRewardType.SurpriseBubbleBlower:
                                            if (GameController.instance.objectivesList.Length > 0 && GameController.instance.objectivesList[10])
											{
                                                GameController.instance.boost_seq_list[3].Count = 1;
												GameController.instance.boost_seq_list[3].PowerName = "BossRollingPin";
												GameController.instance.boost_seq_list[3].boostpowerfrom = BoostPowerFrom.IsFromCrownTournament;
                                                powerContainer.Find("power-10/CrownImage").gameObject.SetActive(true);
                                                Crownobj = powerContainer.Find("power-10/CrownImage").gameObject;
                                                Crownobj.gameObject.SetActive(true);
                                                Crownobj.GetComponent<Image>().sprite = CrownSprite[crownIndex - 1];
                                                powerContainer.Find("power-10").GetComponent<Button>().interactable = false;
                                                powerContainer.Find("power-10/checkmark").gameObject.SetActive(true);
                                                crownPowerID.Add(10);

                                            }
											else
											{
                                                GameController.instance.boost_seq_list[2].Count = 1;
												GameController.instance.boost_seq_list[2].PowerName = Singleton<CrownTournamentManager>.Instance.RewardsList[i][0].Id.ToString();
												GameController.instance.boost_seq_list[2].boostpowerfrom = BoostPowerFrom.IsFromCrownTournament;
                                                powerContainer.Find("power-9/CrownImage").gameObject.SetActive(true);
                                                Crownobj = powerContainer.Find("power-9/CrownImage").gameObject;
                                                Crownobj.gameObject.SetActive(true);
                                                Crownobj.GetComponent<Image>().sprite = CrownSprite[crownIndex - 1];
                                                powerContainer.Find("power-9").GetComponent<Button>().interactable = false;
                                                powerContainer.Find("power-9/checkmark").gameObject.SetActive(true);
                                                crownPowerID.Add(9);
											}
											break;
									}
									// The badge scale is 0.34 for one or two crowns and 0.3 for
									// three; the image then takes its sprite's native size.
									if (crownIndex == 1)
									{
										Crownobj.GetComponent<RectTransform>().localScale = new Vector2(0.34f, 0.34f);
									}
									else if (crownIndex == 2)
									{
										Crownobj.GetComponent<RectTransform>().localScale = new Vector2(0.34f, 0.34f);
									}
									else if (crownIndex == 3)
									{
										Crownobj.GetComponent<RectTransform>().localScale = new Vector2(0.3f, 0.3f);
									}
                                    Crownobj.GetComponent<Image>().SetNativeSize();
                                }
							}
					}
				}
			}
		}
	}

	/// <summary>
	/// Waits 0.6 s, then lights up to three stars (ld.LevelStar). Each star plays tween "0" and
	/// then tween "1" 0.15 s later, while the previous star replays "1". After 3 s it starts itself
	/// again, so the loop runs until the object is disabled and its coroutines stop.
	/// </summary>
	IEnumerator StarAnimation()
	{
		yield return new WaitForSeconds(0.6f);
        Transform StarObj = transform.Find("Main-Content/Stars");
		int i = 1;
        if (ld != null && i <= ld.LevelStar)
        {	
			 StarObj.Find("Disable_" + i).gameObject.SetActive(false);
            StarObj.Find("Star_"+i).gameObject.SetActive(true);
            StarObj.Find("Star_" + i).gameObject.GetComponent<DOTweenAnimation>().DORestartById("0");
            yield return new WaitForSeconds(0.15f);
            StarObj.Find("Star_" + i).gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
            i++;
            if (i <= ld.LevelStar)
            {
				StarObj.Find("Star_"+i).gameObject.SetActive(true);
				StarObj.Find("Disable_"+i).gameObject.SetActive(false);
				StarObj.Find("Star_"+i).gameObject.GetComponent<DOTweenAnimation>().DORestartById("0");
                StarObj.Find("Star_" + (i - 1)).gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
                yield return new WaitForSeconds(0.15f);
                StarObj.Find("Star_" + i).gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
            }
            i++;
            if (i <= ld.LevelStar)
            {
				StarObj.Find("Star_"+i).gameObject.SetActive(true);
				StarObj.Find("Disable_"+i).gameObject.SetActive(false);
				StarObj.Find("Star_"+i).gameObject.GetComponent<DOTweenAnimation>().DORestartById("0");
                StarObj.Find("Star_" + (i - 1)).gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
                yield return new WaitForSeconds(0.15f);
                StarObj.Find("Star_" + i).gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
            }
        }
		yield return new WaitForSeconds(3f);
        StartCoroutine("StarAnimation");
    }
	/// <summary>
	/// Loads a level's XML from Resources or from the persistent data folder, depending on
	/// Constants.LOADRESOURCELEVEL.
	/// </summary>
	XDocument GetLevel(int levelNo)
	{
		try
		{
			if (Constants.LOADRESOURCELEVEL)
			{
                // The plain "Level-<n>" resource is used when no sequence is set or the level lies
                // outside StartLevel..EndLevel. For example, LevelSequence 2 with a level inside
                // the range loads "Sequence2/Level-<n>".
                if (PlayerPrefs.GetInt("LevelSequence", 0) == 0 || UserProfile.CurrentLevel < UserProfile.instance.StartLevel || UserProfile.CurrentLevel > UserProfile.instance.EndLevel)
                    return XDocument.Parse(Resources.Load("Level-" + levelNo).ToString());
                int LevelSeq = PlayerPrefs.GetInt("LevelSequence", 0);
                return XDocument.Parse(Resources.Load("Sequence" + LevelSeq + "/Level-" + levelNo).ToString());
            }

			// Otherwise the file is read from the persistent data folder, with
			// Constants.level_adder between the level number and ".xml".
			return XDocument.Load(Application.persistentDataPath + "/" + "Level-" + levelNo.ToString() + Constants.level_adder + ".xml");
        }
		catch (Exception)
		{
			// Any failure returns null, and the callers then skip every XML-driven step.
			return null;
		}
	}

	public void SetTitleText()
	{
		// Puts the level number in place of the "###" placeholder in the localized txt_level text.
		levelTitle.text = (LocaleManager.Instance.GetTextFromID("txt_level").Replace("###", UserProfile.CurrentLevel.ToString())).ToString();
	}
    #region Panals
    public void SelectBoosterButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			// The 0.5 s input lock stops repeated taps from opening BoostHelp twice.
			InputController.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
			GameObject uiObject = GameController.instance.SpawnUIScreen("BoostHelp");
		}
	}
	/// <summary>
	/// For each selected power, sets Count 1 in gameplay slot i-1 (by child position). The slot is
	/// tagged as from the watch video when the power equals watchVideoPowerId, and as a direct
	/// boost otherwise. Power 10 counts only when objective flag 10 is true, and the active glow is
	/// turned off on every slot.
	/// </summary>
	public void AddDataToSeqList()
	{
		for (int i = 1; i <= 4; i++)
		{
			var id = powerDetails.FindIndex(o => o.power_id == int.Parse(powerContainer.GetChild(i - 1).name.Split('-')[1]));
			var Power = UserProfile.instance.GetPowerDetails(powerDetails[id].power_id);
			if (id != -1 && powerDetails[id].isUsed)
			{				
				switch (Power._powerId)
                {
                    case 8:
                        GameController.instance.boost_seq_list[i - 1].Count = 1;
                        if (powerDetails[id].power_id == watchVideoPowerId)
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
                        if (powerDetails[id].power_id == watchVideoPowerId)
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
                        if (powerDetails[id].power_id == watchVideoPowerId)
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
                            if (powerDetails[id].power_id == watchVideoPowerId)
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

			powerContainer.Find("power-" + Power._powerId + "/img-power/boost_power_active").gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Assigns the tap clip to the shared AudioSource and plays it, which replaces any clip that
    /// source was playing.
    /// </summary>
    void PlayBoostPowerTapSound()
    {
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().clip = TapSound;
            GameUIController.instance.GetComponent<AudioSource>().Play();
        }
    }
	public void OnCloseButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			// The 0.5 s input lock lasts longer than the 0.3 s delay before OnClose, so a second
			// tap cannot queue another close.
			InputController.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
			Invoke("OnClose", 0.3f);
		}
	}

	void OnClose()
	{
		GameController.instance.DespawnUIScreen(true);
	}

	/// <summary>
	/// Starts the level 0.3 s after the tap, using the current selections.
	/// </summary>
	public void OnLevelPlay(Button button)
	{
		if (InputController.canInput)
		{
			InputController.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1);
		    Invoke("StartGame", 0.3f);
		}
	}

    /// <summary>
    /// The tutorial's Continue button works only after the highlighted power has been tapped.
    /// </summary>
    public void PowerHelpContinueButtonPressed(Button button)
    {
        if (IshelpPowerClicked)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1);
            Invoke("StartGame", 0.3f);
        }
    }

	/// <summary>
	/// Power granted by the rewarded video; -1 when none has been granted this visit.
	/// </summary>
	public int watchVideoPowerId;
	public GameObject btnWatchVideo;
	/// <summary>
	/// Number of unlocked powers the player can add, at most 3. It is compared with the crown plus
	/// tapped selections to show or hide the video button.
	/// </summary>
	int totalPowerAvailableForBoost;
	public void OnWatchAddButton(Button button)
	{
		// Hides the tapped button and opens the video 0.3 s later.
		if (InputController.canInput && isWatchVideoAvailable)
		{
			InputController.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_type_1);
			Invoke("OnWatchAdd", 0.3f);
			button.gameObject.SetActive(false);
		}
	}
	void OnWatchAdd()
	{
        // Without internet nothing happens, and the tapped button stays hidden.
        if (UserProfile.instance.isInternetAvailable())
        {
            GameController.instance.SetLoadingScreenData(1.2f, "GamePlayParent");
            btnVideo.SetActive(false);
            AdMobController.Instance.ShowRewardedVideo(AdMobController.AdPlacement.BoostScreen);            
        }
        else
        {

        }
    }
    /// <summary>
    /// When a video completes, draws a free power with WatchPowerIdReturn, marks it selected and
    /// starts the level. AddDataToSeqList later tags that power as coming from the watch video.
    /// </summary>
    public void AdMobController_OnAdVideoCompleted()
    {
        if (Power_Id_Watch == 0)
        {
            Power_Id_Watch = WatchPowerIdReturn();
            watchVideoPowerId = Power_Id_Watch;
        }

        var power = powerDetails.Find(o => o.power_id == watchVideoPowerId);
        if (power != null)
        {
            power.isUsed = true;
        }
        WatchVideo_StartGame();
        Power_Id_Watch = 0;
    }
    /// <summary>
    /// A failed video only hides the loading screen that OnWatchAdd showed.
    /// </summary>
    private void AdMobController_OnAdVideoFailed()
    {
        GameUIController.instance.HideLoadingScreen();
    }
    /// <summary>
    /// Counts one more ad seen for the level and logs the free-power screen; the game starts 0.3 s
    /// later.
    /// </summary>
    public void WatchVideo_StartGame()
    {
        Invoke("StartGame", 0.3f);

        LevelData Data = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel);
        if (Data != null)
        {
            Data.TotalAdSeen += 1;
            UserProfile.instance.UpdateLevelData(Data);
        }
        FirebaseController.analytics.LogScreenName(ScreenName.boost_freepower.ToString());

    }
    /// <summary>
    /// Records the level's first start, may request an interstitial, marks the level in the crown
    /// tournament, and swaps this screen for gameplay.
    /// </summary>
    private void StartGame()
    {
        LevelData Data = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel);
        if (Data != null)
        {
            // On a level's first start ("0" or empty StartTime), stores the session count and the
            // server time as yyyy-MM-dd HH:mm:ss text.
            if (Data.StartTime == "0" || string.IsNullOrEmpty(Data.StartTime))
            {
                Data.StartSession = SessionManager.Instance.SessionCount;
                Data.StartTime = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
                UserProfile.instance.UpdateLevelData(Data);
            }

            // An interstitial is requested only on the newest level, with the age flag set,
            // internet available, and a high enough unlocked level or a listed level. It then also
            // needs either the interstitial check or enough retries: with inter_ads_retry_count 3,
            // TotalLevelRetry 3 passes (3 > 2) and 2 does not.
            if (UserProfile.CurrentLevel >= UserProfile.LastUnlokedLevel)
            {
                if (Constants.isAgeAbove13)			// Showing interstitial in gameplay
                {
                    if (UserProfile.instance.isInternetAvailable())
                    {
                        if (UserProfile.LastUnlokedLevel >= FirebaseController.remoteConfig.inter_ads_cap_level || FirebaseController.remoteConfig.inter_ads_fix_levels.Contains(UserProfile.CurrentLevel))
                        {
                            if (AdMobController_Interstitial.Instance.isShowInterstitialInLevel() || Data.TotalLevelRetry > FirebaseController.remoteConfig.inter_ads_retry_count - 1)
                            {
                                AdMobController_Interstitial.Instance.RequestInterstitial();
                            }
                        }
                    }
                }
            }
        }

        if (UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel)
        {
            Singleton<CrownTournamentManager>.Instance.SetLevelStatus(UserProfile.CurrentLevel);			// setting level to gameplay.
        }
        ExtentionMethods.OnUIScreenDespawn(gameObject);
        GameController.instance.SpawnUIScreen("GamePlayParent", true, 1.2f);
    }

    /// <summary>
    /// Header and background sprites swapped in by SetPatternForHardLevel for normal and hard
    /// levels.
    /// </summary>
    public Sprite NormalLevelHeaderImg;
    public Sprite HardLevelHeaderImg;

    public Sprite NormalLevelMainPatternImg;
    public Sprite HardLevelMainPatternImg;
}
#endregion
