/*
 * The play loop of a level. GamePlay sits on the gameplay prefab next to LevelInfo; its children
 * are Board (the bubble grid of LevelInfo._BubbleList), Board2 (the physics board), Walls (the
 * cannon bubbles Ball1..Ball5, swap, FirePower/Power shots) and BG (txtMoves and the cannon).
 * LevelInfo reads the level into the lists below and builds the board; GamePlay then loads the
 * cannon (setGamePlay), lets the player aim (DrawLine3) and shoot, and after every landed shot
 * (checkForMatching in GamePlay.Board.cs, then callAfterThrow) counts the move, refills the
 * cannon and decides: all goals reached -> level complete, no moves left -> rescue offer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public partial class GamePlay : MonoBehaviour
{
    public static GamePlay instance;

    /// <summary>True while the player may shoot: off during a shot, popups and animations.</summary>
    public static bool isFire;
    /// <summary>Shots in a row that burst nothing; from 3 on, Ball gives a colour found on screen.</summary>
    public static int RetentionUnSuccessfullMovesCount;

    /// <summary>After every shot, with the colours on screen; ColorClone bubbles take a new one.</summary>
    public static event Action<List<int>> OnColorCloneChanged;
    public static event Action OnPauseScreenAnimation;
    public static event Action OnIntroScreenAnimation;

    #region Board, cannon and level data

    public GameObject Board;
    public GameObject Board2;
    public GameObject bomb_tracker;
    public TextMesh txtMoves;

    /// <summary>How many cannon bubbles (Walls/Ball1..) are loaded: 2 normally, up to 4 with the swap power.</summary>
    public int swapableBubble = 2;

    // Filled by LevelInfo.GetLevelData from the level file.
    public List<bool> objectivesList = new List<bool>();
    public List<int> objectivesCountListStatic = new List<int>();
    /// <summary>Goals still to reach, per objective index; copied from objectivesCountListStatic at the start.</summary>
    public List<int> objectivesCountList = new List<int>();
    public List<BottomBubbleProbablity> bottomBubbleProbablityList = new List<BottomBubbleProbablity>();
    public List<StaticBottomBubbleProbablity> staticBottomBubbleProbablityList = new List<StaticBottomBubbleProbablity>();
    public int staticBottomBubbleCounter = 1;
    public List<int> SpiderProb1List = new List<int>();
    public List<int> SpiderProb2List = new List<int>();
    public List<float> boss2HealthList = new List<float>();
    public List<int> OnFireProbList = new List<int>();
    public List<int> StarsList = new List<int>();
    public List<int> RetentionUnSuccessfullMovesList = new List<int>();

    /// <summary>Points per burst bubble are scoreMultiplier * 5; LevelInfo sets 20 when the level is read.</summary>
    public int scoreMultiplier = 20;
    public int lastShootId;
    public int lastShootIdCounter = 1;
    /// <summary>Fire powers shot in this level (the on-fire tournament score).</summary>
    public int OnFireUseCount;
    public int remainingMovesCount;

    /// <summary>True while the boosters chosen on the Boost screen are being applied.</summary>
    public bool isBooster;
    public bool isGenerateNewBall;
    public bool is3DTouchExecuted;
    public bool IsPauseFrombackbutton;
    public bool isValentineSpecialLevel;
    public bool doShowTournamentRescue = true;

    public string HelpDescDetail = string.Empty;
    public bool IsHelpOpen;

    /// <summary>Board coroutines still running (bursts, drops, generators); the turn ends when it is back to 0.</summary>
    int processcounter;
    int isFireBallPowerAffectCounter;
    int LeafAffectCounter;
    bool lastThrowSuccess;
    bool isFirePowerShot;
    bool lineWasVisible;
    bool touchBeganOnSwap;
    List<Vector3> throwPath = new List<Vector3>();
    float bossHealth;
    const float BallSpeed = 14f;

    #endregion

    #region Sprites and sounds (assigned on the prefab)

    public Sprite bubble_blue, bubble_green, bubble_red, bubble_violet, bubble_yellow;
    public Sprite bubble_blue_shine, bubble_green_shine, bubble_red_shine, bubble_violet_shine, bubble_yellow_shine;
    public Sprite bubble_blue_shine1, bubble_green_shine1, bubble_red_shine1, bubble_violet_shine1, bubble_yellow_shine1;
    public Sprite bubble_clone_blue, bubble_clone_green, bubble_clone_red, bubble_clone_violet, bubble_clone_yellow;
    public Sprite bubble_rainbow_booster;

    public AudioClip bubble_pop_sound, bounce_obj_sound, power_generate_sound, plus_bubble_add_sound, Bubble_Bag_in_sound, Honeycomb_lid;
    public AudioClip onFireFull_sound, onfire_barfill_sound, onfire_power_generate_sound, onfire_power_rev_sound;
    public AudioClip streak_sound, streak2_sound, streak3_sound, streak4_sound, star_collect_sound;
    public AudioClip girl_afraid_sound, girl_happy_sound, girl_kiss_sound, girl_letsgo_sound, girl_levelfail_sound, girl_oops_sound, girl_star_throw_sound, customer_call_sound;
    public AudioClip boss_death_sound, boss_diz_sound, boss_eyebrow_sound, boss_ready_sound, boss_smile_sound, boss_throw2_sound, boss_throw3_sound;
    public AudioClip spider_angry_sound, spider_fall_sound, spider_hit_sound, spider_smile_sound, spider_throw_bubble_sound, spider_throw_web_sound;
    public AudioClip story_bg_sound, story_boss_angry_sound, story_boss_whoosh_sound, story_cake_merge_sound, story_cake_merge2_sound, story_pipe_sound;

    #endregion

    #region Unity callbacks

    void Awake()
    {
        instance = this;
        if (Board == null)
        {
            Board = transform.Find("Board").gameObject;
        }
        if (Board2 == null && transform.Find("Board2") != null)
        {
            Board2 = transform.Find("Board2").gameObject;
        }
        if (txtMoves == null)
        {
            txtMoves = transform.Find("BG/MiddlePanel/txtMoves").GetComponent<TextMesh>();
        }
    }

    void Start()
    {
        isFire = false;
        IsLevelComplete = false;
        RetentionUnSuccessfullMovesCount = 0;
        OnFireUseCount = 0;
        StartCoroutine(StartLevel());
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Update()
    {
        // The pause panel opened by the back key skips the button tap.
        IsPauseFrombackbutton = Input.GetKeyDown(KeyCode.Escape);
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                touchBeganOnSwap = false;
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector2.zero, 10);
                if (hit.collider != null && hit.collider.name == "swap")
                {
                    touchBeganOnSwap = true;
                }
            }
            // A hard press fires the on-fire power when 3D touch is on.
            if (!is3DTouchExecuted && Input.touchPressureSupported && AudioManager.is3DTouchEnabled && touch.maximumPossiblePressure > 0 && touch.pressure >= touch.maximumPossiblePressure * 0.75f)
            {
                is3DTouchExecuted = true;
                GamePlay_UI.instance.OnOnfireButttonClick3D();
            }
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                if (isFire && InputController.canInput && lineWasVisible && !DrawLine3.instance.belowLimit)
                {
                    ThrowBall();
                }
                else if (isFire && InputController.canInput && touchBeganOnSwap)
                {
                    SwapBalls();
                }
                touchBeganOnSwap = false;
            }
        }
        if (Input.touchCount == 0)
        {
            is3DTouchExecuted = false;
        }
    }

    void LateUpdate()
    {
        // The aiming line is read a frame late: DrawLine3 hides it in the same frame the finger lifts.
        lineWasVisible = DrawLine3.instance.linerenderer.gameObject.activeSelf;
    }

    #endregion

    #region Level start

    IEnumerator StartLevel()
    {
        // The per-level board's scores of the players ahead on this level, for the level complete screen.
        if (Singleton<LeaderBoardManager_LC>.Instance.isLeaderboardEneabled && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            Singleton<LeaderBoardManager_LC>.Instance.GetLevelDetailsOnlevelStart(UserProfile.CurrentLevel);
        }
        // LevelInfo reads the level half a second after it starts and builds the board in the same call.
        yield return new WaitUntil(() => objectivesCountListStatic.Count > 0);
        yield return null;

        objectivesCountList = new List<int>(objectivesCountListStatic);
        // A level takes a life as it starts; the level complete screen gives it back.
        Singleton<LifeController>.Instance.ReduceLife(1);
        Singleton<SessionManager>.Instance.UpdatePayedLevelsCount();
        if (boss2HealthList.Count > 0)
        {
            bossHealth = boss2HealthList[0];
        }
        isValentineSpecialLevel = UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && objectivesCountListStatic[2] > 0
            && Singleton<ValentineTournamentController>.Instance.IsValentineTournamentRunning;
        RetentionUnSuccessfullMovesList.Clear();

        if (objectivesList[0])
        {
            // The top-row goal is the number of bubbles the level starts with in row 0.
            objectivesCountListStatic[0] = LevelInfo.instance._BubbleList[0].Count(b => b._Bubble != null);
        }
        swapableBubble = 2;
        setGamePlay();
        UpdateObjectives();
        ShowObjectives();

        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && Constants.GameHelp && GamePlay_UI.instance.HelpScriptableObject != null)
        {
            HelpDetails help = GamePlay_UI.instance.HelpScriptableObject.lst_HelpDetails.Find(h => h.HelpLevel == UserProfile.CurrentLevel);
            if (help != null)
            {
                HelpDescDetail = help.HelpDesc;
                StartCoroutine(SpawnHelp(0));
            }
        }
        StartCoroutine(ApplyBoosters());
    }

    /// <summary>
    /// Loads the cannon for play: the moves text, the cannon bubbles up to swapableBubble, and
    /// shooting on. Used at the start and to go on after a rescue or a spin reward.
    /// </summary>
    public void setGamePlay()
    {
        txtMoves.text = "" + LevelInfo.instance.MovesCount;
        PlusMovesBubbles();
        GamePlay_UI.IsAnyPopCallOrLevelcomplete = false;
        IsLevelComplete = false;
        isFire = true;
    }

    /// <summary>Shows the level's goals on the intro panel (Pause listens) and starts the girl's order animation.</summary>
    public IEnumerator StartOnIntroScreenAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (OnIntroScreenAnimation != null)
        {
            OnIntroScreenAnimation();
        }
        GirlAnimationGameplayNew.instance.OnLevelStartTakeOrderAnimation();
        if (objectivesList[3] || objectivesList[10])
        {
            BossAnimationVillan.instance.OnLevelStartAnimation();
        }
        yield return new WaitForSeconds(2.5f);
        GirlAnimationGameplayNew.instance.OnLevelStartAnimation2();
    }

    /// <summary>Shows the goals again as the pause panel's animation (Pause listens).</summary>
    void ShowPauseScreenAnimation()
    {
        if (OnPauseScreenAnimation != null)
        {
            OnPauseScreenAnimation();
        }
    }

    /// <summary>
    /// The boosters picked on the Boost screen (GameController.boost_seq_list): 0 fills the fire
    /// bar, 1 makes the first cannon bubble a rainbow, 2 blows three bombs into the board,
    /// 3 takes a quarter of the boss's health.
    /// </summary>
    IEnumerator ApplyBoosters()
    {
        var boosts = GameController.instance.boost_seq_list;
        isBooster = true;
        // A booster picked from the stock (or bought there) is taken from it; a video's or the crown's is not.
        int[] powerIds = { 8, 6, 9, 10 };
        for (int i = 0; i < boosts.Length; i++)
        {
            if (boosts[i] != null && boosts[i].Count > 0 && boosts[i].boostpowerfrom == BoostPowerFrom.IsFromDirectBoost)
            {
                UserProfile.instance.SetPowerCount(powerIds[i], UserProfile.instance.GetPowerCount(powerIds[i]) - 1, true);
            }
        }
        yield return new WaitForSeconds(0.5f);
        if (boosts[1] != null && boosts[1].Count > 0)
        {
            GamePlay_UI.instance.generateRainbowBooster();
            UserProfile.instance.updatePowerDataInLevelXml("RainbowBubbleFusion", "BoostPowerUsed");
            yield return new WaitForSeconds(0.6f);
        }
        if (boosts[2] != null && boosts[2].Count > 0)
        {
            yield return StartCoroutine(BlowSurpriseBubbles());
            UserProfile.instance.updatePowerDataInLevelXml("SurpriseBubbleBlower", "BoostPowerUsed");
        }
        if (boosts[3] != null && boosts[3].Count > 0 && objectivesList[10])
        {
            HitBoss(boss2HealthList[0] / 4f);
            UserProfile.instance.updatePowerDataInLevelXml("BossRollingPin", "BoostPowerUsed");
            yield return new WaitForSeconds(0.6f);
        }
        if (boosts[0] != null && boosts[0].Count > 0)
        {
            UserProfile.instance.updatePowerDataInLevelXml("OnfirePowerPumper", "BoostPowerUsed");
            yield return GamePlay_UI.instance.StartCoroutine(GamePlay_UI.instance.UpdateOnFire(true, true));
        }
        isBooster = false;
    }

    IEnumerator BlowSurpriseBubbles()
    {
        GirlAnimationGameplayNew.instance.OnBubbleInitAnimation();
        yield return new WaitForSeconds(0.5f);
        GirlAnimationGameplayNew.instance.OnBubbleGenerateAnimation();
        List<BubbleManager> candidates = new List<BubbleManager>();
        LevelInfo.instance._BubbleList.ForEach(row => row.ForEach(b =>
        {
            if (b._Bubble != null && b._RowID >= Constants.ACTIVE_ROW && IsColour(b._BubbleType))
            {
                candidates.Add(b);
            }
        }));
        LevelInfo.instance.ShuffleGenericList(candidates);
        for (int i = 0; i < candidates.Count && i < 3; i++)
        {
            ReplaceBubble(candidates[i], 150);
            StartCoroutine(PlayClip(power_generate_sound, 0));
            yield return new WaitForSeconds(0.2f);
        }
    }

    #endregion

    #region Shooting

    void ThrowBall()
    {
        Transform walls = transform.Find("Walls");
        Transform ball = walls.Find("Power");
        if (ball == null)
        {
            ball = walls.Find("FirePower");
        }
        if (ball == null)
        {
            ball = walls.Find("Ball1");
        }
        if (ball == null)
        {
            return;
        }
        DestroyHandHelpOnShoot();
        isFire = false;
        lastThrowSuccess = false;
        GamePlay_UI.instance.DespawnPowerHelp();
        GirlAnimationGameplayNew.instance.OnThrowBubbleAnimation();

        int typeID = ball.GetComponent<Block>().typeID;
        if (ball.name == "FirePower")
        {
            isFirePowerShot = true;
            OnFireUseCount++;
            UserProfile.instance.updatePowerDataInLevelXml(GamePlay_UI.OnFireId == 1 ? "OnfireFireBall" : GamePlay_UI.OnFireId == 2 ? "OnfireBomb" : "OnfireStripe", "InGamePowerUsed");
            if (typeID == 80)
            {
                ball.name = "FireBall";
            }
        }
        else if (ball.name == "Power")
        {
            int powerId = GamePlay_UI.instance.PowerUsed;
            int infiniteLevel = powerId == 4 ? GamePlay_UI.instance.InfinitePowerFrequency[0] : GamePlay_UI.instance.InfinitePowerFrequency[2];
            if (UserProfile.CurrentLevel != infiniteLevel)
            {
                UserProfile.instance.SetPowerCount(powerId, UserProfile.instance.GetPowerCount(powerId) - 1, true);
            }
            UserProfile.instance.updatePowerDataInLevelXml(powerId == 4 ? "RainbowPower" : "BigBombPower", "InGamePowerUsed");
        }

        throwPath.Clear();
        for (int i = 1; i < DrawLine3.waypoints.Length; i++)
        {
            Vector3 point = DrawLine3.waypoints[i];
            if (throwPath.Count == 0 || throwPath[throwPath.Count - 1] != point)
            {
                throwPath.Add(point);
            }
        }
        moveBall(new ballMoveParam(ball.gameObject, 0, ball.position));
    }

    /// <summary>
    /// Moves the shot along the aimed path one leg at a time (iTween calls back at each corner);
    /// the shot stops when its collision reaches Ball (Ball stops the tween).
    /// </summary>
    void moveBall(object param)
    {
        ballMoveParam move = (ballMoveParam)param;
        if (move.ball == null || move.path >= throwPath.Count)
        {
            return;
        }
        Vector3 target = throwPath[move.path];
        iTween.MoveTo(move.ball, iTween.Hash("x", target.x, "y", target.y, "speed", BallSpeed, "easetype", iTween.EaseType.linear,
            "oncomplete", "moveBall", "oncompletetarget", gameObject, "oncompleteparams", new ballMoveParam(move.ball, move.path + 1, target)));
    }

    /// <summary>Tapping the swap area turns the cannon bubbles: Ball1 goes to the back, the others move up.</summary>
    void SwapBalls()
    {
        Transform walls = transform.Find("Walls");
        Transform first = walls.Find("Ball1");
        if (first == null || swapableBubble < 2 || walls.Find("Ball2") == null)
        {
            return;
        }
        InputController.Instance.DisableInputForDelay(0.3f);
        int last = 1;
        for (int i = 2; i <= swapableBubble; i++)
        {
            Transform next = walls.Find("Ball" + i);
            if (next == null)
            {
                break;
            }
            next.name = "Ball" + (i - 1);
            MoveToCannonSlot(next, i - 1);
            last = i;
        }
        first.name = "Ball" + last;
        MoveToCannonSlot(first, last);
        GirlAnimationGameplayNew.instance.OnSwapBubbleAnimation();
    }

    void MoveToCannonSlot(Transform ball, int slot)
    {
        ball.DOLocalMove(CannonSlotPosition(slot), 0.2f);
        float scale = CannonSlotScale(slot);
        ball.DOScale(new Vector3(scale, scale, 1), 0.2f);
    }

    Vector2 CannonSlotPosition(int slot)
    {
        bool multi = GamePlay_UI.instance.isMultiSwapUsed;
        switch (slot)
        {
            case 1: return new Vector2(0, -1.85f);
            case 2: return multi ? new Vector2(0.42f, -2.22f) : new Vector2(0.4f, -2.45f);
            case 3: return multi ? new Vector2(0.27f, -2.64f) : new Vector2(0.03f, -2.7f);
            case 4: return new Vector2(-0.075f, -2.707f);
            default: return new Vector2(-0.324f, -2.573f);
        }
    }

    float CannonSlotScale(int slot)
    {
        switch (slot)
        {
            case 1: return 1f;
            case 2: return 0.85f;
            case 3: return GamePlay_UI.instance.isMultiSwapUsed ? 0.75f : 0.7f;
            case 4: return 0.55f;
            default: return 0.5f;
        }
    }

    /// <summary>Removes the first tutorial's tap hint when the player shoots.</summary>
    public void DestroyHandHelpOnShoot()
    {
        if (IsHelpOpen && (HelpDescDetail == "TapBubble" || HelpDescDetail.EndsWith("_Last")))
        {
            DestroyHelp();
        }
        GamePlay_UI.instance.isHandHelpGenerated = false;
    }

    /// <summary>Pops the cannon back in after the pause panel closes.</summary>
    public IEnumerator startCannonAnim()
    {
        yield return new WaitForSeconds(0.1f);
        Transform walls = transform.Find("Walls");
        for (int i = 1; i <= swapableBubble; i++)
        {
            Transform ball = walls.Find("Ball" + i);
            if (ball != null)
            {
                float scale = CannonSlotScale(i);
                ball.localScale = Vector3.zero;
                ball.DOScale(new Vector3(scale, scale, 1), 0.3f).SetEase(Ease.OutBack).SetDelay(0.05f * i);
            }
        }
    }

    #endregion

    #region After a shot

    /// <summary>
    /// Ends a shot once the board has settled: spriteName is the sprite of the shot bubble
    /// ("ball_" for a plain one, a name with "onfire" for the fire power). Counts the move,
    /// refills the cannon and checks for a win or for no moves left.
    /// </summary>
    public void callAfterThrow(string spriteName)
    {
        isFire = false;
        StartCoroutine(AfterThrow(spriteName));
    }

    IEnumerator AfterThrow(string spriteName)
    {
        bool isSuccess = lastThrowSuccess;
        lastThrowSuccess = false;
        bool firePowerShot = spriteName.Contains("onfire") || isFirePowerShot;
        isFirePowerShot = false;
        yield return new WaitUntil(() => processcounter <= 0);
        yield return StartCoroutine("checkForBubbleGenerator");
        yield return new WaitUntil(() => processcounter <= 0);

        if (isSuccess)
        {
            RetentionUnSuccessfullMovesCount = 0;
            RetentionUnSuccessfullMovesList.Clear();
            // Objective 3, the old boss: every shot that bursts something hits him once.
            if (objectivesList[3] && objectivesCountList[3] > 0)
            {
                objectivesCountList[3]--;
                if (objectivesCountList[3] > 0)
                {
                    BossAnimationVillan.instance.OnBossSmallHitAnimation();
                }
            }
        }
        else
        {
            RetentionUnSuccessfullMovesCount++;
        }
        LevelInfo.instance.MovesCount--;
        if (LevelInfo.instance.MovesCount < 0)
        {
            LevelInfo.instance.MovesCount = 0;
        }
        remainingMovesCount = LevelInfo.instance.MovesCount;
        txtMoves.text = "" + LevelInfo.instance.MovesCount;

        ScrollBoard();
        UpdateObjectives();
        if (objectivesList[3] && objectivesCountList[3] > 0)
        {
            FindObjectOfType<Boss>().ThrowObstacles();
        }

        if (IsAllObjectivesDone())
        {
            StartCoroutine(LevelComplete());
            yield break;
        }
        if (NextScreenOfLevel())
        {
            yield break;
        }

        Transform walls = transform.Find("Walls");
        isGenerateNewBall = true;
        if (walls.Find("Ball1") == null)
        {
            for (int i = 2; i <= 5; i++)
            {
                Transform ball = walls.Find("Ball" + i);
                if (ball != null)
                {
                    ball.name = "Ball" + (i - 1);
                    MoveToCannonSlot(ball, i - 1);
                }
            }
        }
        if (LevelInfo.instance.MovesCount > 0)
        {
            PlusMovesBubbles();
        }
        if (OnColorCloneChanged != null)
        {
            OnColorCloneChanged(ColoursOnScreen());
        }

        if (LevelInfo.instance.MovesCount <= 0)
        {
            isGenerateNewBall = false;
            StartCoroutine(OnMovesFinished());
        }
        else
        {
            StartCoroutine(EnableFireAfterTurn());
        }
        ShowObjectives();
        AfterThrowEffects(firePowerShot, isSuccess);
    }

    IEnumerator EnableFireAfterTurn()
    {
        yield return new WaitForSeconds(0.1f);
        isGenerateNewBall = false;
        isFire = true;
    }

    /// <summary>The fire bar, the power backdrop and the girl's reaction to the shot.</summary>
    void AfterThrowEffects(bool firePowerShot, bool isSuccess)
    {
        if (firePowerShot)
        {
            GamePlay_UI.instance.resetOnFireAfterUse();
            GamePlay_UI.instance.DisableEnableCannon(1);
            StartGameplayBGAfterPower();
        }
        else if (GamePlay_UI.instance.PowerUsed != 0 && transform.Find("Walls/Power") == null)
        {
            GamePlay_UI.instance.DisableEnableCannon(1);
            StartCoroutine(BackgroundUpdator.instance.DisablePowerBacklay(GamePlay_UI.instance.PowerUsed == 4 ? 1 : 2));
        }
        else
        {
            StartCoroutine(GamePlay_UI.instance.UpdateOnFire(isSuccess));
        }
        if (!isSuccess)
        {
            GirlAnimationGameplayNew.instance.OnWrongBubbleAnimationCall();
        }
        if (LevelInfo.instance.MovesCount == 3)
        {
            GirlAnimationGameplayNew.instance.OnLast3MoveAnimation();
        }
    }

    /// <summary>
    /// Keeps the lowest filled row in view: ACTIVE_ROW (the first row on screen) follows the
    /// lowest row, and the Board slides by whole rows (an iTween named "addrow", which DrawLine3 lets
    /// the player aim through).
    /// </summary>
    void ScrollBoard()
    {
        if (Constants.GAME_MODE != 1)
        {
            return;
        }
        int lowest = -1;
        List<List<BubbleManager>> rows = LevelInfo.instance._BubbleList;
        for (int r = 0; r < rows.Count; r++)
        {
            if (rows[r].Exists(b => b._Bubble != null))
            {
                lowest = r;
            }
        }
        int newActive = Mathf.Max(0, lowest - Constants.ACTIVE_ROW_GAP + 1);
        if (newActive != Constants.ACTIVE_ROW)
        {
            float rowHeight = LevelInfo.instance.BlockRadious + LevelInfo.instance.BlockOffset;
            float y = Board.transform.localPosition.y + (newActive - Constants.ACTIVE_ROW) * rowHeight;
            Constants.ACTIVE_ROW = newActive;
            iTween.MoveTo(Board, iTween.Hash("name", "addrow", "y", y, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    /// <summary>Ghost and physics levels come in screens: a cleared screen that still has goals brings the next.</summary>
    bool NextScreenOfLevel()
    {
        if (Constants.GAME_MODE == 2 && objectivesCountList[4] > 0 && !LevelInfo.instance._BubbleList.Exists(row => row.Exists(b => b._Bubble != null && b._BubbleType == 35)))
        {
            DropAll(LevelInfo.instance._BubbleList);
            LevelInfo.instance.SetupBoardForGhostCall();
            StartCoroutine(GoOnAfterNextScreen());
            return true;
        }
        if (Constants.GAME_MODE == 3 && objectivesCountList[5] > 0 && !LevelInfo.instance._BubbleList2.Exists(row => row.Exists(b => b._Bubble != null && b._BubbleType == 205)))
        {
            DropAll(LevelInfo.instance._BubbleList2);
            LevelInfo.instance.SetupBoardForPhysicsMoveCall();
            StartCoroutine(GoOnAfterNextScreen());
            return true;
        }
        return false;
    }

    IEnumerator GoOnAfterNextScreen()
    {
        yield return new WaitForSeconds(2f);
        setGamePlay();
        ShowPauseScreenAnimation();
    }

    List<int> ColoursOnScreen()
    {
        List<int> colours = new List<int>();
        LevelInfo.instance._BubbleList.ForEach(row => row.ForEach(b =>
        {
            if (b._Bubble != null && b._RowID >= Constants.ACTIVE_ROW && IsColour(b._BubbleType) && !colours.Contains(b._BubbleType))
            {
                colours.Add(b._BubbleType);
            }
        }));
        return colours;
    }

    #endregion

    #region Goals, win and loss

    /// <summary>
    /// Refreshes the goal counters and the goal text: objective 0 (clear the top) is the number of
    /// filled slots left in the top row; the others are counted down as their bubbles leave.
    /// </summary>
    void UpdateObjectives()
    {
        if (objectivesList[0])
        {
            objectivesCountList[0] = LevelInfo.instance._BubbleList[0].Count(b => b._Bubble != null);
        }
        int remaining = 0;
        for (int i = 0; i < objectivesList.Count; i++)
        {
            if (objectivesList[i])
            {
                remaining += Mathf.Max(0, objectivesCountList[i]);
            }
        }
        GamePlay_UI.instance.RemainingObejctives = remaining;
    }

    /// <summary>The goal text: what is left, and done out of all.</summary>
    void ShowObjectives()
    {
        int total = 0;
        for (int i = 0; i < objectivesList.Count; i++)
        {
            if (objectivesList[i])
            {
                total += objectivesCountListStatic[i];
            }
        }
        int remaining = GamePlay_UI.instance.RemainingObejctives;
        GamePlay_UI.instance.txtObjective.text = "" + remaining;
        GamePlay_UI.instance.txtObjectiveShow.text = (total - remaining) + "/" + total;
    }

    bool IsAllObjectivesDone()
    {
        for (int i = 0; i < objectivesList.Count; i++)
        {
            if (objectivesList[i] && objectivesCountList[i] > 0)
            {
                return false;
            }
        }
        return objectivesList.Contains(true);
    }

    /// <summary>Counts a bubble leaving the board (burst or dropped) against the goal it belongs to.</summary>
    void CountObjective(int bubbleType)
    {
        int objective = ObjectiveForBubble(bubbleType);
        if (objective > 0 && objectivesList[objective] && objectivesCountList[objective] > 0)
        {
            objectivesCountList[objective]--;
            if (objective == 2 || objective == 7)
            {
                StartCoroutine(PlayClip(star_collect_sound, 0));
            }
        }
    }

    /// <summary>
    /// Which goal a board bubble belongs to: 35 the cookie man of ghost levels (4), 205 the
    /// physics target (5), 260 the hit object (1), 204 the cake piece (2), 231/232 the coloured
    /// cakes (7). Other bubbles count for no goal. Goal 0 is the top row, goal 3 the old boss
    /// (hit by every shot that bursts something) and goal 10 the boss's health.
    /// </summary>
    public static int ObjectiveForBubble(int bubbleType)
    {
        switch (bubbleType)
        {
            case 35: return 4;
            case 205: return 5;
            case 260: return 1;
            case 204: return 2;
            case 231:
            case 232: return 7;
        }
        return -1;
    }

    IEnumerator LevelComplete()
    {
        IsLevelComplete = true;
        isFire = false;
        GamePlay_UI.IsAnyPopCallOrLevelcomplete = true;
        remainingMovesCount = LevelInfo.instance.MovesCount;
        GameController.instance.totalRemainingMovesLevelComplete = remainingMovesCount;
        GamePlay_UI.instance.RemainingObejctives = 0;
        ShowObjectives();
        GirlAnimationGameplayNew.instance.OnLevelCompleteAnimation();
        if (objectivesList[3] || objectivesList[10])
        {
            BossAnimationVillan.instance.OnLevelCompleteAnimation();
        }
        yield return new WaitForSeconds(1.5f);

        string theme = UserProfile.instance.GetCurrentRunningSpecialTheme();
        AddLevelDataToAWS();
        Singleton<SessionManager>.Instance.UpdateCompletedLevels();
        if (theme != string.Empty)
        {
            // The tournament's next level opens too, so the map's reload of its levels keeps it.
            if (UserProfile.CurrentLevel == UserProfile.Theme_LastUnlokedLevel && UserProfile.CurrentLevel < LevelTournamentManager.Instance.CurrentTournamentDetails.totalLevels)
            {
                UserProfile.instance.CreatenodeWithDefaultValue(UserProfile.CurrentLevel + 1, theme);
            }
            if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
            {
                GamePlay_UI.instance.OnLevelComplete();
            }
            else
            {
                GameController.instance.SpawnUIScreen("LevelTournament_10_LevelComplete", false, 1.75f);
            }
            yield break;
        }

        if (isValentineSpecialLevel)
        {
            Singleton<ValentineTournamentController>.Instance.ValentineTournamentScoreUpdate(objectivesCountListStatic[2] - objectivesCountList[2]);
        }
        // The next level opens when the furthest level is finished.
        if (UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel && UserProfile.CurrentLevel < UserProfile.TotalLevels)
        {
            UserProfile.instance.CreatenodeWithDefaultValue(UserProfile.CurrentLevel + 1);
            UserProfile.SetLastUnlokedLevel(UserProfile.CurrentLevel + 1);
        }
        GameController.instance.SpawnUIScreen("LevelCompleteFinish", false, 1.75f);
    }

    IEnumerator OnMovesFinished()
    {
        isFire = false;
        // With the fire bar full, the fire power is the last move.
        if (Constants.isOnfireClickable && GamePlay_UI.OnFireId != 0 && GamePlay_UI.instance.FillBarNew.GetComponent<Image>().fillAmount >= 1f)
        {
            GamePlay_UI.instance.OnOnfireButttonClick3D(true);
            if (transform.Find("Walls/FirePower") != null)
            {
                isFire = true;
                yield break;
            }
        }
        GamePlay_UI.IsAnyPopCallOrLevelcomplete = true;
        GirlAnimationGameplayNew.instance.OnLevelFailAnimation();
        if (objectivesList[3] || objectivesList[10])
        {
            BossAnimationVillan.instance.OnLevelFailAnimation();
        }
        yield return new WaitForSeconds(1f);

        bool normalLevel = UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel;
        if (doShowTournamentRescue && normalLevel && PlayerPrefs.GetInt("TournamentShowRescue", 0) == 0
            && Singleton<TournamentController>.Instance.isTournamentAvailable && Singleton<TournamentController>.Instance.isTournamentStarted
            && !Singleton<TournamentController>.Instance.isTournamentCompleted && GamePlay_UI.instance.starsInLevel > 0)
        {
            doShowTournamentRescue = false;
            GameController.instance.SpawnUIScreen("TournamentRescueScreen", false, 1.75f);
        }
        else if (doShowTournamentRescue && normalLevel && PlayerPrefs.GetInt("OnFireTournamentShowRescue", 0) == 0
            && Singleton<OnfireTournamentController>.Instance.IsOnFireTournamentRunning && OnFireUseCount > 0)
        {
            doShowTournamentRescue = false;
            GameController.instance.SpawnUIScreen("OnFireTournamentRescueScreen", false, 1.75f);
        }
        else
        {
            OpenRescue();
        }
    }

    /// <summary>Offers to go on with more moves (coins, a video or the spin); closing it fails the level.</summary>
    public void OpenRescue()
    {
        isFire = false;
        GamePlay_UI.IsAnyPopCallOrLevelcomplete = true;
        GameController.instance.SpawnUIScreen("Rescue_New", false, 1.75f);
    }

    /// <summary>Started by name from Rescue after moves were bought: shows them arriving on the cannon.</summary>
    IEnumerator OnRescueComplete(int moves)
    {
        yield return StartCoroutine(ShowMovesAdded(moves));
    }

    /// <summary>Started by name from Rescue when the rescue video paid three moves.</summary>
    IEnumerator OnWatchVideoComplete()
    {
        yield return StartCoroutine(ShowMovesAdded(3));
    }

    /// <summary>Started by name from ExtraMoves after extra moves were bought.</summary>
    IEnumerator ExtraBubbleAnimation(int moves)
    {
        yield return StartCoroutine(ShowMovesAdded(moves));
    }

    IEnumerator ShowMovesAdded(int moves)
    {
        yield return new WaitForSeconds(0.3f);
        txtMoves.text = "" + LevelInfo.instance.MovesCount;
        GamePlay_UI.instance.UpdateMoves(moves, txtMoves.transform.position);
        Transform splash = ParticleSpawner.ParticlePool.Spawn("bubble_bag_count");
        splash.position = txtMoves.transform.position;
        StartCoroutine(PlayClip(plus_bubble_add_sound, 0));
    }

    /// <summary>
    /// Started by name from Spin_Reward: the won moves ("+N" on the reward) fly to the cannon and
    /// play goes on as after a rescue.
    /// </summary>
    IEnumerator SpinRewardAnim(Transform reward)
    {
        int moves = 0;
        foreach (Text text in reward.GetComponentsInChildren<Text>())
        {
            if (text.text.StartsWith("+"))
            {
                moves = text.text.Replace("+", string.Empty).TryParseInt(0);
            }
        }
        reward.DOMove(txtMoves.transform.position, 0.8f).SetDelay(0.5f);
        reward.DOScale(Vector3.zero, 0.3f).SetDelay(1.1f);
        yield return new WaitForSeconds(1.4f);
        Destroy(reward.gameObject);

        LevelInfo.instance.MovesCount += moves;
        GamePlay_UI.instance.RescueUseCountInLevel++;
        isFire = true;
        IsLevelComplete = false;
        swapableBubble = GamePlay_UI.instance.isMultiSwapUsed ? (moves > 3 ? 4 : 3) : 2;
        setGamePlay();
        doShowTournamentRescue = true;
        yield return StartCoroutine(ShowMovesAdded(moves));
        GirlAnimationGameplayNew.instance.OnLevelFailPurchaseAnimation();
    }

    #endregion

    #region Help

    /// <summary>
    /// Shows a step of the level's tutorial (GamePlay_UI.HelpScriptableObject gives the level's
    /// help): step 0 its first page, 1 the page after the player used the power, 2 the fire bar
    /// filling, 3 the fire bar reset.
    /// </summary>
    public IEnumerator SpawnHelp(int step)
    {
        string help = HelpForStep(step);
        if (help == string.Empty)
        {
            yield break;
        }
        yield return new WaitForSeconds(step == 0 ? 1.5f : 0.3f);
        yield return new WaitUntil(() => isFire || IsHelpOpen);
        if (IsLevelComplete)
        {
            yield break;
        }
        LoadHelpPref1("Help_Gameplay");
        HelpDescDetail = help;
        Help_GameplayNormal.Instance.VisiblePopup(help);
    }

    string HelpForStep(int step)
    {
        switch (step)
        {
            case 0:
                return HelpDescDetail;
            case 1:
                switch (HelpDescDetail)
                {
                    case "RainbowHelp": return "RainbowShootHelp_Last";
                    case "BigBlastPower": return "BigBlastPowerImageHelp_Last";
                    case "Boss": return "BossImageHelp_Last";
                    case "Swappower": return "SwapBubble";
                }
                if (HelpDescDetail.Contains("FirePower"))
                {
                    return GamePlay_UI.OnFireId == 1 ? "FirePowerFireBall" : GamePlay_UI.OnFireId == 2 ? "FirePowerMold" : "FirePowerStripe";
                }
                return string.Empty;
            case 2:
                return HelpDescDetail == "FirePowerMoldIntro" ? "FirePowerMoldFill" : string.Empty;
            case 3:
                return "FirePowerMoldIntro";
        }
        return string.Empty;
    }

    /// <summary>Puts the help prefab (Resources Prefabs/Help/name) over the gameplay UI and holds shooting.</summary>
    public void LoadHelpPref1(string name)
    {
        if (GamePlay_UI.instance.transform.Find(name) == null)
        {
            GameObject help = (GameObject)Instantiate(Resources.Load("Prefabs/Help/" + name), GamePlay_UI.instance.transform);
            help.name = name;
        }
        IsHelpOpen = true;
    }

    public void DestroyHelp()
    {
        Transform help = GamePlay_UI.instance.transform.Find("Help_Gameplay");
        if (help != null)
        {
            Destroy(help.gameObject);
        }
        IsHelpOpen = false;
        if (!IsLevelComplete && transform.Find("Walls/FirePower") == null)
        {
            isFire = true;
        }
    }

    #endregion

    #region Sound and background

    public IEnumerator PlayClip(AudioClip clip, float delay = 0)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (AudioManager.isSoundEnabled)
        {
            transform.audioSource().PlayOneShot(clip);
        }
    }

    /// <summary>A bottom power was picked: the game music pauses under the power's sound.</summary>
    public void OnBottomPowerClickMusic()
    {
        GameUIController.instance.PauseGameMusic(GameUIController.ScreenType.GamePlay);
    }

    /// <summary>After a power: the background shows again, the fire particles stop and the music goes on.</summary>
    public void StartGameplayBGAfterPower()
    {
        transform.Find("BG/MiddlePanel/MovableBg").GetComponent<SpriteRenderer>().DOFade(1f, 0.3f);
        transform.Find("BG/BackGround/speed_particles_fire" + GamePlay_UI.OnFireId).gameObject.SetActive(false);
        GameUIController.instance.PlayGameMusic(GameUIController.ScreenType.GamePlay);
    }

    #endregion
}
