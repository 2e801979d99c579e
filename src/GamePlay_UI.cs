/*
 * Runs the in-level HUD of a bubble shooter: the score bar and stars, the objective icon, the
 * bottom power buttons (ids 4, 5 and 7) and the meter that grants an "on fire" ball. One instance
 * is kept in the static instance field. OnEnable resets per-level state, unlocks bottom powers
 * from LastUnlokedLevel, starts intializeBoostPower and schedules ResetScore a second later.
 * During play other scripts call UpdateScore, GenerateStreak and UpdateOnFire. UpdateOnFire raises
 * the meter and, when its counter reaches zero, either lights the button or loads the ball itself;
 * resetOnFire then empties the meter and draws the next OnFireId by weighted random choice.
 * Pressing a power loads a "Power" ball and adds a move, and pressing it again undoes both;
 * PowerUsed holds the pending id meanwhile.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using System.Linq;
using System;
using System.Xml.Linq;
using LannoLin.Controllers;



/// <summary>
/// Many fields are static, so other scripts reach them without a reference and their values carry
/// over from one level to the next unless OnEnable, ResetScore or resetOnFire set them again.
/// Nearly every lookup goes through a Transform.Find path, so renaming objects in the scene breaks
/// the matching method at run time.
/// </summary>
public class GamePlay_UI : MonoBehaviour  {


	/// <summary>
	/// Set by Awake to the first instance. Any later copy destroys its own GameObject, so this
	/// keeps pointing at the first one.
	/// </summary>
	public static GamePlay_UI instance;

    /// <summary>
    /// UpdateOnFire only fills the meter while this is true. Generating an on-fire ball clears it,
    /// and Start and OnEnable set it again.
    /// </summary>
    public bool isOnFireUsed = true;
    public string levelType = string.Empty;
    public string levelTypeForRemainingObj = string.Empty;
    /// <summary>
    /// Number of successful fills that complete the meter. Each normal fill adds 1/7 of the bar,
    /// and resetOnFire starts the static counter at this value.
    /// </summary>
    public static int OnFireCount = 7;
    /// <summary>
    /// ResetScore loads this from the first entry of GamePlay.boss2HealthList when that list is not
    /// empty.
    /// </summary>
    public static int Boss2TotalScore = 100;
    /// <summary>
    /// While true, the on-fire buttons ignore presses unless a help overlay is open. OnDisable sets
    /// it to true, and other code must clear it before the meter can be used.
    /// </summary>
    public static bool IsAnyPopCallOrLevelcomplete=true;
    public GameObject FillBarNew;

    /// <summary>
    /// The three meter icons. Only the one that matches OnFireId is shown. The parent of
    /// onFirePower1 is also the root for every OnFireParent lookup in this class.
    /// </summary>
    [SerializeField] GameObject onFirePower1, onFirePower2, onFirePower3;

    /// <summary>
    /// Target value for the meter tween. resetOnFire sets it to 0 and UpdateOnFire raises it; it is
    /// not clamped, so a fan fill can push it past 1.
    /// </summary>
    public float fillAmount;
    /// <summary>
    /// Selects the on-fire variant: 1 to 3 choose the icon, ball sprite, particle name and block
    /// type, and 0 means none has been drawn yet. Being static, it survives into the next level,
    /// and OnEnable shows the meter only when it is non-zero.
    /// </summary>
    public static int OnFireId = 0;
    public GameObject ScoreProgress;
    /// <summary>
    /// The lowest star not yet animated. UpdateScore animates stars from here up to the tier
    /// reached and then moves it past them, so each star plays once; ResetScore puts it back to 1.
    /// </summary>
    private int starCount = 1;
    /// <summary>
    /// Set when the swap power grows the queue to four balls. The queue-shift code then sends the
    /// pushed-back balls to the layout for four slots instead of the one for three.
    /// </summary>
    public bool isMultiSwapUsed = false;
    public bool IsfireGenereateAllow;
    public Text txtObjective, txtObjectiveShow;
    /// <summary>
    /// Counts how many times the meter has completed while on-fire help is pending. UpdateOnFire
    /// uses it to decide on which completion the help appears.
    /// </summary>
    private int OnFireCountForBoostPower = 0;


    /// <summary>
    /// Default star thresholds. ResetScore replaces them from GamePlay.StarsList when that list has
    /// exactly three entries. Star3Score is also the divisor that turns score into bar fill.
    /// </summary>
    float Star1Score = 2000f, Star2Score = 4000f, Star3Score = 15000f;

    /// <summary>
    /// Where the fan effect flies in UpdateOnFire. (0,0) means not set, and the fallback point
    /// (-2.22, -3.75) is used instead. OnfirePowerPositionSet fills it.
    /// </summary>
    public Vector2 OnFireTargetPos = new Vector2(0,0);
    /// <summary>
    /// Set when the blast power (id 7) is loaded. The undo branch clears it only on levels where
    /// that power is not free.
    /// </summary>
    public bool isFromGameplayPower = false;

	public static int OnfireRandomHelpMovecount = 2;

    [SerializeField] Sprite bubble_onfire1, bubble_onfire2, bubble_onfire3, bubble_rainbow, bubble_blast;

    public Image img_objective;
    public Sprite img_objective1, img_objective2, img_objective3, img_objective4, img_objective5, img_objective6, img_objective7, img_objective8, img_objective9, img_objective10,img_objective11;

    /// <summary>
    /// Hard-level objective icons. intializeBoostPower picks one of these by the first objective
    /// slot whose count is above zero.
    /// </summary>
    public Sprite img_objective1_hard, img_objective2_hard, img_objective3_hard, img_objective5_hard, img_objective6_hard, img_objective8_hard, img_objective11_hard;

    /// <summary>
    /// Replacement art for the star bar, banner and objective background, applied by
    /// intializeBoostPower on hard levels.
    /// </summary>
    public Sprite star1_hard, star2_hard, star3_hard,star_bar_hard,banner_hard,obj_bg_hard;

    [SerializeField] Sprite Onfire_Fill_Fireball, Onfire_Fill_Mold, Onfire_Fill_Stripe;
    [SerializeField] Sprite FirePower1, FirePower2, FirePower3 , FirePowerTrans1 , FirePowerTrans2 , FirePowerTrans3;

	Transform button;
	/// <summary>
	/// Counts meter fills in this level. UpdateOnFire uses the first fill to start the intro help,
	/// and GenerateStreak reads it on level 5.
	/// </summary>
	int OnFireFillHelpCount=0;
	/// <summary>
	/// Power id that the InGamePowerPurchase screen reads. OnButtonShopClick sets it before
	/// spawning that screen.
	/// </summary>
	public int powerId;

	/// <summary>
	/// Rescues used in this level. onLevelFailed adds it into the saved level statistics.
	/// </summary>
	[HideInInspector] public int RescueUseCountInLevel = 0;
	/// <summary>
	/// Stars earned so far, raised by UpdateScore as each threshold is crossed.
	/// </summary>
	[HideInInspector] public int starsInLevel = 0;
	/// <summary>
	/// Running score rounded to a whole number. UpdateScore parses it back from the score text on
	/// every call.
	/// </summary>
	[HideInInspector] public int levelScore=0;
	[HideInInspector] public int RemainingObejctives = 0;
	public ObjectiveMode thisLevelObjective;
    [HideInInspector] 
    public bool msgNoInternet = false;

    /// <summary>
    /// Id of the bottom power whose ball is loaded (4 or 7), or 0 when none is. The swap power (5)
    /// never sets it. While it is non-zero, the other loadable power and the shop button do
    /// nothing.
    /// </summary>
    public int PowerUsed;
    /// <summary>
    /// Counts how many times each on-fire type has been drawn in a row. When a counter reaches its
    /// cap, that type's weight becomes 0 for the next draw in resetOnFire. OnEnable sets all three
    /// to zero.
    /// </summary>
    private int onfireCapCounter1;
    private int onfireCapCounter2;
    private int onfireCapCounter3;
    public HelpLevelManager HelpScriptableObject;
    public HelpLevelManagerLevel5 HelpScriptableObjectLevel5;
    public HelpLevelManagerLevel10 HelpScriptableObjectLevel10;
    [SerializeField] Transform Power_Content;
    /// <summary>
    /// Levels on which powers 4, 5 and 7 are free, in that order. Reaching each level also unlocks
    /// that power. OnEnable overwrites any Inspector value with {12, 20, 31}.
    /// </summary>
    public List<int> InfinitePowerFrequency;
    GameObject Score_Parent1, Score_Parent2, Score_Parent3, Score_Parent4;
    public bool isFanObject;
    [SerializeField] Sprite RainbowPower, BombPower, SwapPower;
    /// <summary>
    /// Set to zero in OnEnable and whenever the on-fire button is used.
    /// </summary>
    public int OnfireFillMovesCount;
    public bool isHelpGeneretatedInLevel;
    public bool isHandHelpGenerated;
    /// <summary>
    /// Set by OnEnable just before it calls resetOnFire. resetOnFire then skips its drain animation
    /// and clears the flag.
    /// </summary>
    private bool IsOnfireCalledFromOnEnable;
    [SerializeField] Sprite SwapPowerDisable, SwapPowerEnable, SwapPowerCountDisable, SwapPowerCountEnable;
    public Transform ValentineScorePanel;
    /// <summary>
    /// UpdateScore shows every score popup while this is 5 or less, and only every other popup
    /// above that.
    /// </summary>
    public int currentBubbleGroup;

    /// <summary>
    /// Keeps a single instance. It then copies each HelpLevel from the saved help order into the
    /// help asset entry with the same HelpDesc; entries with no match keep the value from the
    /// asset.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second copy removes its whole GameObject and returns, so the help data below is
            // applied only once.
            Destroy(this.gameObject);
            return;
        }
        if (HelpScriptableObject != null)
        {
            UserProfile.instance.levelSequenceDetails.helpOrderDetails.ForEach(o =>
            {
                if (HelpScriptableObject.lst_HelpDetails.Exists(a => a.HelpDesc == o.HelpDesc))
                {
                    HelpScriptableObject.lst_HelpDetails.Find(a => a.HelpDesc == o.HelpDesc).HelpLevel = o.HelpLevel;
                }
            });
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so the flag is set twice when the object first appears.
    /// </summary>
    private void Start()
    {
        isOnFireUsed = true;
    }

    // when the game resumes and the pause screen is not already open then we show the pause screen 
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus && !Pause.isPauseScreenOpen && GameController.instance.LastScreen_Object == string.Empty && !Constants.withCreator && GameController.instance.PeekScreen().name == "GamePlayParent")
        {
            transform.Find("BottomContent/SettingButton").GetComponent<Pause>().OnPauseButtonPressed();
        }
    }
    // when the game regains focus and the pause screen is not already open then we show the pause screen 
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus && !Pause.isPauseScreenOpen && GameController.instance.LastScreen_Object == string.Empty && !Constants.withCreator && GameController.instance.PeekScreen().name == "GamePlayParent")
        {
            transform.Find("BottomContent/SettingButton").GetComponent<Pause>().OnPauseButtonPressed();
        }
    }

    /// <summary>
    /// Hides the "active" glow on powers 4 and 7 when their enabled state is showing. Power 5 uses
    /// purchase_power_active instead, which this method does not touch.
    /// </summary>
    public void DeactivateBottomPower()
    {
        if (Power_Content.Find("Power_4/Enable").gameObject.activeSelf)
        {
            Power_Content.Find("Power_4/Enable/ingame_power_active").gameObject.SetActive(false);
        }
        if (Power_Content.Find("Power_7/Enable").gameObject.activeSelf)
        {
            Power_Content.Find("Power_7/Enable/ingame_power_active").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows power 5 in full colour when at least four moves remain, the same minimum
    /// OnPowerButtonPressed requires, and greyed out otherwise. Nothing is swapped while the button
    /// is locked, but SetNativeSize runs in every case.
    /// </summary>
    public void SetSwapPowerImage(int MovesCount)
    {
        if (MovesCount >= 4 && Power_Content.Find("Power_5/Enable").gameObject.activeSelf)
        {
            Power_Content.Find("Power_5/Enable/OnfireTop").GetComponent<Image>().sprite = SwapPowerEnable;
            Power_Content.Find("Power_5/Enable/Img-PowerCountBg").GetComponent<Image>().sprite = SwapPowerCountEnable;
            Power_Content.Find("Power_5/Enable/Img-PowerCountBg/txt-PowerCount").GetComponent<Outline>().effectColor = new Color(0.02745098f, 0.254902f, 0.5725491f, 1f);
        }
        else if(Power_Content.Find("Power_5/Enable").gameObject.activeSelf)
        {
            Power_Content.Find("Power_5/Enable/OnfireTop").GetComponent<Image>().sprite = SwapPowerDisable;
            Power_Content.Find("Power_5/Enable/Img-PowerCountBg").GetComponent<Image>().sprite = SwapPowerCountDisable;
            Power_Content.Find("Power_5/Enable/Img-PowerCountBg/txt-PowerCount").GetComponent<Outline>().effectColor = new Color(0.4352941f, 0.4784314f, 0.5372549f, 1f);
        }
        Power_Content.Find("Power_5/Enable/OnfireTop").GetComponent<Image>().SetNativeSize();
        Power_Content.Find("Power_5/Enable/Img-PowerCountBg").GetComponent<Image>().SetNativeSize();
    }

    //On Instantiation of Script need to call following method
    IEnumerator intializeBoostPower()
    {
        yield return new WaitForSeconds(0.1f);

        Color hard_color = default(Color);
        // A level counts as hard when it is in the hard list, or in the hard theme list while a
        // special theme is running. The same test appears twice more below.
        if ((UserProfile.instance.HardLevelDataFromList.Contains(UserProfile.CurrentLevel)) || (SetHardLevelData.instance.HardThemeLevelList.Contains(UserProfile.CurrentLevel) && UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty ))
        {
            // The colour is parsed twice: this first value tints the text outlines, and the second
            // one below is kept in hard_color for the power buttons in the loop.
            ColorUtility.TryParseHtmlString("#8244c3", out hard_color);
           transform.Find("txtObjectiveShow").GetComponent<Outline>().effectColor = hard_color;
            
                // Score_text must carry at least two Outline components; both get the hard colour.
                Outline[] out_list = transform.Find("ScoreProgress/Score_text").GetComponents<Outline>();
                out_list[0].effectColor = hard_color;
                out_list[1].effectColor = hard_color;

            ColorUtility.TryParseHtmlString("#E26CD4", out hard_color);
            transform.Find("topBanner").GetComponent<Image>().sprite = banner_hard;
            transform.Find("txt_bg").GetComponent<Image>().sprite = obj_bg_hard;
            transform.Find("ScoreProgress/mask").GetComponent<Image>().sprite = star_bar_hard;
            transform.Find("ScoreProgress/star_disable_1").GetComponent<Image>().sprite = star1_hard;
            transform.Find("ScoreProgress/star_disable_2").GetComponent<Image>().sprite = star2_hard;
            transform.Find("ScoreProgress/star_disable_3").GetComponent<Image>().sprite = star3_hard;

        
        }
        // Runs for ids 4, 5 and 7; id 6 is skipped.
        for (int id = 4; id <= 7; id++)
        {
			if(id != 6)
			{
            int PowerCount = UserProfile.instance.GetPowerCount(id);

            Power_Content.Find("Power_" + id + "/Enable" + "/Img-PowerCountBg").gameObject.SetActive(true);
            Power_Content.Find("Power_" + id + "/Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").gameObject.SetActive(true);

            Power_Content.Find("Power_" + id + "/Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").GetComponent<Text>().text = PowerCount.ToString();

            // A count of zero hides the count badge and shows the shop button in its place.
            if (PowerCount == 0)
            {
                Power_Content.Find("Power_" + id + "/Enable" + "/Img-PowerCountBg").gameObject.SetActive(false);
                Power_Content.Find("Power_" + id + "/Enable" + "/btn-Shop").gameObject.SetActive(true);
            }
            else
            {
                Power_Content.Find("Power_" + id + "/Enable" + "/btn-Shop").gameObject.SetActive(false);
            }
            if ((UserProfile.instance.HardLevelDataFromList.Contains(UserProfile.CurrentLevel)) || (SetHardLevelData.instance.HardThemeLevelList.Contains(UserProfile.CurrentLevel) && UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty ))
            {
                Power_Content.Find("Power_" + id + "/Enable").GetComponent<Image>().color = hard_color;
            }
			}
        }

        // On a free level this starts UnLockBottompower again, after the loop above has turned the
        // count text back on, so the infinity badge ends up showing.
        if (UserProfile.CurrentLevel == InfinitePowerFrequency[0])
        {
            StartCoroutine("UnLockBottompower", 4); }
        else if (UserProfile.CurrentLevel == InfinitePowerFrequency[1])
            StartCoroutine("UnLockBottompower", 5);
        else if (UserProfile.CurrentLevel == InfinitePowerFrequency[2])
            StartCoroutine("UnLockBottompower", 7);
		// After a further 0.5 s, hard levels choose the objective icon from the first non-zero
		// slot among 1, 2, 4, 5, 7 and 10. For example, [1]=0 and [2]=5 selects
		// img_objective3_hard; if all six are zero, img_objective1_hard is used.
		yield return new WaitForSeconds(0.5f);
       
        if ((UserProfile.instance.HardLevelDataFromList.Contains(UserProfile.CurrentLevel)) || (SetHardLevelData.instance.HardThemeLevelList.Contains(UserProfile.CurrentLevel) && UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty ))
        {
            if (GamePlay.instance.objectivesCountListStatic[1] > 0)
            {
                img_objective.sprite = img_objective2_hard;
            }
            else if (GamePlay.instance.objectivesCountListStatic[2] > 0)
            {
                img_objective.sprite = img_objective3_hard;
            }
            else if (GamePlay.instance.objectivesCountListStatic[4] > 0)
            {
                img_objective.sprite = img_objective5_hard;
            }
            else if (GamePlay.instance.objectivesCountListStatic[5] > 0)
            {
                img_objective.sprite = img_objective6_hard;
            }
            else if (GamePlay.instance.objectivesCountListStatic[7] > 0)
            {
                img_objective.sprite = img_objective8_hard;
            }
            else if (GamePlay.instance.objectivesCountListStatic[10] > 0)
            {
                img_objective.sprite = img_objective11_hard;
            }
            else
                img_objective.sprite = img_objective1_hard;
        }
    }

    /// <summary>
    /// Waits 0.7 s, then plays a "+1" particle on the button and writes the count passed in. The
    /// badge is shown and the shop button hidden whatever that count is.
    /// </summary>
    public IEnumerator ReIntializePowerCount(int ID,int PowerCount1)
    {
        yield return new WaitForSeconds(.7f);
        Transform Particle = ParticleSpawner.ParticlePool.Spawn("plus_one_collect");

         button = transform.Find("BottomContent/PowerContent/PowerContent/Power_" + ID);
        button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(true);

        Particle.SetParent(button);
        // The particle is parented to the button and placed at a fixed offset, (35, -33), inside
        // it.
        Particle.GetComponent<RectTransform>().anchoredPosition = new Vector3(35, -33, 0);
        Particle.gameObject.SetActive(true);

        button.Find("Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").GetComponent<Text>().text = PowerCount1.ToString();
        button.Find("Enable" + "/btn-Shop").gameObject.SetActive(false);

    }

    /// <summary>
    /// Writes the count and hides the shop button right away. Unlike ReIntializePowerCount, it
    /// leaves the badge's visibility unchanged.
    /// </summary>
    public void SetPowerCountAfterSubscription(int ID,int PowerCount)
    {
         button = transform.Find("BottomContent/PowerContent/PowerContent/Power_" + ID);
        button.Find("Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").GetComponent<Text>().text = PowerCount.ToString();
        button.Find("Enable" + "/btn-Shop").gameObject.SetActive(false);

    }

	public void SetThisLevelObjective(ObjectiveMode mode){
		thisLevelObjective=mode;
	}

    /// <summary>
    /// The outer check requires moves left, no on-fire ball loaded, no booster and no visible
    /// aiming line.
    /// </summary>
    public void OnPowerButtonPressed(int Id)
    {
        if (LevelInfo.instance.MovesCount > 0 && GamePlay.instance.transform.Find("Walls/FirePower") == null && !GamePlay.instance.isBooster && DrawLine3.instance!=null && !DrawLine3.instance.linerenderer.gameObject.activeSelf)
        {

            GameObject Power_Enable = transform.Find("BottomContent/PowerContent/PowerContent/Power_" + Id + "/Enable").gameObject;
            // && binds tighter than ||, so this reads as: (button enabled, input allowed, firing
            // allowed, no help open) or (help open and it is this power's tutorial).
            if (Power_Enable.activeSelf && InputController.canInput && GamePlay.isFire && !GamePlay.instance.IsHelpOpen || 
			(GamePlay.instance.IsHelpOpen && ((GamePlay.instance.HelpDescDetail == "RainbowHelp" && Id == 4) || (GamePlay.instance.HelpDescDetail == "BigBlastPower" && Id == 7) || (GamePlay.instance.HelpDescDetail == "Swappower" && Id == 5)))

            )
            {

				button = transform.Find("BottomContent/PowerContent/PowerContent/Power_" + Id);

                // The stored count is read fresh on each press. For powers 4 and 7 the decrements
                // below only change the text, so this value is unchanged until other code saves a
                // new count.
                int PowerCount = UserProfile.instance.GetPowerCount(Id);

                // Passes when the power is stocked or the level is any of the three free levels.
                // Each case checks its own free level again. For example, on level 12 with none of
                // power 7 left, this passes but case 7 opens the shop.
                if (PowerCount > 0 || ((PowerCount <= 0) && ((UserProfile.CurrentLevel == InfinitePowerFrequency[0]) || (UserProfile.CurrentLevel == InfinitePowerFrequency[1]) || (UserProfile.CurrentLevel == InfinitePowerFrequency[2]))))
                {
                    #region SwapPowerPower
                    switch (Id)
                    {
                        // Rainbow power. If no power is loaded, it loads one; if this same power
                        // is loaded, it undoes it; if the other power is loaded, it does nothing.
                        case 4:
                            if (PowerCount > 0 || ((PowerCount <= 0) && UserProfile.CurrentLevel == InfinitePowerFrequency[0]))
                            {
                                if (PowerUsed == 0)
                                {

                                    // Input stays blocked for 0.3 s while the loaded ball is
                                    // built.
                                    InputController.Instance.DisableInputForDelay(0.3f);

                                    SpawnPowerHelp(1);
                                    GamePlay.instance.OnBottomPowerClickMusic();
                                    transform.Find("BottomContent/PowerContent/PowerContent/Power_" + Id + "/Enable/ingame_power_active" ).gameObject.SetActive(true);

                                    // Only when the rainbow tutorial is showing outside special
                                    // themes: the help is rebuilt at step 1.
                                    if (GamePlay.instance.HelpDescDetail == "RainbowHelp" && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
                                    {
                                        GamePlay.instance.DestroyHelp();
                                        StartCoroutine(GamePlay.instance.SpawnHelp(1));
                                    }
                                    PowerUsed = Id;
                                    // Copies the current cannon ball (Ball1) under the same parent
                                    // and names it "Power", the name that other checks in this
                                    // class look for.
                                    GameObject SelectedBall = Instantiate(GamePlay.instance.transform.Find("Walls/Ball1").gameObject, GamePlay.instance.transform.Find("Walls/Ball1").gameObject.transform.parent) as GameObject;
                                    SelectedBall.name = "Power";
                                    // Hides the child sprite. If that child has its own child, it
                                    // is destroyed and the root sprite turned on, so only the
                                    // rainbow art below shows.
                                    SelectedBall.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                                    if (SelectedBall.transform.GetChild(0).childCount > 0)
                                    {
                                        SelectedBall.transform.GetComponent<SpriteRenderer>().enabled = true;
                                        Destroy(SelectedBall.transform.GetChild(0).GetChild(0).gameObject);
                                    }
                                    SelectedBall.GetComponent<SpriteRenderer>().sprite = bubble_rainbow;
                                    SelectedBall.GetComponent<Block>().typeID = 76;

                                    Transform Particle2 = ParticleSpawner.ParticlePool.Spawn("rainbow-power-set");
                                    Particle2.position = SelectedBall.transform.position;

                                    GameObject particle_1 = (GameObject)Instantiate(Resources.Load("GamePlay/set-2/rain-bow"));
                                    particle_1.transform.position = SelectedBall.transform.position;
                                    particle_1.transform.SetParent(SelectedBall.transform.Find("ball_shine"));

                                    particle_1.transform.Find("rainbow_circle").GetComponent<TrailRenderer>().Clear();
                                    particle_1.transform.Find("rainbow_circle (1)").GetComponent<TrailRenderer>().Clear();
                                    // With a help overlay open, the ball goes to sorting order 4
                                    // and its particles to 3; otherwise the ball uses order 2.
                                    if (GamePlay.instance.IsHelpOpen)
                                    {
                                        ParticlesLayerUpdate(particle_1.transform, 3);
                                        SelectedBall.GetComponent<SpriteRenderer>().sortingOrder = 4;
                                    }
                                    else
                                    {
                                        SelectedBall.GetComponent<SpriteRenderer>().sortingOrder = 2;
                                    }

                                    StartCoroutine(BackgroundUpdator.instance.EnablePowerBacklay(1));

                                    //Sound play
                                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.power_generate_sound, 0.0f));
                                    // On the free level the count is left as it is. Otherwise only
                                    // the number on screen drops, and at zero the badge is swapped
                                    // for the shop button.
                                    if (UserProfile.CurrentLevel != InfinitePowerFrequency[0])
                                    {
										
                                        PowerCount--;

                                        button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(true);
                                        button.Find("Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").GetComponent<Text>().text = PowerCount.ToString();
                                        button.Find("Enable" + "/btn-Shop").gameObject.SetActive(false);
                                        if (PowerCount <= 0)
                                        {
                                            button.Find("Enable" + "/btn-Shop").gameObject.SetActive(true);
                                            button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(false);
                                        }
                                        
                                    }

                                    // Adds one move for the power ball; the undo branch and
                                    // OpenShopScreen take it back. The cannon is then dimmed and
                                    // the queued balls hidden.
                                    LevelInfo.instance.MovesCount += 1;
                                    GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;
                                    DisableEnableCannon(0);

                                }
                                else
                                {
                                    // A second press of the loaded power undoes it: the help panel
                                    // and glow are removed, the count is re-read, the move is
                                    // taken back and the cannon restored.
                                    if (PowerUsed == Id)
                                    {
                                        InputController.Instance.DisableInputForDelay(0.3f);

                                        DespawnPowerHelp();
                                        GamePlay.instance.StartGameplayBGAfterPower();

                                        transform.Find("BottomContent/PowerContent/PowerContent/Power_" + Id + "/Enable/ingame_power_active" ).gameObject.SetActive(false);
                                       
                                        if (UserProfile.CurrentLevel != InfinitePowerFrequency[0])
                                        {
                                            PowerCount = UserProfile.instance.GetPowerCount(Id);

                                            // This check runs before the move is taken back, so a
                                            // count of 1 here means no moves will remain; the
                                            // queue is then set to a single ball.
                                            if (LevelInfo.instance.MovesCount == 1)
                                            {

                                                GamePlay.instance.swapableBubble = 1;
                                            }

                                            button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(true);
                                            button.Find("Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").GetComponent<Text>().text = PowerCount.ToString();
                                            button.Find("Enable" + "/btn-Shop").gameObject.SetActive(false);
                                            if (PowerCount <= 0)
                                            {
                                                button.Find("Enable" + "/btn-Shop").gameObject.SetActive(true);
                                            }
                                        }

                                        Transform Particle2 = ParticleSpawner.ParticlePool.Spawn("rainbow-power-set");
                                        // The "Power" ball is only looked up to place the
                                        // particle; this method does not destroy it.
                                        GameObject Ball = GamePlay.instance.transform.Find("Walls/Power").gameObject;
                                        Particle2.position = Ball.transform.position;

                                        LevelInfo.instance.MovesCount -= 1;
                                        GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;


                                        PowerUsed = 0;
                                        BackgroundUpdator.instance.DisablePower(1);
                                        DisableEnableCannon(1);

                                    }
                                }
                            }
                            else
                            {
                                // The power is neither stocked nor free, so OpenShopScreen decides
                                // between undoing and opening the shop.
                                OpenShopScreen(Id);
                            }
                            break;
                        // Blast power. It follows the same load and undo steps as case 4, with
                        // different art and particles and with isFromGameplayPower tracking the
                        // loaded state.
                        case 7:
                            if (PowerCount > 0 || ((PowerCount <= 0) && UserProfile.CurrentLevel == InfinitePowerFrequency[2]))
                            {
                                if (PowerUsed == 0)
                                {
                                    InputController.Instance.DisableInputForDelay(0.3f);

                                    SpawnPowerHelp(2);
                                    transform.Find("BottomContent/PowerContent/PowerContent/Power_" + Id + "/Enable/ingame_power_active" ).gameObject.SetActive(true);
                                    GamePlay.instance.OnBottomPowerClickMusic();


                                    PowerUsed = Id;
                                    GameObject SelectedBall = Instantiate(GamePlay.instance.transform.Find("Walls/Ball1").gameObject, GamePlay.instance.transform.Find("Walls/Ball1").gameObject.transform.parent) as GameObject;
                                    SelectedBall.name = "Power";
                                    SelectedBall.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

                                    if (SelectedBall.transform.GetChild(0).childCount > 0)
                                    {
                                        SelectedBall.transform.GetComponent<SpriteRenderer>().enabled = true;
                                        Destroy(SelectedBall.transform.GetChild(0).GetChild(0).gameObject);
                                    }

                                    SelectedBall.GetComponent<SpriteRenderer>().sprite = bubble_blast;
                                    SelectedBall.GetComponent<Block>().typeID = 77;
                                    if (GamePlay.instance.IsHelpOpen)
                                    {
                                        SelectedBall.GetComponent<SpriteRenderer>().sortingOrder = 4;
                                    }
                                    else
                                    {
                                        SelectedBall.GetComponent<SpriteRenderer>().sortingOrder = 2;
                                    }


                                    // Two pooled particles mark the ball. The second, and the
                                    // loaded prefab below, are parented to ball_shine so they move
                                    // with the ball.
                                    Transform Particle3 = ParticleSpawner.ParticlePool.Spawn("set_Purcahse_mold");
                                    Particle3.position = SelectedBall.transform.position;

                                    Transform Particle1 = ParticleSpawner.ParticlePool.Spawn("bomb-power-cont");
                                    Particle1.position = SelectedBall.transform.position;
                                    Particle1.SetParent(SelectedBall.transform.Find("ball_shine"));

                                    GameObject Particle2 = (GameObject)Instantiate(Resources.Load("GamePlay/purchase_mold"));
                                    Particle2.transform.position = SelectedBall.transform.position;
                                    Particle2.transform.SetParent(SelectedBall.transform.Find("ball_shine"));
                                    

                                    if (GamePlay.instance.IsHelpOpen)
                                    {
                                        ParticlesLayerUpdate(Particle2.transform, 3);
                                    }


									// Only when the blast tutorial is showing outside special
									// themes: the help is rebuilt at step 1.
									if (GamePlay.instance.HelpDescDetail == "BigBlastPower" && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
                                	{
                                    	GamePlay.instance.DestroyHelp();
                                    	StartCoroutine(GamePlay.instance.SpawnHelp(1));
                                	}


                                    StartCoroutine(BackgroundUpdator.instance.EnablePowerBacklay(2));


                                    //Sound play
                                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.power_generate_sound, 0.0f));
                                    // Set on every load, including on the free level, where the
                                    // undo branch below leaves it set.
                                    isFromGameplayPower = true;
                                    if (UserProfile.CurrentLevel != InfinitePowerFrequency[2])
                                    {
                                        PowerCount--;

                                        button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(true);
                                        button.Find("Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").GetComponent<Text>().text = PowerCount.ToString();
                                        button.Find("Enable" + "/btn-Shop").gameObject.SetActive(false);

                                        if (PowerCount <= 0)
                                        {
                                            button.Find("Enable" + "/btn-Shop").gameObject.SetActive(true);
                                            button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(false);
                                        }
                                    }

                                    LevelInfo.instance.MovesCount += 1;
                                    GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;
                                    DisableEnableCannon(0);
                                }
                                else
                                {
                                    if (PowerUsed == Id)
                                    {
                                        InputController.Instance.DisableInputForDelay(0.3f);

                                        DespawnPowerHelp();
                                        GamePlay.instance.StartGameplayBGAfterPower();

                                        transform.Find("BottomContent/PowerContent/PowerContent/Power_" + Id + "/Enable/ingame_power_active" ).gameObject.SetActive(false);

                                        if (UserProfile.CurrentLevel != InfinitePowerFrequency[2])
                                        {
                                            isFromGameplayPower = false;
                                            PowerCount = UserProfile.instance.GetPowerCount(Id);

                                            // This check runs before the move is taken back below;
                                            // a count of 1 here sets the queue to one ball.
                                            if (LevelInfo.instance.MovesCount == 1)
                                            {

                                                GamePlay.instance.swapableBubble = 1;
                                            }

                                            button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(true);
                                            button.Find("Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").GetComponent<Text>().text = PowerCount.ToString();
                                            button.Find("Enable" + "/btn-Shop").gameObject.SetActive(false);


                                            if (PowerCount <= 0)
                                            {
                                                button.Find("Enable" + "/btn-Shop").gameObject.SetActive(true);
                                            }
                                        }

                                        PowerUsed = 0;


                                        GameObject Ball = GamePlay.instance.transform.Find("Walls/Power").gameObject;
                                        Transform Particle2 = ParticleSpawner.ParticlePool.Spawn("set_Purcahse_mold");
                                        Particle2.position = Ball.transform.position;

                                        LevelInfo.instance.MovesCount -= 1;
                                        GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;

                                        BackgroundUpdator.instance.DisablePower(2);
                                        DisableEnableCannon(1);

                                    }
                                }
                            }
                            else
                            {
                                OpenShopScreen(Id);
                            }
                            break;
                        #endregion

                        #region MultibolPower
                        // Swap power. It grows the shot queue to four balls and has no undo
                        // branch.
                        case 5:
                            if (PowerCount > 0 || ((PowerCount <= 0) && UserProfile.CurrentLevel == InfinitePowerFrequency[1]))
                            {
                                // It needs at least four moves and a queue that is not already
                                // four long. A second press fails the swapableBubble check, so
                                // nothing happens.
                                if (GamePlay.instance.swapableBubble != 4 && LevelInfo.instance.MovesCount >= 4 && PowerUsed == 0)
                                {
                                    if (GamePlay.instance.HelpDescDetail == "Swappower" && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
                                    {
                                        GamePlay.instance.DestroyHelp();
                                        StartCoroutine(GamePlay.instance.SpawnHelp(1));
                                    }
                                    transform.Find("BottomContent/PowerContent/PowerContent/Power_" + Id + "/Enable/purchase_power_active" ).gameObject.SetActive(true);
                                    button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(true);

                                    InputController.Instance.DisableInputForDelay(0.3f);
                                    
									GameObject g_ball = null;
                                    // The queue size is set before the loop, so the loop runs for
                                    // i = 3 and 4; the case 5 branch below is not reached from
                                    // here.
                                    GamePlay.instance.swapableBubble = 4;
                                    isMultiSwapUsed = true;

                                    for (int i = 3; i <= GamePlay.instance.swapableBubble; i++)
                                    {
                                        // An existing Ball3 or Ball4 is reused; otherwise a new
                                        // ball prefab is loaded and named.
                                        if (GamePlay.instance.transform.Find("Walls/Ball" + i))
                                        {
                                            g_ball = GamePlay.instance.transform.Find("Walls/Ball" + i).gameObject;
                                        }
                                        else
                                        {
                                            g_ball = (GameObject)Instantiate(Resources.Load("ball"));
                                            g_ball.name = "Ball" + i;
                                        }
                                        switch (i)
                                        {

                                            // Ball3 starts at scale 0, grows past its final size
                                            // to 1.22, then bounces down to 0.75 while moving
                                            // forward in z.
                                            case 3:
                                                g_ball.transform.localPosition = new Vector3(0.27f, -2.64f, -0.3f);
                                                g_ball.transform.localScale = Vector3.zero;
                                                GameObject NewBall = g_ball;
                                                NewBall.transform.DOScale(new Vector3(1.22f, 1.22f, 1), 0.25f).SetDelay(0.2f).OnComplete(() =>
                                                {
                                                    NewBall.transform.DOScale(new Vector3(.75f, .75f, 1), .25f).SetEase(Ease.OutBounce).OnStart(() =>
                                                    {
                                                        NewBall.transform.DOLocalMove(
                                                            new Vector3(0.27f, -2.64f, -0.1f),
                                                            .22f).SetDelay(.04f);
                                                    });
                                                });
                                                break;
                                            // Ball4 grows from 0 to 1 after 0.36 s, then bounces
                                            // down to 0.55, its place as the smallest ball at the
                                            // back of the queue.
                                            case 4:
                                                g_ball.transform.localPosition = new Vector3(-0.075f, -2.707f, -0.2f);
                                                g_ball.transform.localScale = Vector3.zero;
                                                g_ball.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetDelay(0.36f).OnComplete(() =>
                                                {
                                                    g_ball.transform.DOScale(new Vector3(.55f, .55f, 1), .3f).SetEase(Ease.OutBounce);
                                                });
                                                break;
                                            case 5:

                                                g_ball.transform.localScale = Vector3.zero;
                                                g_ball.transform.localPosition = new Vector3(-0.324f, -2.573f, 0f);
                                                g_ball.transform.DOScale(new Vector3(.5f, .5f, 1), .4f);
                                                break;

                                        }

                                        // Each queued ball uses a non-kinematic Rigidbody2D with
                                        // gravity off, like the other balls this class creates.
                                        g_ball.transform.SetParent(GamePlay.instance.transform.Find("Walls"));
                                        g_ball.transform.GetComponent<Rigidbody2D>().isKinematic = false;
                                        g_ball.transform.GetComponent<Rigidbody2D>().gravityScale = 0;
                                    }

                                    if (GamePlay.instance.swapableBubble > 2)
                                    {
                                        // Slides the second cannon, the move counter and Ball2
                                        // sideways to make room for the two new balls.
                                        GameObject.Find("cannon_bg2").transform.DOLocalMove(new Vector3(0.42f, -2.222f, -0.02f), 0.2f);
                                        GameObject.Find("count_bg").transform.DOLocalMove(new Vector3(-0.42f, -2.222f, -0.02f), 0.2f);
                                        GameObject.Find("Ball2").transform.DOLocalMove(new Vector2(0.42f,-2.22f),0.2f);

                                    }

                                    
                                            UserProfile.instance.updatePowerDataInLevelXml("SwapPower", "InGamePowerUsed");


                                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.power_generate_sound, 0.0f));
                                    if (UserProfile.CurrentLevel!=InfinitePowerFrequency[1])
                                    {
                                        transform.Find("BottomContent/PowerContent/PowerContent/Power_" + Id + "/Enable/purchase_power_active").gameObject.SetActive(true);
                                        PowerCount--;
                                        // Unlike powers 4 and 7, the swap power saves its new
                                        // count to the profile right away.
                                        UserProfile.instance.SetPowerCount(Id, PowerCount, true);

                                        button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(true);
                                        button.Find("Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").GetComponent<Text>().text = PowerCount.ToString();
                                        button.Find("Enable" + "/btn-Shop").gameObject.SetActive(false);
                                        if (PowerCount <= 0)
                                        {
                                            button.Find("Enable" + "/btn-Shop").gameObject.SetActive(true);
                                            button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(false);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                OpenShopScreen(Id);
                            }
                            break;
                            #endregion
                    }

                }
                else
                {
                    OpenShopScreen(Id);
                }
            }
        }
    }

    /// <summary>
    /// Pushes every queued ball back one slot and puts a rainbow booster into the cannon as Ball1.
    /// The loop runs from the last ball to the first, so each ball is renamed upward before the
    /// next one down takes its old name. For example, with swapableBubble = 2: Ball2 moves to the
    /// fixed third-slot point and becomes Ball3, then Ball1 moves to Ball2's old position and
    /// becomes Ball2, and the count becomes 3.
    /// </summary>
    public void generateRainbowBooster()
    {
        Vector2 tempPos = Vector2.zero, tempScale = Vector3.zero;
        int tempCounter = 0;
        for (int i = GamePlay.instance.swapableBubble; i >= 1; i--)
        {
            GameObject g_ball = GamePlay.instance.transform.Find("Walls/Ball" + i).gameObject;
            // Only the last ball goes to a fixed point. That point depends on the queue size and
            // on whether the swap power changed the layout.
            if (i == GamePlay.instance.swapableBubble)
            {
                if (GamePlay.instance.swapableBubble == 1)
                {
                    tempPos = GamePlay.instance.transform.Find("Walls/Ball1").transform.position;
                    tempScale = GamePlay.instance.transform.Find("Walls/Ball1").transform.localScale;

                    if (isMultiSwapUsed)
                    {
                        iTween.MoveTo(g_ball, iTween.Hash("x", 0.42f, "y", -2.22f, "time", 0.5f));
                        iTween.ScaleTo(g_ball, iTween.Hash("x", 0.85f, "y", 0.85f, "time", 0.5f));
                    }
                    else
                    {
                        iTween.MoveTo(g_ball, iTween.Hash("x", 0.4f, "y", -2.45f, "time", 0.5f));
                        iTween.ScaleTo(g_ball, iTween.Hash("x", 0.85f, "y", 0.85f, "time", 0.5f));
                    }
                    g_ball.name = "Ball2";
                    tempCounter = GamePlay.instance.swapableBubble + 1;
                }
                else if (GamePlay.instance.swapableBubble == 2)
                {
                    tempPos = GamePlay.instance.transform.Find("Walls/Ball2").transform.position;
                    tempScale = GamePlay.instance.transform.Find("Walls/Ball2").transform.localScale;

                    if (isMultiSwapUsed)
                    {
                        iTween.MoveTo(g_ball, iTween.Hash("x", 0.27f, "y", -2.64f, "time", 0.5f));
                        iTween.ScaleTo(g_ball, iTween.Hash("x", 0.75f, "y", 0.75f, "time", 0.5f));
                    }
                    else
                    {
                        iTween.MoveTo(g_ball, iTween.Hash("x", 0.03f, "y", -2.7f, "time", 0.5f));
                        iTween.ScaleTo(g_ball, iTween.Hash("x", 0.7f, "y", 0.7f, "time", 0.5f));
                    }

                    g_ball.name = "Ball3";
                    tempCounter = GamePlay.instance.swapableBubble + 1;
                }
                else if (GamePlay.instance.swapableBubble == 3)
                {
                    tempPos = GamePlay.instance.transform.Find("Walls/Ball3").transform.position;
                    tempScale = GamePlay.instance.transform.Find("Walls/Ball3").transform.localScale;

                    iTween.MoveTo(g_ball, iTween.Hash("x", -0.075f, "y", -2.707f, "time", 0.5f));
                    iTween.ScaleTo(g_ball, iTween.Hash("x", .55f, "y", .55f, "time", 0.5f));
                    g_ball.name = "Ball4";
                    tempCounter = GamePlay.instance.swapableBubble + 1;
                }
                else
                {
                    g_ball.name = "dummy";
                    g_ball.SetActive(false);
                    tempPos = GamePlay.instance.transform.Find("Walls/dummy").transform.position;
                    tempScale = GamePlay.instance.transform.Find("Walls/dummy").transform.localScale;
                }
            }
            else
            {

                // Every other ball takes the position and scale that the ball behind it had before
                // it moved.
                g_ball.name = "Ball" + (i + 1);
                Vector2 newPos = g_ball.transform.position;
                Vector2 newScale = g_ball.transform.localScale;

                iTween.MoveTo(g_ball, iTween.Hash("x", tempPos.x, "y", tempPos.y, "time", 0.5f));
                iTween.ScaleTo(g_ball, iTween.Hash("x", tempScale.x, "y", tempScale.y, "time", 0.5f));

                tempPos = newPos;
                tempScale = newScale;
            }
        }

        if (tempCounter != 0)
        {
            GamePlay.instance.swapableBubble = tempCounter;
        }

        GameObject Ball = (GameObject)Instantiate(Resources.Load("ball"));
        Ball.transform.SetParent(GamePlay.instance.transform.Find("Walls/Ball2").gameObject.transform.parent);
        // (0, -1.85) in local space is the cannon point that every new loaded ball in this class
        // uses.
        Ball.transform.localPosition = new Vector2(0, -1.85f);
        Ball.transform.localScale = new Vector3(1f, 1f, 1f);

        Ball.name = "Ball1";

        Ball.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        Ball.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_rainbow_booster;
        // Block type 75 marks this ball. The rainbow art replaces the child sprite, which is
        // hidden.
        Ball.GetComponent<Block>().typeID = 75;

        Transform Particle2 = ParticleSpawner.ParticlePool.Spawn("rainbow-power-set");
        Particle2.position = Ball.transform.position;

        Transform Particle= ParticleSpawner.ParticlePool.Spawn("rainbow-boost");
        Particle.SetParent(Ball.transform);
        Particle.transform.localPosition = Vector2.zero;

        StartCoroutine(BackgroundUpdator.instance.EnablePowerBacklay(1));

        Ball.transform.SetAsFirstSibling();
        Ball.transform.GetComponent<Rigidbody2D>().isKinematic = false;
        Ball.transform.GetComponent<Rigidbody2D>().gravityScale = 0;
        //Sound play
        StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.power_generate_sound, 0.0f));


        // Adds one move for the booster shot, as the power loads do.
        LevelInfo.instance.MovesCount += 1;
        GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;

    }


    //For opening shop screen on bottom power click when power count is finished
    void OpenShopScreen(int Id)
    {
        if (PowerUsed != 0)
        {
            if (Id == PowerUsed)
            {
                int PowerCount = UserProfile.instance.GetPowerCount(Id);
                PowerCount += 1;
                PowerUsed = 0;

                button.Find("Enable" + "/Img-PowerCountBg").gameObject.SetActive(true);
                button.Find("Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").GetComponent<Text>().text = PowerCount.ToString();
                button.Find("Enable" + "/btn-Shop").gameObject.SetActive(false);
                if (PowerCount <= 0)
                {
                    button.Find("Enable" + "/btn-Shop").gameObject.SetActive(true);
                }

                if (Id == 4)
                {


                    BackgroundUpdator.instance.DisablePower(1);
                    DisableEnableCannon(1);

                    LevelInfo.instance.MovesCount -= 1;
                    GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;
                    // This check runs after the move has been taken back, unlike the undo branches
                    // in OnPowerButtonPressed, which check before.
                    if (LevelInfo.instance.MovesCount == 1)
                    {

                        GamePlay.instance.swapableBubble = 1;

                    }
                }
                else if (Id == 7)
                {

                    BackgroundUpdator.instance.DisablePower(2);

                    DisableEnableCannon(1);

                    LevelInfo.instance.MovesCount -= 1;
                    GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;
                    if (LevelInfo.instance.MovesCount == 1)
                    {

                        GamePlay.instance.swapableBubble = 1;

                    }
                }
            }
        }
        else
        {
            OnButtonShopClick(Id);
        }
    }
    /// <summary>
    /// Unsubscribes from the screen-status event. It plays the tween with id "1" on the power and
    /// settings panels, clears the last screen, and sets IsAnyPopCallOrLevelcomplete so the on-fire
    /// button stays inactive until it is cleared again.
    /// </summary>
    void OnDisable()
    {
        GameController.GameplayScreenStatusUpdateEvent -= new Action<bool, string>(GameController_GameplayScreenStatusUpdateEvent);
        transform.Find("BottomContent/PowerContent").GetComponent<DOTweenAnimation>().DORestartById("1");
        transform.Find("BottomContent/SettingButton/btn-MainSetting").GetComponent<DOTweenAnimation>().DORestartById("1");
        GameController.instance.LastScreen_Object = string.Empty;
        transform.Find("BottomContent/PauseScreen/Main-Content/LevelBanner").gameObject.SetActive(false);
		IsAnyPopCallOrLevelcomplete=true;
    }

    /// <summary>
    /// Resets the meter with a 0.01 s delay. Because the delay is above zero, resetOnFire also
    /// draws a new OnFireId.
    /// </summary>
    public void resetOnFireAfterUse()
    {
        StartCoroutine(resetOnFire(0.01f, true));
        GirlAnimationGameplayNew.instance.OnfireAnimStop();
    }

    /// <summary>
    /// Parses the XML from the app's bundled resources, saves it under xmlName in persistent
    /// storage, then reads it back from there. The document passed in is replaced, so only the
    /// returned value is meaningful.
    /// </summary>
    public System.Xml.Linq.XDocument CreateXMl(XDocument xdoc, string xmlName, string resourcePath)
    {
        xdoc = XMLParser.ParseXML(resourcePath, XMLParser.FileLocation.ApplicationResource, false, "None");
        XMLParser.SaveXML(xdoc, xmlName, true);
        xdoc = null;
        xdoc = XMLParser.ParseXML(xmlName, XMLParser.FileLocation.PersistantResource, true, "None");
        return xdoc;
    }
   
    /// <summary>
    /// Opens the in-game purchase screen only when it is not already on top, input is allowed,
    /// firing is allowed, and no on-fire or power ball is loaded. The power id is stored first so
    /// the new screen can read it.
    /// </summary>
    public void OnButtonShopClick(int id)
    {
        if (GameController.instance.PeekScreen().name!= "InGamePowerPurchase" && InputController.canInput && GamePlay.instance.transform.Find("Walls/FirePower") == null && GamePlay.isFire && PowerUsed == 0)
        {
			IsInGamePowerOpen = true;
            powerId = id;
            GameController.instance.SpawnUIScreen("InGamePowerPurchase", false, 1.75f); }
    }

	public static bool IsInGamePowerOpen;

    /// <summary>
    /// Generates the on-fire ball without checking the meter fill. isLastMove lets it run even
    /// while firing is off, hides the extra-moves button and uses the last-move builder.
    /// </summary>
    public void OnOnfireButttonClick3D(bool isLastMove = false)
    {
        if (!GamePlay.instance.transform.Find("Walls/Power") && InputController.canInput && Constants.isOnfireClickable && !GamePlay.instance.isBooster && !isFanObject && GamePlay.instance.transform.Find("Walls/Power") == null && GamePlay.instance.transform.Find("Walls/FirePower") == null)
        {
            if ((!IsAnyPopCallOrLevelcomplete && (isLastMove || GamePlay.isFire)) || GamePlay.instance.IsHelpOpen)
            {
                InputController.Instance.DisableInputForDelay(1f);
                
                onFirePower1.transform.parent.Find("OnFireParent").GetComponent<Animator>().SetBool("Indication", false);  
                if (OnFireId != 0)
                    onFirePower1.transform.parent.Find("OnFireParent/onfire_indication_" + OnFireId).gameObject.SetActive(false);
                
                isOnFireUsed = false;

                GirlAnimationGameplayNew.instance.OnfireAnimStart();
                if (isLastMove)
                {
                    transform.Find("BottomContent/ExtraMovesButton").gameObject.SetActive(false);
                    StartCoroutine(GenerateOnfireBallLastMove());
                }
                else
                {
                    StartCoroutine(GenerateOnfireBall());
                }
            }
        }
    }

    /// <summary>
    /// The button handler has three outcomes: a full meter with nothing loaded generates the
    /// on-fire ball; a full meter with an on-fire ball already loaded undoes it; a meter that is
    /// not full offers the instant fill screen.
    /// </summary>
    public void OnOnfireButttonClick(Button button)
    {
        if (!GamePlay.instance.transform.Find("Walls/Power") && InputController.canInput && Constants.isOnfireClickable && !GamePlay.instance.isBooster && !isFanObject && DrawLine3.instance!=null && !DrawLine3.instance.linerenderer.gameObject.activeSelf)
        {
            if (button.transform.Find("img-PowerX").GetComponent<Image>().fillAmount == 1f && GamePlay.instance.transform.Find("Walls/Power") == null && GamePlay.instance.transform.Find("Walls/FirePower") == null)
            {
                // Also requires that no new ball is being generated, unless a help overlay is
                // open.
                if ((!IsAnyPopCallOrLevelcomplete && GamePlay.isFire && !GamePlay.instance.isGenerateNewBall) || GamePlay.instance.IsHelpOpen )
                {
					GamePlay.instance.DestroyHandHelpOnShoot();
					instance.isHelpGeneretatedInLevel = true;
					// Resets the count of completed fills that were not used, which drives the
					// reminder help in UpdateOnFire.
					GameController.OnfireFillCountWithoutUse = 0;
                    InputController.Instance.DisableInputForDelay(1f);
                    
                    onFirePower1.transform.parent.Find("OnFireParent").GetComponent<Animator>().SetBool("Indication", false);
                    if (OnFireId != 0)
                        onFirePower1.transform.parent.Find("onfire_indication").gameObject.SetActive(false);

                   
                    isOnFireUsed = false;
                    OnfireFillMovesCount = 0;
                    GamePlay.instance.DestroyHelp();

                    GirlAnimationGameplayNew.instance.OnfireAnimStart();
                    StartCoroutine(GenerateOnfireBall());

                }
            }
            else
            {
                // The outer check rules out a Power ball, so a full meter reaches here only when a
                // FirePower ball is loaded; the Find below then finds it. The undo needs more than
                // one move left.
                if (button.transform.Find("img-PowerX").GetComponent<Image>().fillAmount == 1f && LevelInfo.instance.MovesCount > 1)
                {

                    GirlAnimationGameplayNew.instance.OnfireAnimStop();
                    InputController.Instance.DisableInputForDelay(1f);
                    
                    onFirePower1.transform.parent.Find("OnFireParent").GetComponent<Animator>().SetBool("Indication", true);
                    // The "ready" indication for the current variant is shown again, so the meter
                    // reads as full once more.
                    onFirePower1.transform.parent.Find("OnFireParent/onfire_indication_" + OnFireId).gameObject.SetActive(true);

                    Transform onfire_cannon = GamePlay.instance.transform.Find("Walls/FirePower");

                    Transform onfire_particle = ParticleSpawner.ParticlePool.Spawn("onfire_set_" + OnFireId);
                    onfire_particle.position = new Vector3(onfire_cannon.position.x, onfire_cannon.position.y, -1f);

                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.onfire_power_rev_sound, 0.0f));
                    Destroy(onfire_cannon.gameObject);

                    // Restores the background that GenerateOnfireBall faded out, then hides that
                    // variant's speed particles.
                    GamePlay.instance.transform.Find("BG/MiddlePanel/MovableBg").GetComponent<SpriteRenderer>().DOFade(1f, 0.3f).OnComplete(() =>
                    {
                        GameObject speed_particle = GamePlay.instance.transform.Find("BG/BackGround/speed_particles_fire" + OnFireId).gameObject;
                        speed_particle.SetActive(false);

                    });

                    // Takes back the move that GenerateOnfireBall added and restores the cannon.
                    LevelInfo.instance.MovesCount--;
                    GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;
                    DisableEnableCannon(1);
                }
                else
                {
                    // Meter not full while firing is allowed: input pauses for 0.7 s and the
                    // InstantOnfire screen opens.
                    if (GamePlay.isFire && button.transform.Find("img-PowerX").GetComponent<Image>().fillAmount < 1f)
                    {
                        InputController.Instance.DisableInputForDelay(0.7f);
                        GameController.instance.SpawnUIScreen("InstantOnfire", false, 1.75f);
                    }
                }
            }

        }
    }

    //Onfire Power
    private IEnumerator GenerateOnfireBall()
    {
        // When on-fire help is showing and the meter has already completed with help, the help is
        // rebuilt at step 1 and the flag cleared.
        if (GamePlay.instance.HelpDescDetail.Contains("FirePower") && IsOnFireGenerated && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            GamePlay.instance.DestroyHelp();
            StartCoroutine(GamePlay.instance.SpawnHelp(1));
            IsOnFireGenerated = false;
        }
        GamePlay.isFire = false;
        isHelpFinished = false;
        DisableEnableCannon(0);
        GamePlay.instance.transform.Find("Walls/swap").GetComponent<BoxCollider2D>().enabled = false;
        GamePlay.isFire = false;
        GameObject First_Ball = (GameObject)Instantiate(Resources.Load("ball"));

        // The name "FirePower" is what the other checks in this class use to detect a loaded
        // on-fire ball.
        First_Ball.name = "FirePower";
        First_Ball.transform.GetComponent<Rigidbody2D>().isKinematic = false;
        First_Ball.transform.GetComponent<Rigidbody2D>().gravityScale = 0;
        First_Ball.transform.SetParent(GamePlay.instance.transform.Find("Walls"));
        First_Ball.transform.localPosition = new Vector2(0, -1.85f);
        First_Ball.transform.SetAsFirstSibling();
        First_Ball.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

        GameObject speed_particle = GamePlay.instance.transform.Find("BG/BackGround/speed_particles_fire" + OnFireId).gameObject;
        speed_particle.SetActive(true);
        Color col = new Color(0f, 0f, 0f);

        // Picks the lower colour of the background shader for this variant. Ids without a case
        // leave it black.
        switch (OnFireId)
        {
            case 1:
                ColorUtility.TryParseHtmlString("#543600DD", out col);
                break;
            case 2:
                ColorUtility.TryParseHtmlString("#46005ADD", out col);
                break;
            case 3:
                ColorUtility.TryParseHtmlString("#001A56DD", out col);
                break;
            case 4:
                ColorUtility.TryParseHtmlString("#3F0145DD", out col);
                break;
        }
        
        speed_particle.transform.Find("black_bg").GetComponent<SpriteRenderer>().material.SetColor("_ColorBot",col);
        GamePlay.instance.transform.Find("BG/MiddlePanel/MovableBg").GetComponent<SpriteRenderer>().DOFade(0f, 0.3f).OnComplete(() => {});

        // Copies the cannon's fire1 effect, places it on the ball's shine child, and below turns
        // on the child named after OnFireId.
        GameObject onfireball = DrawLine3.instance.cannon_bg.transform.Find("fire1").gameObject;
        GameObject clone =  GameObject.Instantiate(onfireball);
        clone.SetActive(true);

        clone.transform.SetParent(First_Ball.transform.Find("ball_shine").transform);
        clone.transform.localPosition = new Vector3(0, 0, -0.5f);

        switch (OnFireId)
        {
            case 1:
                clone.transform.Find("1").gameObject.SetActive(true);
                break;
            case 2:
                clone.transform.Find("2").gameObject.SetActive(true);
                break;
            case 3:
                clone.transform.Find("3").gameObject.SetActive(true);
                break;
        }

        Transform onfire_splash_particle = ParticleSpawner.ParticlePool.Spawn("onfire_set_" + OnFireId);
        onfire_splash_particle.position = new Vector3(clone.transform.position.x, clone.transform.position.y, -1f);
        onfire_splash_particle.SetParent(clone.transform);

        StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.onfire_power_generate_sound, 0.0f));


        // Adds one move for the on-fire shot and lowers the bottom-bubble counter.
        LevelInfo.instance.MovesCount += 1;
        GamePlay.instance.staticBottomBubbleCounter--;
        GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;
        // A count of 1 means there were no moves before the increment; the queued Ball2 is then
        // destroyed.
        if (LevelInfo.instance.MovesCount == 1)
        {

            if (GamePlay.instance.transform.Find("Walls/Ball2"))
            {
                Destroy(GamePlay.instance.transform.Find("Walls/Ball2").gameObject);
            }

        }

        // Sets the ball sprite and block type for the variant. For ids outside 1 to 3, the cloned
        // ball keeps its prefab sprite and type.
        switch (OnFireId)
        {
            case 1:
                First_Ball.GetComponent<SpriteRenderer>().sprite = bubble_onfire1;
                First_Ball.GetComponent<Block>().typeID = 80;
                break;
            case 2:
                First_Ball.GetComponent<SpriteRenderer>().sprite = bubble_onfire2;
                First_Ball.GetComponent<Block>().typeID = 77;
                break;
            case 3:
                First_Ball.GetComponent<SpriteRenderer>().sprite = bubble_onfire3;
                First_Ball.GetComponent<Block>().typeID = 79;
                break;

        }
        setOrder(clone, 2);
        GamePlay.instance.transform.Find("Walls/swap").GetComponent<BoxCollider2D>().enabled = true;
        GamePlay.isFire = true;
        yield return new WaitForSeconds(0);
    }
    //Onfire Power
    private IEnumerator GenerateOnfireBallLastMove()
    {
        GamePlay.instance.transform.Find("Walls/swap").GetComponent<BoxCollider2D>().enabled = false;
        GamePlay.isFire = false;
        GameObject First_Ball = (GameObject)Instantiate(Resources.Load("ball"));

        First_Ball.name = "FirePower";
        First_Ball.transform.GetComponent<Rigidbody2D>().isKinematic = false;
        First_Ball.transform.GetComponent<Rigidbody2D>().gravityScale = 0;
        First_Ball.transform.SetParent(GamePlay.instance.transform.Find("Walls"));
        First_Ball.transform.localPosition = new Vector2(0, -1.85f);
        First_Ball.transform.SetAsFirstSibling();
        First_Ball.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

        GameObject speed_particle = GamePlay.instance.transform.Find("BG/BackGround/speed_particles_fire" + OnFireId).gameObject;
        speed_particle.SetActive(true);
        Color col = new Color(0f, 0f, 0f);
        switch (OnFireId)
        {
            case 1:
                ColorUtility.TryParseHtmlString("#543600DD", out col);
                break;
            case 2:
                ColorUtility.TryParseHtmlString("#46005ADD", out col);
                break;
            case 3:
                ColorUtility.TryParseHtmlString("#001A56DD", out col);
                break;
            case 4:
                ColorUtility.TryParseHtmlString("#3F0145DD", out col);
                break;
        }
        speed_particle.transform.Find("black_bg").GetComponent<SpriteRenderer>().material.SetColor("_ColorBot", col);
        GamePlay.instance.transform.Find("BG/MiddlePanel/MovableBg").GetComponent<SpriteRenderer>().DOFade(0f, 0.3f).OnComplete(() => {
        });

        GameObject onfireball = DrawLine3.instance.cannon_bg.transform.Find("fire1").gameObject;
        GameObject clone = GameObject.Instantiate(onfireball);
        clone.SetActive(true);

        clone.transform.SetParent(First_Ball.transform.Find("ball_shine").transform);
        clone.transform.localPosition = new Vector3(0, 0, -0.5f);

        switch (OnFireId)
        {
            case 1:
                clone.transform.Find("1").gameObject.SetActive(true);
                break;
            case 2:
                clone.transform.Find("2").gameObject.SetActive(true);
                break;
            case 3:
                clone.transform.Find("3").gameObject.SetActive(true);
                break;
        }

        Transform onfire_splash_particle = ParticleSpawner.ParticlePool.Spawn("onfire_set_" + OnFireId);
        onfire_splash_particle.position = new Vector3(clone.transform.position.x, clone.transform.position.y, -1f);
        onfire_splash_particle.SetParent(clone.transform);
        
        StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.onfire_power_generate_sound, 0.0f));


        LevelInfo.instance.MovesCount += 1;
        GamePlay.instance.staticBottomBubbleCounter--;
        GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;
        

        switch (OnFireId)
        {
            case 1:
                First_Ball.GetComponent<SpriteRenderer>().sprite = bubble_onfire1;
                First_Ball.GetComponent<Block>().typeID = 80;
                break;
            case 2:
                First_Ball.GetComponent<SpriteRenderer>().sprite = bubble_onfire2;
                First_Ball.GetComponent<Block>().typeID = 77;
                break;
            case 3:
                First_Ball.GetComponent<SpriteRenderer>().sprite = bubble_onfire3;
                First_Ball.GetComponent<Block>().typeID = 79;
                break;

        }
        setOrder(clone, 2);
        yield return new WaitForSeconds(0);
    }
    /// <summary>
    /// With at most four screens on the stack and no LevelFail screen on top, it opens pause and
    /// returns false; otherwise it does nothing and returns true.
    /// </summary>
    public bool OnBackButton()
    {
        if (GameController.instance.GameWindowStack.Count() <= 4 && GameController.instance.PeekScreen().name!= "LevelFail")
        {
            transform.Find("BottomContent/SettingButton").GetComponent<Pause>().OnPauseButtonPressed();
            return false;
        }
        else
        {
            return true;

        }
    }

    /// <summary>
    /// Resets per-level flags and counters each time the HUD is shown. It points the parent canvas
    /// at the UI camera, sets the free-level list and subscribes to screen-status changes.
    /// </summary>
    void OnEnable()
    {
		isHelpGeneretatedInLevel = false;
		isHandHelpGenerated = false;
        OnFireCountForBoostPower = 0;
		OnFireFillHelpCount =0;
		OnfireFillMovesCount = 0;
        transform.parent.GetComponent<Canvas>().worldCamera = GameController.instance.UICanvas.worldCamera;
        InfinitePowerFrequency = new List<int> { 12, 20, 31 };
        IsOnFireGenerated = false;

        GameController.instance.IsLevelQuitPressed = false;


        GameController.GameplayScreenStatusUpdateEvent += GameController_GameplayScreenStatusUpdateEvent;
        // Each threshold unlocks every power up to it. For example, with LastUnlokedLevel 25,
        // powers 4 and 5 unlock. BottomPowerUnlock only sets object states, so calling it again
        // for 4 changes nothing.
        if (UserProfile.LastUnlokedLevel >= InfinitePowerFrequency[0])
            BottomPowerUnlock(4);
        if (UserProfile.LastUnlokedLevel >= InfinitePowerFrequency[1])
        {
            BottomPowerUnlock(4);
            BottomPowerUnlock(5);
        }
        if (UserProfile.LastUnlokedLevel >= InfinitePowerFrequency[2])
        {
            BottomPowerUnlock(4);
            BottomPowerUnlock(5);
            BottomPowerUnlock(7);
        }

        // On a free level, that power's button shows the infinity badge instead of a count.
        if (UserProfile.CurrentLevel == InfinitePowerFrequency[0])
            StartCoroutine(UnLockBottompower(4));
        else if (UserProfile.CurrentLevel == InfinitePowerFrequency[1])
            StartCoroutine(UnLockBottompower(5));
        else if (UserProfile.CurrentLevel == InfinitePowerFrequency[2])
            StartCoroutine(UnLockBottompower(7));
        PowerUsed = 0;
        isOnFireUsed = true;

        StartCoroutine("intializeBoostPower");
        instance.img_objective.enabled = true;
        txtObjective.enabled = true;
        txtObjectiveShow.enabled = true;
        // The score bar is reset after one second through Invoke, so ResetScore must keep this
        // exact name.
        Invoke("ResetScore", 1f);
        // If an earlier level left an on-fire variant, the meter is shown and reset with zero
        // delay. Zero delay keeps the same variant rather than drawing a new one.
        if (OnFireId != 0)
        {
            transform.Find("BottomContent/PowerContent/PowerContent/TopContent").gameObject.SetActive(true);
            IsOnfireCalledFromOnEnable=true;
            StartCoroutine(resetOnFire(0f, true));
        }
        else
            transform.Find("BottomContent/PowerContent/PowerContent/TopContent").gameObject.SetActive(false);

        onfireCapCounter1 = 0;
        onfireCapCounter2 = 0;
        onfireCapCounter3 = 0;
        // The saved reward list must be non-empty and not "0" before it is applied.
        if (SubscriptionController.Instance.isSubscriptionAvailable && !string.IsNullOrEmpty(PlayerPrefs.GetString("SubscriptionGamePlayRewardCount")) && PlayerPrefs.GetString("SubscriptionGamePlayRewardCount") != "0")
        {
            SetDataOfSubscripionReward();
        }
    }
   

    /// <summary>
    /// Slides the panel to the given anchored Y with a linear ease. The call is logged through the
    /// error channel.
    /// </summary>
    public void ValentineScorePanelAnim(float Value, float Delay = 0f, float Duration = 0.3f)
    {
        Debug.LogError("ValentineScorePanelAnim Called....==" + Value);
        ValentineScorePanel.GetComponent<RectTransform>().DOAnchorPosY(Value, Duration).SetEase(Ease.Linear).SetDelay(Delay);
    }

    /// <summary>
    /// Parses the saved comma-separated power ids, for example "4,7". Powers still locked get their
    /// icon shown and lock hidden. A non-numeric entry makes int.Parse throw.
    /// </summary>
    void SetDataOfSubscripionReward()
    {
        string[] ReminingPowerUsed = PlayerPrefs.GetString("SubscriptionGamePlayRewardCount").Split(',');
        int[] ReminingPowerCount = ReminingPowerUsed.Select(int.Parse).ToArray();
        for (int i = 0; i < ReminingPowerCount.Length; i++)
        {
            if (Power_Content.Find("Power_" + ReminingPowerCount[i] + "/Disable").gameObject.activeSelf)
            {
                Power_Content.Find("Power_" + ReminingPowerCount[i] + "/Disable" + "/img-power").gameObject.SetActive(true);
                Power_Content.Find("Power_" + ReminingPowerCount[i] + "/Disable" + "/Img-LevelLock").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Switches the power to its enabled state showing a numeric count. A count of zero shows the
    /// shop button instead of the badge.
    /// </summary>
    private void BottomPowerUnlock(int Power_Id)
    {
        Power_Content.Find("Power_" + Power_Id + "/Disable").gameObject.SetActive(false);
        Power_Content.Find("Power_" + Power_Id + "/Enable").gameObject.SetActive(true);

        Power_Content.Find("Power_" + Power_Id + "/Enable" + "/Img-PowerCountBg" + "/Img_Infinity").gameObject.SetActive(false);
        Power_Content.Find("Power_" + Power_Id + "/Enable" + "/Img-PowerCountBg" + "/txt-PowerCount").gameObject.SetActive(true);

        if (UserProfile.instance.GetPowerCount(Power_Id) == 0)
        {
            Power_Content.Find("Power_" + Power_Id + "/Enable" + "/btn-Shop").gameObject.SetActive(true);
            Power_Content.Find("Power_" + Power_Id + "/Enable" + "/Img-PowerCountBg").gameObject.SetActive(false);
        }
    }

    public bool isHelpFinished = false;
    public static int counter = 0;
    /// <summary>
    /// After 0.2 s, shows the power enabled with the infinity sign in place of a count, and with
    /// the shop button hidden.
    /// </summary>
    private IEnumerator UnLockBottompower(int UnlockPowerId)
    {
        yield return new WaitForSeconds(0.2f);
		Power_Content.Find("Power_" + UnlockPowerId + "/Enable/btn-Shop" ).gameObject.SetActive(false);
        Power_Content.Find("Power_" + UnlockPowerId + "/Disable" ).gameObject.SetActive(false);
        Power_Content.Find("Power_" + UnlockPowerId + "/Enable" ).gameObject.SetActive(true);
        Power_Content.Find("Power_" + UnlockPowerId + "/Enable" + "/Img-PowerCountBg" ).gameObject.SetActive(true);
        Power_Content.Find("Power_" + UnlockPowerId + "/Enable" + "/Img-PowerCountBg" + "/txt-PowerCount" ).gameObject.SetActive(false);
        Power_Content.Find("Power_" + UnlockPowerId + "/Enable" + "/Img-PowerCountBg" + "/Img_Infinity" ).gameObject.SetActive(true);
    }

    /// <summary>
    /// arg2 is the name of the screen whose status changed. The purchase screen is always treated
    /// as arg1 false, and the listed screens are ignored. Otherwise tween "1" or "0" plays on the
    /// power and settings panels.
    /// </summary>
    public void GameController_GameplayScreenStatusUpdateEvent(bool arg1, string arg2)
    {
        if (arg2 == "InGamePowerPurchase")
        {
            arg1 = false;
        }

        //GamePlay UI POWERS ANIMATION STATUS
        if (arg2 == "LC_Leaderboard" || arg2 == "UserAvatarSelection" || arg2 == "FacebookConnection" || arg2 == "RateUs" || arg2 == "ConnectToFacebook" || arg2 == "Feedback" || arg2 == "MainScreen" || arg2 == "Boost" || arg2 == "GamePlayParent" || arg2 == "EpisodeScreen" || arg2.Equals("LevelTournament_5_Boost") || arg2.Equals("LevelTournament_10_Boost"))
        {
            return;
        }
        else
        {
            if (arg1 == true)
            {
                // y = -33 is where the power panel sits at one end of its tween. These checks stop
                // a tween from replaying when the panel is already at the end it would move to.
                if (transform.Find("BottomContent/PowerContent").GetComponent<RectTransform>().anchoredPosition3D.y == -33)
                {
                    transform.Find("BottomContent/PowerContent").GetComponent<DOTweenAnimation>().DORestartById("1");

                    transform.Find("BottomContent/SettingButton/btn-MainSetting").GetComponent<DOTweenAnimation>().DORestartById("1");
                }
            }
            else
            {
                if (transform.Find("BottomContent/PowerContent").GetComponent<RectTransform>().anchoredPosition3D.y != -33)
                {
                    transform.Find("BottomContent/PowerContent").GetComponent<DOTweenAnimation>().DORestartById("0");
                    transform.Find("BottomContent/SettingButton/btn-MainSetting").GetComponent<DOTweenAnimation>().DORestartById("0");
                }
            }
        }
    }
    /// <summary>
    /// The fan target is 0.8 units above the centre of the meter's parent.
    /// </summary>
    public void OnfirePowerPositionSet()
    {
        instance.OnFireTargetPos = new Vector2(instance.FillBarNew.transform.parent.position.x, instance.FillBarNew.transform.parent.position.y + 0.8f);
    }

    /// <summary>
    /// Waits one second, then hides the episode loading overlay on the UI canvas.
    /// </summary>
    public IEnumerator CloseEpisodeLoading()
    {
        yield return new WaitForSeconds(1);
        GameController.instance.UICanvas.transform.Find("LoadingEpisode").gameObject.SetActive(false);

    }

    /// <summary>
    /// Empties the meter and, on success, picks the next variant. The draw is applied only when
    /// delay is above zero; with zero delay the variant stays and only its streak counter moves.
    /// </summary>
    private IEnumerator resetOnFire(float delay, bool isSuccess)
    {
		// A one-time tutorial: on level 5, with the meter partly filled, it waits for firing to
		// resume and shows help step 3. The PlayerPrefs flag stops it from running again.
		if(FillBarNew.GetComponent<Image>().fillAmount>0 && FillBarNew.GetComponent<Image>().fillAmount!=1 && UserProfile.CurrentLevel == 5 && PlayerPrefs.GetInt("OnfireReset",0)==0)
		{
			yield return new WaitUntil(()=>GamePlay.isFire);
			PlayerPrefs.SetInt("OnfireReset",1);
			StartCoroutine(GamePlay.instance.SpawnHelp(3)); 
		}
		
        yield return new WaitForSeconds(delay);
        {
            if (OnFireId != 0)
                onFirePower1.transform.parent.Find("OnFireParent/onfire_indication_" + OnFireId).gameObject.SetActive(false);

            onFirePower1.transform.parent.Find("OnFireParent").GetComponent<Animator>().SetBool("Indication", false);

        }

        // Stops the looping shake that UpdateOnFire adds on the last fill, and restores the icon's
        // scale.
        switch (OnFireId)
        {
            case 1:
                if (onFirePower1.GetComponent<iTween>() != null)
                {
                    Destroy(onFirePower1.GetComponent<iTween>());
                    onFirePower1.transform.localScale = Vector3.one;
                }
                break;
            case 2:
                if (onFirePower2.GetComponent<iTween>() != null)
                {
                    Destroy(onFirePower2.GetComponent<iTween>());
                    onFirePower2.transform.localScale = Vector3.one;
                }
                break;
            case 3:
                if (onFirePower3.GetComponent<iTween>() != null)
                {
                    Destroy(onFirePower3.GetComponent<iTween>());
                    onFirePower3.transform.localScale = Vector3.one;
                }
                break;

        }
        fillAmount = 0;
        // Starts the countdown again; UpdateOnFire lowers it by one on each fill.
        counter = OnFireCount;


        // fillAmount was just set to 0, so only the OnEnable flag decides this. The fill sprite
        // slides down to y = -47, the same base that sliderAnim uses for an empty bar.
        if (fillAmount == 0 && !IsOnfireCalledFromOnEnable)
        {
            ((RectTransform)onFirePower1.transform.parent.Find("OnFireParent/onfire_fill")).DOAnchorPosY(-47, 1f).SetDelay(0f).OnStart(() =>
            {
                transform.Find("BottomContent/PowerContent/PowerContent/TopContent/img-BgOnfire/OnFireParent/Mask_OnfireFill").gameObject.SetActive(true);
                onFirePower1.transform.parent.Find("OnFireParent/onfire_fill").gameObject.SetActive(true);
                if (!GamePlay.instance.IsHelpOpen)
                {
                    onFirePower1.transform.parent.Find("OnFireParent/btn-Shop").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(33.7f, -29.9f, 0);
                }
                else
                {
                    onFirePower1.transform.parent.Find("OnFireParent/btn-Shop").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(33.7f, -29.9f, 341);
                }
            }).OnComplete(() =>
            {
                onFirePower1.transform.parent.Find("OnFireParent/onfire_fill").gameObject.SetActive(false);
                onFirePower1.transform.parent.Find("OnFireParent/btn-Shop").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(33.7f, -29.9f, 341);
            });

        }
        IsOnfireCalledFromOnEnable = false;
        // Animates the bar from its current value to 0 over one second through sliderAnim.
        iTween.ValueTo(gameObject, iTween.Hash("from", FillBarNew.GetComponent<Image>().fillAmount, "to", fillAmount, "onupdate", "sliderAnim", "time", 1f, "easetype", iTween.EaseType.easeOutQuad, "onupdatetarget", gameObject));

        onFirePower1.SetActive(false);
        onFirePower2.SetActive(false);
        onFirePower3.SetActive(false);

        // Each variant's streak cap is 250 unless OnFireProbList entries 3 to 5 give a positive
        // value.
        int onfireCapLimit1 = 250, onfireCapLimit2 = 250, onfireCapLimit3 = 250;
        if (GamePlay.instance.OnFireProbList[3] > 0)
        {
            onfireCapLimit1 = GamePlay.instance.OnFireProbList[3];
        }
        if (GamePlay.instance.OnFireProbList[4] > 0)
        {
            onfireCapLimit2 = GamePlay.instance.OnFireProbList[4];
        }
        if (GamePlay.instance.OnFireProbList[5] > 0)
        {
            onfireCapLimit3 = GamePlay.instance.OnFireProbList[5];
        }
        if (isSuccess)
        {
            // Weights come from OnFireProbList entries 0 to 2. A variant that has reached its cap
            // gets weight 0.
            var ProbabilityList = new List<float>()
        {
             (onfireCapCounter1 >= onfireCapLimit1)?0: GamePlay.instance.OnFireProbList[0],
             (onfireCapCounter2 >= onfireCapLimit2)?0: GamePlay.instance.OnFireProbList[1],
             (onfireCapCounter3 >=onfireCapLimit3)?0: GamePlay.instance.OnFireProbList[2]
        };

            int selectedIndex = -1;
            if (ProbabilityList.Count > 0)
            {
                // A weighted draw: the first index whose running total is greater than the random
                // value wins. For weights [50, 30, 20], values 0 to 50 choose index 0, 50 to 80
                // index 1, and 80 to 100 index 2. If all weights are 0, or the draw lands exactly
                // on the total, no index matches and selectedIndex stays -1.
                float option = Random.Range(0, ProbabilityList[0] + ProbabilityList[1] + ProbabilityList[2]);
                for (int i = 0; i < ProbabilityList.Count; i++)
                {
                    float currentIndextotal = 0;
                    for (int j = i; j >= 0; j--)
                    {
                        currentIndextotal += ProbabilityList[j];
                    }
                    if (option < currentIndextotal)
                    {
                        selectedIndex = i;
                        break;
                    }
                }
            }
            // The chosen variant's streak counter goes up and the other two reset, so each counter
            // holds the current run of that variant. For example, with a cap of 2, drawing variant
            // 1 twice removes it from the next draw.
            if (selectedIndex != -1 && delay > 0)
            {
                switch (selectedIndex)
                {
                    case 0:
                        OnFireId = 1;
                        onfireCapCounter1++;
                        onfireCapCounter2 = 0;
                        onfireCapCounter3 = 0;
                        break;
                    case 1:
                        OnFireId = 2;
                        onfireCapCounter2++;
                        onfireCapCounter1 = 0;
                        onfireCapCounter3 = 0;
                        break;
                    case 2:
                        OnFireId = 3;
                        onfireCapCounter3++;
                        onfireCapCounter1 = 0;
                        onfireCapCounter2 = 0;
                        break;
                }
            }
            else
            {
                // With no draw applied, the current variant still counts as drawn again.
                switch (OnFireId)
                {
                    case 1:
                        onfireCapCounter1++;
                        onfireCapCounter2 = 0;
                        onfireCapCounter3 = 0;
                        break;

                    case 2:
                        onfireCapCounter2++;
                        onfireCapCounter1 = 0;
                        onfireCapCounter3 = 0;
                        break;

                    case 3:
                        onfireCapCounter3++;
                        onfireCapCounter1 = 0;
                        onfireCapCounter2 = 0;
                        break;
                }
            }

            // Only success swaps the meter art, one second later. A failed reset keeps the current
            // art.
            StartCoroutine(ResetOnFireImage(OnFireId));  
        }
    

        switch (OnFireId)
        {
            case 1:
                onFirePower1.SetActive(true);
                break;
            case 2:
                onFirePower2.SetActive(true);
                break;
            case 3:
                onFirePower3.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// An earlier form of resetOnFire. It runs at once, always applies the draw (-1 keeps the
    /// current variant), and has no tutorial step or drain animation.
    /// </summary>
    private void resetOnFireold()
    {



        if (OnFireId != 0)
            onFirePower1.transform.parent.Find("OnFireParent/onfire_indication_" + OnFireId).gameObject.SetActive(false);

        switch (OnFireId)
        {
            case 1:
                if (onFirePower1.GetComponent<iTween>() != null)
                {
                    Destroy(onFirePower1.GetComponent<iTween>());
                    onFirePower1.transform.localScale = Vector3.one;
                }
                break;
            case 2:
                if (onFirePower2.GetComponent<iTween>() != null)
                {
                    Destroy(onFirePower2.GetComponent<iTween>());
                    onFirePower2.transform.localScale = Vector3.one;
                }
                break;
            case 3:
                if (onFirePower3.GetComponent<iTween>() != null)
                {
                    Destroy(onFirePower3.GetComponent<iTween>());
                    onFirePower3.transform.localScale = Vector3.one;
                }
                break;

        }
        fillAmount = 0;
        counter = OnFireCount;


        iTween.ValueTo(gameObject, iTween.Hash("from", FillBarNew.GetComponent<Image>().fillAmount, "to", fillAmount, "onupdate", "sliderAnim", "time", 1f, "easetype", iTween.EaseType.easeOutQuad, "onupdatetarget", gameObject));

        onFirePower1.SetActive(false);
        onFirePower2.SetActive(false);
        onFirePower3.SetActive(false);

        int onfireCapLimit1 = 250, onfireCapLimit2 = 250, onfireCapLimit3 = 250;
        if (GamePlay.instance.OnFireProbList[3] > 0)
        {
            onfireCapLimit1 = GamePlay.instance.OnFireProbList[3];
        }
        if (GamePlay.instance.OnFireProbList[4] > 0)
        {
            onfireCapLimit2 = GamePlay.instance.OnFireProbList[4];
        }
        if (GamePlay.instance.OnFireProbList[5] > 0)
        {
            onfireCapLimit3 = GamePlay.instance.OnFireProbList[5];
        }
        var ProbabilityList = new List<float>()
        {
             (onfireCapCounter1 >= onfireCapLimit1)?0: GamePlay.instance.OnFireProbList[0],
             (onfireCapCounter2 >= onfireCapLimit2)?0: GamePlay.instance.OnFireProbList[1],
             (onfireCapCounter3 >=onfireCapLimit3)?0: GamePlay.instance.OnFireProbList[2]
        };

        int selectedIndex = -1;
        if (ProbabilityList.Count > 0)
        {
            float option = Random.Range(0, ProbabilityList[0] + ProbabilityList[1] + ProbabilityList[2]);
            for (int i = 0; i < ProbabilityList.Count; i++)
            {
                float currentIndextotal = 0;
                for (int j = i; j >= 0; j--)
                {
                    currentIndextotal += ProbabilityList[j];
                }
                if (option < currentIndextotal)
                {
                    selectedIndex = i;
                    break;
                }
            }
        }
        switch (selectedIndex)
        {
            case 0:
                OnFireId = 1;
                onfireCapCounter1++;
                onfireCapCounter2 = 0;
                onfireCapCounter3 = 0;
                break;
            case 1:
                OnFireId = 2;
                onfireCapCounter2++;
                onfireCapCounter1 = 0;
                onfireCapCounter3 = 0;
                break;
            case 2:
                OnFireId = 3;
                onfireCapCounter3++;
                onfireCapCounter1 = 0;
                onfireCapCounter2 = 0;
                break;
            case -1:
                break;
        }

        StartCoroutine(ResetOnFireImage(OnFireId));



        switch (OnFireId)
        {
            case 1:
                onFirePower1.SetActive(true);
                break;
            case 2:
                onFirePower2.SetActive(true);
                break;
            case 3:
                onFirePower3.SetActive(true);
                break;
        }
    }
    public bool IsOnFireGenerated = false;

    /// <summary>
    /// Called for each fill event. On success it adds a step to the meter; when counter reaches
    /// zero it lights the button in click mode, or otherwise loads the ball itself. On failure it
    /// empties the meter.
    /// </summary>
    public IEnumerator UpdateOnFire(bool isSuccess,bool isInstantOnfire=false)
    {
		      // When no moves remain and this fill completes the meter in automatic mode, a hidden
		      // Ball1 is created first. The queue shift below looks up Walls/Ball1 and needs it to
		      // exist.
		      if (LevelInfo.instance.MovesCount == 0 && counter == 1 && isSuccess && !Constants.isOnfireClickable)
			 {
				GameObject g_ball = (GameObject)Instantiate(Resources.Load("ball"));
				g_ball.name="Ball1";
				g_ball.transform.localPosition = new Vector2(0f, -1.85f);
				g_ball.transform.localScale = new Vector3(1f,1f,1f);

				g_ball.transform.SetParent(GamePlay.instance.transform.Find("Walls"));
				g_ball.transform.GetComponent<Rigidbody2D>().isKinematic = false;
				g_ball.transform.GetComponent<Rigidbody2D>().gravityScale = 0;
                g_ball.transform.GetComponent<SpriteRenderer>().enabled = false;    
                g_ball.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                GamePlay.instance.swapableBubble = 1;

			 }

        if (isSuccess && isOnFireUsed)
        {
            bool isfillUsingFan = false;
            // Instant fill: a fan effect flies in, plays its fill animation and flies out, and
            // counter is set to 1 so this call completes the meter.
            if (isInstantOnfire)
            {
                isfillUsingFan = true;
                isFanObject = true;
                Transform fan_obj = ParticleSpawner.ParticlePool.Spawn("surprise_Onfire");
                Vector2 startPos = new Vector2(-4, 0);
                if (AudioManager.isSoundEnabled)
                {
                    fan_obj.GetComponent<AudioSource>().Play();
                }

                // Random.Range with ints excludes the maximum, so each side is chosen half the
                // time.
                if (Random.Range(0, 2) == 0)
                {
                    startPos = new Vector2(4, 0);

                }
                // For a crown tournament or video reward boost, the fan starts from that screen's
                // power image, and the image is hidden.
                if (GameController.instance.boost_seq_list[0] != null && GameController.instance.boost_seq_list[0].Count >= 1)
                {
                    if (GameController.instance.boost_seq_list[0].boostpowerfrom == BoostPowerFrom.IsFromCrownTournament)
                    {
                        if (GameController.instance.UICanvas.transform.Find("CrownObject/PowerPanel/OnfirePowerPumper/PowerImage"))
                        {
                            startPos = GameController.instance.UICanvas.transform.Find("CrownObject/PowerPanel/OnfirePowerPumper/PowerImage").transform.position;
                            GameController.instance.UICanvas.transform.Find("CrownObject/PowerPanel/OnfirePowerPumper/PowerImage").gameObject.SetActive(false);
                        }
                        else 
                        if (Random.Range(0, 2) == 0)
                        {
                            startPos = new Vector2(4, 0);

                        }
                    }
                    else
                    {
                        if (GameController.instance.boost_seq_list[0].boostpowerfrom == BoostPowerFrom.IsFromWatchVideo)
                        {

                            if (transform.parent.Find("video_gift(Clone)/Boost-Power"))
                            {
                                startPos = transform.parent.Find("video_gift(Clone)/Boost-Power").transform.position;

                                transform.parent.Find("video_gift(Clone)/Boost-Power").gameObject.SetActive(false);
                                transform.parent.Find("video_gift(Clone)/Boost-Power/Content_0").gameObject.SetActive(false);
                               
                            }
                        }
                    }
                }

                fan_obj.transform.position = startPos;
				Vector2 target;
				if(OnFireTargetPos!=new Vector2(0,0))
                	target = OnFireTargetPos;
				else 
					target = new Vector2(-2.22f, -3.75f);
                fan_obj.gameObject.AddComponent<SlerpTestCake>().startAnimation(fan_obj.transform.position, target, 0, 1);
                yield return new WaitForSeconds(0.4f);
                fan_obj.GetComponent<Animator>().SetTrigger("StartFill");

     

                yield return new WaitForSeconds(1f);
                // For those two sources the fan leaves toward a random side instead of returning
                // to where it started.
                if (GameController.instance.boost_seq_list[0] != null && GameController.instance.boost_seq_list[0].Count >= 1)
                {
                    if (GameController.instance.boost_seq_list[0].boostpowerfrom == BoostPowerFrom.IsFromCrownTournament || GameController.instance.boost_seq_list[0].boostpowerfrom == BoostPowerFrom.IsFromWatchVideo)
                    {
                        startPos = new Vector2(-4, 0);
                        if (Random.Range(0, 2) == 0)
                        {
                            startPos = new Vector2(4, 0);

                        }
                    }
                }


                    fan_obj.gameObject.AddComponent<SlerpTestCake>().startAnimation(fan_obj.transform.position, startPos, 1f, 0.8f);

                if (GamePlay.instance.HelpDescDetail == "FirePowerMoldFill_Last" && !FillBarNew.transform.parent.GetComponent<Button>().interactable)
                {
                    FillBarNew.transform.parent.GetComponent<Button>().interactable = true;
                }
                counter = 1;
            }

			// The first fill of the level during the mold intro waits for firing, then shows help
			// step 2. The bar never goes above 1, so the 1.67 limit is always met.
			if(OnFireFillHelpCount == 0 && GamePlay.instance.HelpDescDetail == "FirePowerMoldIntro" && FillBarNew.GetComponent<Image>().fillAmount <= 1.67f)
			{
				yield return new WaitUntil(()=>GamePlay.isFire);
				StartCoroutine(GamePlay.instance.SpawnHelp(2));
			}
			OnFireFillHelpCount ++;

	

            //IF ollowing condition are true then only show help for last  onfire move reminder
            if (GameController.OnfireFillCountWithoutUse >= 3 && LevelInfo.instance.MovesCount > 0 && counter == 1 && !isfillUsingFan && !GamePlay.instance.HelpDescDetail.Contains("FirePower") && PlayerPrefs.GetInt("OnfireReminderGenerated",0)==0 && UserProfile.LastUnlokedLevel <= 16 && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
            {
                yield return new WaitUntil(() => GamePlay.isFire);
                if (instance.transform.Find("BottomContent/PauseScreen").gameObject.activeSelf)
                {
                    Pause.instance.DeactivateSettingPanel();
                }
                GamePlay.instance.transform.Find("BG/MiddlePanel/cannon-animation2/circle-base-count/Cylinder").GetComponent<MeshRenderer>().enabled = false;
                GamePlay.instance.transform.Find("BG/MiddlePanel/cannon-animation2/circle-base-throw/Cylinder (1)").GetComponent<MeshRenderer>().enabled = false;
                GamePlay.isFire = false;
                GamePlay.instance.IsHelpOpen = true;
                instance.transform.Find("BottomContent/PowerContent/PowerContent/TopContent/img-BgOnfire/OnFireParent/onfire_fill").gameObject.SetActive(false);

                GamePlay.instance.LoadHelpPref1("Help_Gameplay");
                
                instance.FillBarNew.transform.parent.GetComponent<Button>().interactable = true;
                if (OnFireId == 1)
                {
               Help_GameplayNormal.Instance.VisiblePopup("FirePowerFireBall");
                }
                else if(OnFireId == 3)
                {
                    Help_GameplayNormal.Instance.VisiblePopup("FirePowerStripe");
                }
                else if(OnFireId == 2)
                {

                   Help_GameplayNormal.Instance.VisiblePopup("FirePowerMold");
                }
                PlayerPrefs.SetInt("OnfireReminderGenerated",1);
                GamePlay.instance.HelpDescDetail = "OnFireHelpReminder_Extra";
                GamePlay.isFire = false;

            }
            // Zero means the meter is now complete.
            counter--;
            if (counter == 0)
            {
                if (Constants.isOnfireClickable)
                {

                    // The first time the meter completes while on-fire help shows, help step 1
                    // starts after 0.4 s. With one boost queued, that happens on the second
                    // completion instead (OnFireCountForBoostPower == 1).
                    if (!IsOnFireGenerated && GamePlay.instance.HelpDescDetail.Contains("FirePower") && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
                    {

                        InputController.Instance.DisableInputForDelay(0.4f);
						yield return new WaitForSeconds(0.4f);
						
						if(GameController.instance.boost_seq_list[0].Count == 1)
						{
							if(OnFireCountForBoostPower == 1)
							{
								StartCoroutine(GamePlay.instance.SpawnHelp(1));
								IsOnFireGenerated = true;
							}
						}
						else if(OnFireCountForBoostPower == 0)
						{
							IsOnFireGenerated = true;
							StartCoroutine(GamePlay.instance.SpawnHelp(1));
						}
						
                        OnFireCountForBoostPower ++;

						if (instance.transform.Find("BottomContent/PauseScreen").gameObject.activeSelf)
                    		{
                        		Pause.instance.OnPauseButtonPressed();
                   			}
                    }
                  
                    onFirePower1.transform.parent.Find("OnFireParent").GetComponent<Animator>().SetBool("Indication", true);
                    onFirePower1.transform.parent.Find("OnFireParent/onfire_indication_" + OnFireId).gameObject.SetActive(true);
                    onFirePower1.transform.parent.Find("OnFireParent/btn-Shop").gameObject.SetActive(false);

                    InputController.Instance.DisableInputForDelay(1.2f);
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.onFireFull_sound, 0.0f));


                    // Each completion in click mode counts as unused until OnOnfireButttonClick
                    // resets it.
                    GameController.OnfireFillCountWithoutUse++;
                }
                else
                yield return new WaitForSeconds(0.4f);
            }
            else
                yield return new WaitForSeconds(0.4f);
            // The fan adds a whole bar, so the meter fills in one step. A normal fill adds 1/7;
            // seven fills take it from 0 to full.
            if(isInstantOnfire)
            {
                fillAmount = fillAmount+1;
            }
            else
            {
                fillAmount += (1.0f / OnFireCount);
            }

            // && binds tighter than ||. Either no blocking help and no ready indication, or an
            // instant fill, shows the fill mask and moves the shop button to z 0; otherwise the
            // button goes to z 341.
            if ((!GamePlay.instance.IsHelpOpen || GamePlay.instance.HelpDescDetail == "FirePowerMoldIntro") && (!onFirePower1.transform.parent.Find("OnFireParent/onfire_indication_" + OnFireId).gameObject.activeSelf)||isInstantOnfire)
            {

                transform.Find("BottomContent/PowerContent/PowerContent/TopContent/img-BgOnfire/OnFireParent/Mask_OnfireFill").gameObject.SetActive(true);
                onFirePower1.transform.parent.Find("OnFireParent/onfire_fill").gameObject.SetActive(true);
                onFirePower1.transform.parent.Find("OnFireParent/btn-Shop").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(33.7f, -29.9f, 0);
            }
            else
            {
                onFirePower1.transform.parent.Find("OnFireParent/btn-Shop").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(33.7f, -29.9f, 341);
            }
            StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.onfire_barfill_sound, 0.0f));
            // Animates the bar to the new target over 0.6 s, then calls
            // AfterOnfireFillParticleAnim.
            iTween.ValueTo(gameObject, iTween.Hash("from", FillBarNew.GetComponent<Image>().fillAmount, "to", fillAmount, "onupdate", "sliderAnim", "time", 0.6f, "easetype", iTween.EaseType.linear, "onupdatetarget", gameObject, "oncomplete", "AfterOnfireFillParticleAnim", "oncompletetarget", gameObject));
            // One fill remains: the icon shakes on a loop until resetOnFire removes the shake.
            if (counter == 1)
            {
                switch (OnFireId)
                {
					
                    case 1:
                        iTween.ShakeScale(onFirePower1, iTween.Hash("x", 0.1f, "y", -0.1f, "time", 0.1f, "looptype", iTween.LoopType.loop));
                        break;
                    case 2:
                        iTween.ShakeScale(onFirePower2, iTween.Hash("x", 0.1f, "y", -0.1f, "time", 0.1f, "looptype", iTween.LoopType.loop));
                        break;
                    case 3:
                        iTween.ShakeScale(onFirePower3, iTween.Hash("x", 0.1f, "y", -0.1f, "time", 0.1f, "looptype", iTween.LoopType.loop));
                        break;

                }
            }

            // Automatic mode: the meter completing loads the on-fire ball directly. Queued balls
            // shift back the same way as in generateRainbowBooster.
            if (counter == 0 && !Constants.isOnfireClickable)
            {

                isOnFireUsed = false;
                
                Vector2 tempPos = Vector2.zero, tempScale = Vector2.zero;
                int tempCounter = 0;
                for (int i = GamePlay.instance.swapableBubble; i >= 1; i--)
                {
                    GameObject g_ball = GamePlay.instance.transform.Find("Walls/Ball" + i).gameObject;
                    if (i == GamePlay.instance.swapableBubble)
                    {
                        if (GamePlay.instance.swapableBubble == 1)
                        {
                            tempPos = GamePlay.instance.transform.Find("Walls/Ball1").transform.position;
                            tempScale = GamePlay.instance.transform.Find("Walls/Ball1").transform.localScale;

                            if (isMultiSwapUsed)
                            {
                                iTween.MoveTo(g_ball, iTween.Hash("x", 0.42f, "y", -2.22f, "time", 0.5f));
                                iTween.ScaleTo(g_ball, iTween.Hash("x", 0.85f, "y", 0.85f, "time", 0.5f));
                            }
                            else
                            {
                                iTween.MoveTo(g_ball, iTween.Hash("x", 0.4f, "y", -2.45f, "time", 0.5f));
                                iTween.ScaleTo(g_ball, iTween.Hash("x", 0.85f, "y", 0.85f, "time", 0.5f));
                            }



                            g_ball.name = "Ball2";
                            tempCounter = GamePlay.instance.swapableBubble + 1;
                        }
                        else if (GamePlay.instance.swapableBubble == 2)
                        {
                            tempPos = GamePlay.instance.transform.Find("Walls/Ball2").transform.position;
                            tempScale = GamePlay.instance.transform.Find("Walls/Ball2").transform.localScale;

                            if (isMultiSwapUsed)
                            {
                                iTween.MoveTo(g_ball, iTween.Hash("x", 0.27f, "y", -2.64f, "time", 0.5f));
                                iTween.ScaleTo(g_ball, iTween.Hash("x", 0.75f, "y", 0.75f, "time", 0.5f));
                            }
                            else
                            {
                                iTween.MoveTo(g_ball, iTween.Hash("x", 0.03f, "y", -2.7f, "time", 0.5f));
                                iTween.ScaleTo(g_ball, iTween.Hash("x", 0.7f, "y", 0.7f, "time", 0.5f));
                            }

                            g_ball.name = "Ball3";
                            tempCounter = GamePlay.instance.swapableBubble + 1;
                        }
                        else if (GamePlay.instance.swapableBubble == 3)
                        {
                            tempPos = GamePlay.instance.transform.Find("Walls/Ball3").transform.position;
                            tempScale = GamePlay.instance.transform.Find("Walls/Ball3").transform.localScale;

                            iTween.MoveTo(g_ball, iTween.Hash("x", -0.075f, "y", -2.707f, "time", 0.5f));
                            iTween.ScaleTo(g_ball, iTween.Hash("x", .55f, "y", .55f, "time", 0.5f));
                            g_ball.name = "Ball4";
                            tempCounter = GamePlay.instance.swapableBubble + 1;
                        }
                        else
                        {
                            g_ball.name = "dummy";
                            g_ball.SetActive(false);
                            tempPos = GamePlay.instance.transform.Find("Walls/dummy").transform.position;
                            tempScale = GamePlay.instance.transform.Find("Walls/dummy").transform.localScale;
                        }
                    }
                    else
                    {
                       
						
                        g_ball.name = "Ball" + (i + 1);
                        Vector2 newPos = g_ball.transform.position;
                        Vector2 newScale = g_ball.transform.localScale;

                        iTween.MoveTo(g_ball, iTween.Hash("x", tempPos.x, "y", tempPos.y, "time", 0.5f));
                        iTween.ScaleTo(g_ball, iTween.Hash("x", tempScale.x, "y", tempScale.y, "time", 0.5f));

                        tempPos = newPos;
                        tempScale = newScale;
                    }
                }

                if (tempCounter != 0)
                {
                    GamePlay.instance.swapableBubble = tempCounter;
                }

                // Gives the 0.5 s queue moves time to finish before the new ball appears.
                yield return new WaitForSeconds(0.6f);


                if (!IsOnFireGenerated && GamePlay.instance.HelpDescDetail == "FirePower" && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
                {
                    StartCoroutine(GamePlay.instance.SpawnHelp(1));
                }

				// When on-fire help or the reminder is open, the coroutine waits until other code
				// sets isHelpFinished.
				if((GamePlay.instance.HelpDescDetail == "FirePower" || GamePlay.instance.HelpDescDetail == "OnFireHelpReminder_Extra" ) && GamePlay.instance.IsHelpOpen)
				{	
					yield return new WaitUntil(() => isHelpFinished);
				}
				
                    isHelpFinished = false;
                
                // resetOnFire waits 2.2 s before drawing, and this coroutine reads OnFireId again
                // about 1.2 s later, after the 0.7 s and 0.5 s waits. The new ball therefore keeps
                // the type that filled the meter.
                StartCoroutine(resetOnFire(2.2f, true));
                GamePlay.instance.transform.Find("Walls/swap").GetComponent<BoxCollider2D>().enabled = false;
                GamePlay.isFire = false;
                GameObject First_Ball = (GameObject)Instantiate(Resources.Load("ball")) as GameObject;

                // Named Ball1, not FirePower, so the FirePower checks elsewhere in this class do
                // not see it. It starts transparent until the effect arrives.
                First_Ball.name = "Ball1";
                First_Ball.GetComponent<SpriteRenderer>().color = Color.clear;
              
                First_Ball.transform.GetComponent<Rigidbody2D>().isKinematic = false;
                First_Ball.transform.GetComponent<Rigidbody2D>().gravityScale = 0;
                First_Ball.transform.SetParent(GamePlay.instance.transform.Find("Walls"));
                First_Ball.transform.localPosition = new Vector2(0, -1.85f);
                First_Ball.transform.SetAsFirstSibling();
                First_Ball.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;



                GameObject onfireball = DrawLine3.instance.cannon_bg.transform.Find("fire" + OnFireId).gameObject;
                GameObject clone = GameObject.Instantiate(onfireball);
                clone.SetActive(true);
                clone.transform.SetParent(First_Ball.transform.Find("ball_shine").transform);
                // The effect starts 0.3 units below the meter; after 0.7 s it moves to the ball
                // and shrinks from 2.5 times its size.
                clone.transform.position = new Vector3(
                        FillBarNew.transform.position.x, FillBarNew.transform.position.y - 0.3f, -0.5f);

                switch (OnFireId)
                {

                    case 1:
                        clone.transform.Find("1").gameObject.SetActive(true);
                        break;
                    case 2:
                        clone.transform.Find("2").gameObject.SetActive(true);
                        break;
                    case 3:
                        clone.transform.Find("3").gameObject.SetActive(true);
                        break;
                }

                Transform onfire_splash_particle = ParticleSpawner.ParticlePool.Spawn("onfire_set_" + OnFireId);
                onfire_splash_particle.position = new Vector3(clone.transform.position.x, clone.transform.position.y, -1f);
                onfire_splash_particle.SetParent(clone.transform);

                setOrder(clone, 3);

                yield return new WaitForSeconds(0.7f);
                iTween.MoveTo(clone, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.5f, "easetype", iTween.EaseType.linear));
                iTween.ScaleFrom(clone, iTween.Hash("x", 2.5f, "y", 2.5f, "z", 2.5f, "time", 0.5f, "easetype", iTween.EaseType.easeInQuint));

                yield return new WaitForSeconds(0.5f);
                StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.onfire_power_generate_sound, 0.0f));

                // Adds one move for the on-fire shot. If there were no moves before, Ball2 is
                // removed.
                LevelInfo.instance.MovesCount += 1;
                GamePlay.instance.staticBottomBubbleCounter--;
                GamePlay.instance.txtMoves.text = "" + LevelInfo.instance.MovesCount;
                if (LevelInfo.instance.MovesCount == 1)
                {
                    if (GamePlay.instance.transform.Find("Walls/Ball2"))
                    {
                        Destroy(GamePlay.instance.transform.Find("Walls/Ball2").gameObject);
                    }

                }
                onfire_splash_particle = ParticleSpawner.ParticlePool.Spawn("onfire_set_" + OnFireId);
                onfire_splash_particle.position = new Vector3(clone.transform.position.x, clone.transform.position.y, -1f);
                onfire_splash_particle.SetParent(clone.transform);
                switch (OnFireId)
                {
                    case 1:
                        First_Ball.GetComponent<SpriteRenderer>().sprite = bubble_onfire1;
                        First_Ball.GetComponent<Block>().typeID = 80;
                        break;
                    case 2:
                        First_Ball.GetComponent<SpriteRenderer>().sprite = bubble_onfire2;
                        First_Ball.GetComponent<Block>().typeID = 77;
                        break;
                    case 3:
                        First_Ball.GetComponent<SpriteRenderer>().sprite = bubble_onfire3;
                        First_Ball.GetComponent<Block>().typeID = 79;
                        break;

                }
                // The effect drops to sorting order 2 once it rests on the ball; it was 3 while in
                // flight.
                setOrder(clone, 2);

              

                GamePlay.instance.transform.Find("Walls/swap").GetComponent<BoxCollider2D>().enabled = true;
                GamePlay.isFire = true;

            }
        }
        else
        {
            // In click mode a full bar stays full. In every other case the meter empties after 0.1
            // s, and since isSuccess is false here, no new variant is drawn.
            if (Constants.isOnfireClickable && FillBarNew.GetComponent<Image>().fillAmount == 100f / 100f)
            {

            }
            else
            {
                StartCoroutine(resetOnFire(.1f, false));
            }
            yield return new WaitForSeconds(0f);
        }

        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// Once the ready indication is showing, the moving fill sprite is hidden.
    /// </summary>
    void AfterOnfireFillParticleAnim()
    {
        if (onFirePower1.transform.parent.Find("OnFireParent/onfire_indication_" + OnFireId).gameObject.activeSelf)
        {
            onFirePower1.transform.parent.Find("OnFireParent/onfire_fill").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Called on each step of the meter tweens with the current value. It updates both bar images
    /// and the fill sprite's height.
    /// </summary>
    void sliderAnim(float newVal)
    {
        FillBarNew.GetComponent<Image>().fillAmount = newVal;
		FillBarNew.transform.parent.Find("img-P").GetComponent<Image>().fillAmount = newVal;
        if(FillBarNew.transform.parent.Find("img-P").GetComponent<Image>().fillAmount == 1)
        {
            // A full bar ends the fan state and lets the on-fire buttons accept presses again.
            isFanObject = false;
        }
        // Turns fill into a sprite offset with two corrections. For example, 0.5 gives 47, so y =
        // 0; 1 gives 94, so y = 47; 0 gives -3, so y = -50. Values above 1, which a fan fill can
        // produce, match neither branch and keep the last offset.
        if (newVal <= 0.5f)
        {
            Value = (((newVal - 0.03f) * 100));
        }
        else if ((newVal > 0.5f) && (newVal <= 1))
        {
            Value = (((newVal - 0.06f) * 100));
        }
        ((RectTransform)onFirePower1.transform.parent.Find("OnFireParent/onfire_fill")).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -47f + Value);
    }

    /// <summary>
    /// The last offset computed by sliderAnim, kept between calls.
    /// </summary>
    private float Value;
    /// <summary>
    /// Shows the power info panel while no help overlay is open. It is built once from the prefab,
    /// with the sprite and text chosen by powerId, and then reused. It slides from y 150 down to 0.
    /// </summary>
    public void SpawnPowerHelp(int powerId)
    {
        GameObject Help = null;
        if (!GamePlay.instance.IsHelpOpen)
        {
            if (!transform.Find("PowerHelp"))
            {
                Help = (GameObject)Instantiate(Resources.Load("Prefabs/Help/PowerHelp"), transform);
                Help.name = "PowerHelp";
                Help.GetComponent<RectTransform>().localScale = Vector3.one;
                Help.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 150, 0);

                switch (powerId)
                {
                    case 1:
                        Help.transform.Find("PowerImage").GetComponent<Image>().sprite = RainbowPower;
                        Help.transform.Find("PowerText").GetComponent<Text>().setTextWithID("txtBubbleSwirlInfo");
                        break;
                    case 2:
                        Help.transform.Find("PowerImage").GetComponent<Image>().sprite = BombPower;
                        Help.transform.Find("PowerText").GetComponent<Text>().setTextWithID("txtUltraBoomInfo");
                        break;
                    case 3:
                        Help.transform.Find("PowerImage").GetComponent<Image>().sprite = SwapPower;
                        Help.transform.Find("PowerText").GetComponent<Text>().setTextWithID("txtSuperSwapperInfo");
                        break;
                }
            }
            else
            {
                // On reuse, any DOTweenAnimation component is removed before the slide below.
                Help = transform.Find("PowerHelp").gameObject;
                if (Help.GetComponent<DOTweenAnimation>())
                {
                    Destroy(Help.GetComponent<DOTweenAnimation>());
                }
            }
            Help.GetComponent<RectTransform>().DOAnchorPosY(0, 0.3f);
        }
    }

    /// <summary>
    /// Slides the panel back up to y 150 and destroys it when the slide ends.
    /// </summary>
    public void DespawnPowerHelp()
    {
        if (transform.Find("PowerHelp"))
        {
            GameObject Help = transform.Find("PowerHelp").gameObject;
            if (Help.GetComponent<DOTweenAnimation>())
            {
                Destroy(Help.GetComponent<DOTweenAnimation>());
            }
            Help.GetComponent<RectTransform>().DOAnchorPosY(150, 0.3f).OnComplete(() => { Destroy(Help); });
        }
    }

    /// <summary>
    /// Sends a trail to the meter icon and shows a streak popup while the meter has room. The
    /// ternary is evaluated first, then compared with OnFireCount. For example, with counter 5 and
    /// OnFireCount 7: 6 &lt; 7 passes, the popup shows 1 and streak2_sound plays.
    /// </summary>
    public void GenerateStreak(Vector3 pos)
    {

        // During the level 5 tutorial, counter - 1 lets the effect appear one step earlier.
        if ((Constants.GameHelp && UserProfile.CurrentLevel == 5 && OnFireFillHelpCount <= 1 ? GamePlay_UI.counter - 1 : GamePlay_UI.counter + 1) < OnFireCount && FillBarNew.GetComponent<Image>().fillAmount != 100f / 100f)
        {

            

            Transform onfireCollectionTrail = ParticleSpawner.ParticlePool.Spawn("onfire_collection_trail");
            onfireCollectionTrail.position = pos;
            onfireCollectionTrail.Find("trail").GetComponent<TrailRenderer>().Clear();
            onfireCollectionTrail.gameObject.AddComponent<SlerpTestCake>().startAnimation(onfireCollectionTrail.position, onFirePower1.transform.position, 0, 0.6f);
            Transform streak = ParticleSpawner.ParticlePool.Spawn("Streak1");
            streak.position = new Vector3(-2.5f, -1, 0);

            streak.GetComponent<Streak1>().startAnim(OnFireCount - (GamePlay_UI.counter + 1));

            GameObject streak_parent = streak.parent.Find("Score_Parent2").gameObject;
            streak.transform.SetParent(streak_parent.transform);
            // Differences 1 to 4 select their own sounds; larger values reuse the first one.
            switch ((OnFireCount - GamePlay_UI.counter))
            {
                case 1:
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.streak_sound, 0.0f));
                    break;
                case 2:
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.streak2_sound, 0.0f));
                    break;
                case 3:
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.streak3_sound, 0.0f));
                    break;
                case 4:
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.streak4_sound, 0.0f));
                    break;
                default:
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.streak_sound, 0.0f));
                    break;
            }
        }



    }


    /// <summary>
    /// Sets the sorting order on the object and its direct children. It goes deeper only under
    /// children that have a ParticleSystem, so sprites two levels down under plain children keep
    /// their order.
    /// </summary>
    void setOrder(GameObject g, int order)
    {

        if (g.transform.GetComponent<ParticleSystem>() != null)
        {
            g.transform.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = order;
        }
        if (g.transform.GetComponent<SpriteRenderer>() != null)
        {
            g.transform.GetComponent<SpriteRenderer>().sortingOrder = order;
        }
        foreach (Transform item in g.transform)
        {

            if (item.GetComponent<ParticleSystem>() != null)
            {
                item.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = order;
                if (item.childCount > 0)
                {
                    setOrder(item.gameObject, order);
                }
            }
            if (item.GetComponent<SpriteRenderer>() != null)
            {
                item.GetComponent<SpriteRenderer>().sortingOrder = order;
            }
        }
    }

    /// <summary>
    /// Shows a "+moves" popup slightly left of pos at a small fixed scale. The popup goes under
    /// Score_Parent4, which is cached after the first lookup.
    /// </summary>
    public void UpdateMoves(float moves, Vector3 pos)
    {
        
            Transform scoreUI = ParticleSpawner.ParticlePool.Spawn("Score_UI");
        scoreUI.transform.position = new Vector2(pos.x - 0.1f, pos.y);
            scoreUI.localScale = new Vector2(0.012f, 0.012f);
        scoreUI.GetChild(0).GetComponent<Text>().text = "+" + moves;
        if (Score_Parent4 == null)
            {
                Score_Parent4 = scoreUI.parent.Find("Score_Parent4").gameObject;
            }
            scoreUI.transform.SetParent(Score_Parent4.transform);

    }

    public int scoreCounter = 0;
    public void UpdateScore(float score, Vector3 pos, int tag = 0)
    {
        // Popups are thinned on large groups: above group 5 only calls with an even count show
        // one; for example, calls 0, 2 and 4. The score is added in every case.
        if (scoreCounter % 2 == 0 || currentBubbleGroup <= 5)
        {
            Transform scoreUI = ParticleSpawner.ParticlePool.Spawn("Score_UI");
            scoreUI.transform.position = (Vector2)pos;
            scoreUI.GetChild(0).GetComponent<Text>().text = "" + score;

            // Tags 0 and 2 both use Score_Parent2. Tag 1 adds up to 0.3 of random vertical offset.
            // Other tags leave the popup under the pool's parent.
            if (tag == 0)
            {
                if (Score_Parent2 == null)
                {
                    Score_Parent2 = scoreUI.parent.Find("Score_Parent2").gameObject;
                }
                scoreUI.transform.SetParent(Score_Parent2.transform);

            }
            if (tag == 1)
            {
                if (Score_Parent1 == null)
                {
                    Score_Parent1 = scoreUI.parent.Find("Score_Parent1").gameObject;
                }
                scoreUI.transform.SetParent(Score_Parent1.transform);
                scoreUI.transform.position = new Vector2(pos.x, pos.y + Random.Range(-0.3f, 0.3f));


            }
            if (tag == 2)
            {
                if (Score_Parent2 == null)
                {
                    Score_Parent2 = scoreUI.parent.Find("Score_Parent2").gameObject;
                }
                scoreUI.transform.SetParent(Score_Parent2.transform);

            }
            if (tag == 3)
            {
                if (Score_Parent3 == null)
                {
                    Score_Parent3 = scoreUI.parent.Find("Score_Parent3").gameObject;
                }
                scoreUI.transform.SetParent(Score_Parent3.transform);

            }
            if (tag == 4)
            {
                if (Score_Parent4 == null)
                {
                    Score_Parent4 = scoreUI.parent.Find("Score_Parent4").gameObject;
                }
                scoreUI.transform.SetParent(Score_Parent4.transform);

            }
        }
        scoreCounter++;

        #region Helper methods for updating score ui

        var txt_ScoreBar = ScoreProgress.transform.Find("Score_text").GetComponent<Text>();
        var fill_Bar = ScoreProgress.transform.Find("front_bar").GetComponent<Image>();
        var starList = new List<GameObject>();
        starList.Add(ScoreProgress.transform.Find("star_disable_1").gameObject);
        starList.Add(ScoreProgress.transform.Find("star_disable_2").gameObject);
        starList.Add(ScoreProgress.transform.Find("star_disable_3").gameObject);

        #endregion

        //updating score text
        var currentScore = int.Parse(txt_ScoreBar.text.Replace(",", string.Empty)) + score;
        txt_ScoreBar.text = "" + currentScore.ToString();
        levelScore = (int)Mathf.Round(currentScore);

        //updating the score bar
        if (currentScore >= Star3Score)
        {
            for (int i = starCount; i <= 3; i++)
            {
                GirlAnimationGameplayNew.instance.starAnim(starList[i - 1]);
            }
           
            starsInLevel = 3;
            starCount = 4;
        }
        else
        {
            if (currentScore >= Star2Score)
            {
                for (int i = starCount; i <= 2; i++)
                {
                    GirlAnimationGameplayNew.instance.starAnim(starList[i - 1]);
                }
                
                starsInLevel = 2;
                starCount = 3;
            }
            else
            {
                if (currentScore >= Star1Score)
                {
                    for (int i = starCount; i <= 1; i++)
                    {
                        GirlAnimationGameplayNew.instance.starAnim(starList[i - 1]);
                    }
                    starsInLevel = 1;
                    starCount = 2;
                }
            }
        }
        // The bar adds score / Star3Score each call, separately from the text. For example, 1500
        // points add 0.1 of the bar; Image clamps the value at 1.
        var percentage = fill_Bar.fillAmount;
        percentage += score / Star3Score;
        fill_Bar.fillAmount = percentage;
    }

    /// <summary>
    /// Runs one second after OnEnable. It clears the score text, bar, star effects and boss health
    /// display, then loads thresholds and boss colours from GamePlay and places the stars.
    /// </summary>
    void ResetScore()
    {
        starCount = 1;
        #region Helper methods for updating score UI

        var txt_ScoreBar = ScoreProgress.transform.Find("Score_text").GetComponent<Text>();
        var fill_Bar = ScoreProgress.transform.Find("front_bar").GetComponent<Image>();
        var star1_Particle = ScoreProgress.transform.Find("star_disable_1").gameObject;
        var star2_Particle = ScoreProgress.transform.Find("star_disable_2").gameObject;
        var star3_Particle = ScoreProgress.transform.Find("star_disable_3").gameObject;
        star3_Particle.transform.GetChild(0).gameObject.SetActive(false);
        star2_Particle.transform.GetChild(0).gameObject.SetActive(false);
        star1_Particle.transform.GetChild(0).gameObject.SetActive(false);

        #endregion
        txt_ScoreBar.text = "0";
        fill_Bar.fillAmount = 0;

        transform.Find("Boss2Health/healthBar").GetComponent<Image>().fillAmount = 1f;
        transform.Find("Boss2Health/healthBar1").GetComponent<Image>().fillAmount = 1f;
        transform.Find("Boss2Health/txtPer").GetComponent<Text>().text = "100%";
        Star1Score = 2000f;
        Star2Score = 4000f;
        Star3Score = 15000f;
        isMultiSwapUsed = false;
        // boss2HealthList entries 8 to 12 mark blue, green, red, violet and yellow. The marked
        // colours fill slots from 1 upward. For example, [9] and [11] positive give slot 1 green
        // and slot 2 violet. Only slots 1 to 3 are turned off above, so at most three of these
        // entries may be positive.
        if (GamePlay.instance.boss2HealthList.Count > 0)
        {
            Boss2TotalScore = (int)GamePlay.instance.boss2HealthList[0];

            int BubbleCount = 0;
			transform.Find("Boss2Health/bubbles/bubble1" ).gameObject.SetActive(false);
			transform.Find("Boss2Health/bubbles/bubble2" ).gameObject.SetActive(false);
			transform.Find("Boss2Health/bubbles/bubble3" ).gameObject.SetActive(false);
			
			transform.Find("Boss2Health/boss_hit_bubble_anim/boss hit objects anin/bubble-sprite_1" ).gameObject.SetActive(false);
			transform.Find("Boss2Health/boss_hit_bubble_anim/boss hit objects anin/bubble-sprite_2" ).gameObject.SetActive(false);
			transform.Find("Boss2Health/boss_hit_bubble_anim/boss hit objects anin/bubble-sprite_3" ).gameObject.SetActive(false);
            List<int> ListBallToBeUsed = new List<int>();
            if (GamePlay.instance.boss2HealthList[8] > 0)
            {
                BubbleCount++;
                ListBallToBeUsed.Add(1);
            }

            if (GamePlay.instance.boss2HealthList[9] > 0)
            {
                BubbleCount++;
                ListBallToBeUsed.Add(2);
            }

            if (GamePlay.instance.boss2HealthList[10] > 0)
            {
                BubbleCount++; ;
                ListBallToBeUsed.Add(3);
            }

            if (GamePlay.instance.boss2HealthList[11] > 0)
            {
                BubbleCount++;
                ListBallToBeUsed.Add(4);
            }

            if (GamePlay.instance.boss2HealthList[12] > 0)
            {
                BubbleCount++;
                ListBallToBeUsed.Add(5);
            }

            for (int i = 1; i <= BubbleCount; i++)
            {
                transform.Find("Boss2Health/bubbles/bubble" + i).gameObject.SetActive(true);
                transform.Find("Boss2Health/boss_hit_bubble_anim/boss hit objects anin/bubble-sprite_" + i).gameObject.SetActive(true);
                //<------update boss health bar image------->
                switch (ListBallToBeUsed[i - 1])
                {
                    case 1:
                        transform.Find("Boss2Health/bubbles/bubble" + i).GetComponent<Image>().sprite = GamePlay.instance.bubble_blue;
                        transform.Find("Boss2Health/bubbles/bubble" + i + "/shine").GetComponent<Image>().sprite = GamePlay.instance.bubble_blue_shine;
                        transform.Find("Boss2Health/boss_hit_bubble_anim/boss hit objects anin/bubble-sprite_" + i).GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_blue_shine;
                        break;
                    case 2:
                        transform.Find("Boss2Health/bubbles/bubble" + i).GetComponent<Image>().sprite = GamePlay.instance.bubble_green;
                        transform.Find("Boss2Health/bubbles/bubble" + i + "/shine").GetComponent<Image>().sprite = GamePlay.instance.bubble_green_shine;
                        transform.Find("Boss2Health/boss_hit_bubble_anim/boss hit objects anin/bubble-sprite_" + i).GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_green_shine;
                        break;
                    case 3:
                        transform.Find("Boss2Health/bubbles/bubble" + i).GetComponent<Image>().sprite = GamePlay.instance.bubble_red;
                        transform.Find("Boss2Health/bubbles/bubble" + i + "/shine").GetComponent<Image>().sprite = GamePlay.instance.bubble_red_shine;
                        transform.Find("Boss2Health/boss_hit_bubble_anim/boss hit objects anin/bubble-sprite_" + i).GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_red_shine;
                        break;
                    case 4:
                        transform.Find("Boss2Health/bubbles/bubble" + i).GetComponent<Image>().sprite = GamePlay.instance.bubble_violet;
                        transform.Find("Boss2Health/bubbles/bubble" + i + "/shine").GetComponent<Image>().sprite = GamePlay.instance.bubble_violet_shine;
                        transform.Find("Boss2Health/boss_hit_bubble_anim/boss hit objects anin/bubble-sprite_" + i).GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_violet_shine;
                        break;
                    case 5:
                        transform.Find("Boss2Health/bubbles/bubble" + i).GetComponent<Image>().sprite = GamePlay.instance.bubble_yellow;
                        transform.Find("Boss2Health/bubbles/bubble" + i + "/shine").GetComponent<Image>().sprite = GamePlay.instance.bubble_yellow_shine;
                        transform.Find("Boss2Health/boss_hit_bubble_anim/boss hit objects anin/bubble-sprite_" + i).GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_yellow_shine;
                        break;
                }
            }
        }
        // For Star Positions on Start
        float Star3X = 110f; //Static Position.
        float Star1X = -110f; // Static Position.

        if (GamePlay.instance.StarsList.Count == 3)
        {
            Star1Score = GamePlay.instance.StarsList[0];
            Star2Score = GamePlay.instance.StarsList[1];
            Star3Score = GamePlay.instance.StarsList[2];

        }

        // Places stars 1 and 2 along the bar by their share of Star3Score, from -110 to 110. For
        // example, 2000 of 15000 is 13.33%, giving x = 220 × 0.1333 - 110 = -80.7; 4000 gives
        // -51.3.
        float Star1P = (Star1Score * 100) / Star3Score;
        float Star2P = (Star2Score * 100) / Star3Score;

        float Star1X_Position = (Star3X - Star1X) * Star1P / 100 + Star1X;
        float Star2X_Position = (Star3X - Star1X) * Star2P / 100 + Star1X;


        star1_Particle.GetComponent<RectTransform>().anchoredPosition = new Vector2(Star1X_Position, -9.5f);
        star2_Particle.GetComponent<RectTransform>().anchoredPosition = new Vector2(Star2X_Position, -9.5f);
        star3_Particle.GetComponent<RectTransform>().anchoredPosition = new Vector2(Star3X, -9.5f);



    }


    /// <summary>
    /// Activates the particle's parent and spawns a copy of the particle at the same spot.
    /// </summary>
    void OnCompleteStar(GameObject star_score_particle)
    {

        star_score_particle.transform.parent.gameObject.SetActive(true);


        GameObject newInstance = Instantiate(star_score_particle);
        newInstance.SetActive(true);
        newInstance.transform.position = star_score_particle.transform.position;
    }


    #region Save Level Data Code

    /// <summary>
    /// Saves the best result: stars are replaced only when not lower, and score only when higher.
    /// The float score is cut to an int before the comparison.
    /// </summary>
    public void AddDataToxml(float Score, int StarCount)
    {
        LevelData ldata = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
        if (ldata.LevelStar <= StarCount)
        {
            ldata.LevelStar = StarCount;
        }
        ldata.LevelNo = UserProfile.CurrentLevel;
        if (ldata.LevelScore < (int)Score)
            ldata.LevelScore = (int)Score;
        UserProfile.instance.UpdateXmlData(ldata, true, UserProfile.instance.GetCurrentRunningSpecialTheme());
    }
    #endregion

    /// <summary>
    /// id 0 dims the cannon parts to 30% opacity and hides queued balls 1 to swapableBubble, each
    /// of which must exist. Any other id restores full opacity and shows the balls that exist.
    /// </summary>
    public void DisableEnableCannon(int id)
    {
        float h, s, v;
        if (id == 0)
        {
            GamePlay.instance.transform.Find("BG/MiddlePanel/cannon-animation2/circle-base").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.3f);
            GamePlay.instance.transform.Find("BG/MiddlePanel/cannon-animation2/circle-base-count").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.3f);
            GamePlay.instance.transform.Find("BG/MiddlePanel/txtMoves").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f, 0.3f);

            GamePlay.instance.transform.Find("BG/MiddlePanel/cannon_bg2").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.3f);

            for (int i = 1; i <= GamePlay.instance.swapableBubble; i++)
            {
                GamePlay.instance.transform.Find("Walls/Ball" + i).gameObject.SetActive(false);
            }
        }
        else
        {
            GamePlay.instance.transform.Find("BG/MiddlePanel/cannon-animation2/circle-base").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);

            // The moves text colour uses the HSV values of the given colour as its red, green and
            // blue channels, with alpha 0.7.
            Color.RGBToHSV(new Color(243f / 255f, 1f, 197f / 255f, 184f / 255f), out h, out s, out v);
            GamePlay.instance.transform.Find("BG/MiddlePanel/txtMoves").GetComponent<TextMesh>().color = new Color(h, s, v, 0.7f);


            GamePlay.instance.transform.Find("BG/MiddlePanel/cannon-animation2/circle-base-count").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);

            GamePlay.instance.transform.Find("BG/MiddlePanel/cannon_bg2").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);

            for (int i = 1; i <= GamePlay.instance.swapableBubble; i++)
            {
                if (GamePlay.instance.transform.Find("Walls/Ball" + i) != null)
                    GamePlay.instance.transform.Find("Walls/Ball" + i).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// After one second, shows the meter's shop button and loads the art for the OnFireId current
    /// at that moment.
    /// </summary>
    IEnumerator ResetOnFireImage(int FireId)
    {
        yield return new WaitForSeconds(1);
         onFirePower1.transform.parent.Find("OnFireParent/btn-Shop").gameObject.SetActive(true);
        switch (OnFireId)
        {
            case 1:
                onFirePower1.transform.parent.Find("OnFireParent/img-PowerX").GetComponent<Image>().sprite = Onfire_Fill_Fireball;
                onFirePower1.transform.parent.Find("OnFireParent/img-P1").GetComponent<Image>().sprite = FirePowerTrans1;
                onFirePower1.transform.parent.Find("OnFireParent/img-P").GetComponent<Image>().sprite = FirePower1;
                break;
            case 2:
                onFirePower1.transform.parent.Find("OnFireParent/img-PowerX").GetComponent<Image>().sprite = Onfire_Fill_Mold;
                onFirePower1.transform.parent.Find("OnFireParent/img-P1").GetComponent<Image>().sprite = FirePowerTrans2;
                onFirePower1.transform.parent.Find("OnFireParent/img-P").GetComponent<Image>().sprite = FirePower2;
                break;
            case 3:
                onFirePower1.transform.parent.Find("OnFireParent/img-PowerX").GetComponent<Image>().sprite = Onfire_Fill_Stripe;
                onFirePower1.transform.parent.Find("OnFireParent/img-P1").GetComponent<Image>().sprite = FirePowerTrans3;
                onFirePower1.transform.parent.Find("OnFireParent/img-P").GetComponent<Image>().sprite = FirePower3;
                break;
        }
    }

    /// <summary>
    /// Only in a running Level_5 tournament: finishing the furthest level marks it done, advances
    /// progress (while below the total) and adds a life. It then leaves for the episode screen
    /// after 1.2 s.
    /// </summary>
    public void OnLevelComplete()
    {
        if (Singleton<TournamentManager>.Instance.IsTournamentLevelRunning && Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
            if (UserProfile.CurrentLevel == UserProfile.Theme_LastUnlokedLevel)
            {
                Singleton<LevelTournamentManager>.Instance.SetLevelStatus(UserProfile.CurrentLevel, true);
                if (Singleton<LevelTournamentManager>.Instance.CurrentLevelProgress < Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.totalLevels)
                {
                    Singleton<LevelTournamentManager>.Instance.CurrentLevelProgress++;
                    UserProfile.SetCurrentLevel(Singleton<LevelTournamentManager>.Instance.CurrentLevelProgress);
                    UserProfile.SetThemeLastUnlokedLevel(Singleton<LevelTournamentManager>.Instance.CurrentLevelProgress);

                    EpisodeScreenManager.instance.EpisodeData._callBoostScreen = true;
                    EpisodeScreenManager.instance.EpisodeData._unlockLevel = true;

                    Singleton<LifeController>.Instance.AddLife(1, false);
                    Singleton<LifeController>.Instance.RefreshTimerData();
                }
            }

            GameObject _go = GameController.instance.PopScreeen();
            InputController.Instance.DisableInputForDelay(1.5f);
            GameController.instance.SpawnUIScreenWithDealy("EpisodeScreen", 1.2f, 0f, true);
            _go.SetActive(false);
        }
    }

    /// <summary>
    /// Outside the Level_5 theme, adds the rescues into the saved statistics. For example, a saved
    /// max of 2 and 3 used now give max 3, add 3 to the total and add 1 multi-rescue. A running
    /// Level_5 tournament then deletes its saved progress.
    /// </summary>
    public void onLevelFailed()
    {
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() != TournamentTypes.Level_5.ToString())
        {
            LevelData currentLevelData = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
            if (currentLevelData != null)
            {
                if (instance.RescueUseCountInLevel > 0)
                {
                    currentLevelData.MaxRescueCount = currentLevelData.MaxRescueCount > instance.RescueUseCountInLevel ? currentLevelData.MaxRescueCount : instance.RescueUseCountInLevel;
                    currentLevelData.TotalRescueCount += instance.RescueUseCountInLevel;
                    if (instance.RescueUseCountInLevel > 1)
                    {
                        currentLevelData.TotalMultiRescueCount++;
                    }
                }
                UserProfile.instance.UpdateLevelData(currentLevelData, true, UserProfile.instance.GetCurrentRunningSpecialTheme());
            }
        }

        if (Singleton<TournamentManager>.Instance.IsTournamentLevelRunning && Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType == TournamentTypes.Level_5)
        {
            UserProfile.instance.DeleteLevelProgress_Tournament(Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType, true);
        }
    }

    /// <summary>
    /// Sets the particle sorting order on the transform, its children and its grandchildren only.
    /// The parameter hides the component's own transform inside this method.
    /// </summary>
    public void ParticlesLayerUpdate(Transform transform, int Layer)
    {
        if (transform.GetComponent<ParticleSystemRenderer>())
        {
            transform.GetComponent<ParticleSystemRenderer>().sortingOrder = Layer;
        }
        foreach (Transform child in transform)
        {
            if (child.GetComponent<ParticleSystemRenderer>())
            {
                child.GetComponent<ParticleSystemRenderer>().sortingOrder = Layer;
            }
            foreach (Transform child1 in child)
            {
                if (child1.GetComponent<ParticleSystemRenderer>())
                {
                    child1.GetComponent<ParticleSystemRenderer>().sortingOrder = Layer;
                }
            }
        }
    }
}
