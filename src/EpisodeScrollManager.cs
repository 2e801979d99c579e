/*
 * Drives a vertically scrolling level map made of episodes, each with forty level buttons and
 * seven 640-unit background tiles. CreateEpisodeContent builds or reuses one episode's buttons and
 * tiles. PrepareRuntimeEpisodes adds episodes past the static count, which can copy layout and art
 * from an earlier static episode shifted upward. SetupVelocityRange then gives every episode a
 * vertical window; while the scroll moves, ObserveEpisodeScroll polls the content position and
 * GetEpisodeInScrollRange activates the episodes whose windows contain it.
 * InitializeEpisodeContent styles an episode's buttons from saved level progress. OnEnable may
 * play a story intro ending in AfterStoryAnimationComplete, and the static isStoryAnim flag blocks
 * episode switching, star display and the current-level marker until that intro ends.
 */
using Facebook.MiniJSON;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Awake assigns Instance only when it is still null, so if a second manager wakes, the static
/// reference keeps pointing at the first one.
/// </summary>
public class EpisodeScrollManager : MonoBehaviour
{
    public GameObject episodeContent;
    public ScrollRect episodeScroll;
    public GameObject levelContainer;
    /// <summary>
    /// Cached in Awake; ObserveEpisodeScroll and SetPosition read its anchored position.
    /// </summary>
    private RectTransform episodeContentRect;
    /// <summary>
    /// Slot i holds episode i+1. CreateEpisodeContent overwrites an existing slot or appends a new
    /// one, so episodes must be created in ascending order for the index to match the episode
    /// number.
    /// </summary>
    public List<VirtualEpisodeContent> episodeData;
    public GameObject levelButtonContent;
    public GameObject test;
    /// <summary>
    /// Captured from the content's y scale in Start and used to turn the anchored scroll position
    /// into unscaled content units.
    /// </summary>
    [HideInInspector]
    public float episodeScale = 1f;
    [SerializeField]
    private Color CompletedLevelButtonStroke;
    [SerializeField]
    private Color UnlockedLevelButtonStroke;
    [SerializeField]
    private Color HardLevelButtonStroke;
    [SerializeField]
    private Sprite completeLevelSprite;
    [SerializeField]
    private Sprite lastUnlockLevelSprite;
    [SerializeField]
    private Sprite hardLevelSprite;
    /// <summary>
    /// Placed 65 units above the current level button by SetCurrentLevelParticle and
    /// SetcurrentUnlockParticle_sync.
    /// </summary>
    public Transform CurrentLevelParticle;
    /// <summary>
    /// This list and the other symbol lists below are indexed by a level's levelSymbol minus one,
    /// so a levelSymbol of 1 selects element 0.
    /// </summary>
    [SerializeField]
    private List<UnityEngine.Sprite> UnlockLevelSprites;
    public List<UnityEngine.Sprite> LastUnlockLevelSprites;
    [SerializeField]
    private List<UnityEngine.Sprite> LockLevelSprites;
    public List<UnityEngine.Sprite> HardLevelSprites;
    /// <summary>
    /// While true, GetEpisodeInScrollRange leaves episodes untouched, SetCurrentLevelParticle hides
    /// the marker and completed stars are not shown; AfterStoryAnimationComplete clears it.
    /// </summary>
    public static bool isStoryAnim;
    [SerializeField] AudioClip PipingBoss;
    [SerializeField] AudioClip Bosslaugh;
    [SerializeField] GameObject CrownObject;
    [SerializeField] GameObject VIP_Object;
    [SerializeField] Sprite Bronze;
    [SerializeField] Sprite silver;
    [SerializeField] Sprite gold;
    [SerializeField] Transform starParticle;

    /// <summary>
    /// Local positions of Level-1 to Level-40, rebuilt before each story intro and used as the path
    /// the story object follows.
    /// </summary>
    private List<Vector3> LevelPos = new List<Vector3>();
    /// <summary>
    /// Level numbers at which the story's descending counter can trigger a gift box check; OnEnable
    /// resets it to 4, 7, 13, 17 and 22.
    /// </summary>
    public List<int> GiftPowerFrequency;
    /// <summary>
    /// Last level number revealed by the story counter tween; the counter rounds to 1 through 12.
    /// </summary>
    private int LevelNo = 1;
    /// <summary>
    /// Filled from a comma-separated remote config string in AfterStoryAnimationComplete; the red
    /// subscription offer is only considered when the last unlocked level is in this list.
    /// </summary>
    private List<int> sub_offer_red_minlevel = new List<int>();
    GameObject story;
    /// <summary>
    /// Snapshot of the content's anchored position taken one second after enabling, by SetPosition.
    /// </summary>
    public Vector3 EpisodeContentCurrentPos;
    public AnimationCurve Curve;
    public static EpisodeScrollManager Instance = null;
    /// <summary>
    /// Runs before Start and OnEnable, so the cached rect and the first velocity ranges exist
    /// before OnEnable polls or moves the map.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        episodeContentRect = episodeContent.GetComponent<RectTransform>();
        // Covers only the episodes already in the list; PrepareRuntimeEpisodes repeats this after
        // it adds runtime episodes.
        SetupVelocityRange();
    }

    /// <summary>
    /// Works out how many episodes the total level count needs and creates any that the list lacks.
    /// For example, 200 total levels with 40 per episode gives 5; if 3 episodes are stored,
    /// difference is 2 and episodes 4 and 5 are created.
    /// </summary>
    public void PrepareRuntimeEpisodes()
    {
        var totalEpisode = (int)(UserProfile.TotalLevels/UserProfile.EpisodeTotalLevels);
        var difference = totalEpisode-episodeData.Count;
        if (difference>0){
            
            // totalEpisode minus difference equals episodeData.Count, so the loop starts at the
            // first missing episode and runs upward, which CreateEpisodeContent needs because it
            // looks at the previous episode's slot.
            for(var i = (totalEpisode-difference+1); i <= (totalEpisode); i++){
                CreateEpisodeContent(i);
            }
            // New episodes need their scroll windows before polling can activate them.
            SetupVelocityRange();
        }
        
    }

    /// <summary>
    /// Builds one episode's record of buttons and tiles, reusing children found by name, so calling
    /// it again for the same episode does not duplicate objects. Episodes above staticEpisodes are
    /// runtime episodes that loop over the static ones. For example, with 5 static episodes,
    /// episode 7 maps to 2, and episode 10 gives a remainder of 0, which is mapped to 5.
    /// </summary>
    public void CreateEpisodeContent(int episodeNumber)
    {
        bool isRuntimeEpisode = false;
        int loopEpisodeNumber = 0;
        if (episodeNumber>UserProfile.instance.staticEpisodes)
        {
            isRuntimeEpisode = true;
            loopEpisodeNumber = episodeNumber%UserProfile.instance.staticEpisodes;
            if (loopEpisodeNumber == 0)loopEpisodeNumber = UserProfile.instance.staticEpisodes;
        }
        
        // Forty levels per episode: episode 3 gives startLevel 81 and endLevel 120.
        var startLevel = (((episodeNumber - 1)*40)+1);
        var endLevel = startLevel + 39;
        var episodeBackground = episodeContent.transform.Find("Background").gameObject;

        GameObject levelBtn = levelContainer.transform.Find("Level-1").gameObject;
        // Each episode is 7 tiles of 640, that is 4480 units, and the containers are sized to
        // cover episodes 1 through this one. Episode 3 gives 13440 for the level container and
        // background, and 13670 for the scroll content with its extra 230.
        var contentHeight = (640*7)*episodeNumber;
        var bgHeight = (640*7)*episodeNumber;
        var scrollHeight = ((640*7)*episodeNumber) + 230;
        
        levelContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(640f,contentHeight);
        episodeBackground.GetComponent<RectTransform>().sizeDelta = new Vector2(640f,bgHeight);
        episodeContent.GetComponent<RectTransform>().sizeDelta = new Vector2(640f,scrollHeight);
        if (levelContainer != null && levelBtn != null)
        {

            // refEpisode stays null for static episodes and for runtime episodes whose looped
            // static episode is not in the list yet; in both cases new buttons start at zero and
            // tiles keep the template sprite.
            VirtualEpisodeContent refEpisode = null;
            VirtualEpisodeContent newEvoke = new VirtualEpisodeContent();
            newEvoke.episodeNo = episodeNumber.ToString();
            newEvoke.startLevel = startLevel;
            newEvoke.endLevel = endLevel;
            newEvoke.levelButtons = new List<GameObject>();
            if (isRuntimeEpisode && episodeData.Count>=loopEpisodeNumber){
                refEpisode = episodeData[loopEpisodeNumber-1];
            }
            
            // Vertical offset from the looped episode to this one. For episode 7 looping to 2 it
            // is 5 × 4480 = 22400, so each copied button sits 22400 units above its match in
            // episode 2.
            var height = (episodeNumber - loopEpisodeNumber)*(640*7);
            for (var i = startLevel; i <= endLevel; i++)
            {
                GameObject lvlBtn = null;
                // A button already named for this level is kept as it is; only missing levels are
                // cloned from Level-1.
                if (levelContainer.transform.Find("Level-" + i) != null)
                {
                    lvlBtn = levelContainer.transform.Find("Level-" + i).gameObject;
                }
                var idx = i-startLevel;
                if (lvlBtn == null)
                {
                    lvlBtn = Instantiate(levelBtn);
                    lvlBtn.transform.SetParent(levelContainer.transform);
                    // Cloned buttons go to the end of the sibling list; the overlay objects are
                    // moved back on top further down.
                    lvlBtn.transform.SetAsLastSibling();
                    lvlBtn.transform.localScale = Vector3.one;
                    if (isRuntimeEpisode && refEpisode!=null){
                        // idx is the button's slot within its episode (0 to 39), so this reads the
                        // same slot of the looped episode, which must hold at least 40 buttons.
                        var currentPos = refEpisode.levelButtons[idx].GetComponent<RectTransform>().anchoredPosition3D;
                        lvlBtn.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(currentPos.x,currentPos.y+height,currentPos.z);

                    }else{
                        lvlBtn.transform.localPosition = Vector3.zero;
                    }
                    // New buttons start hidden and take the Level-number name that later Find
                    // calls rely on.
                    lvlBtn.SetActive(false);
                    lvlBtn.name = "Level-" + i;
                }
                newEvoke.levelButtons.Add(lvlBtn);
            }
            
            // Tiles are named episode-index, for example 3-1 to 3-7, and tile i sits at 4480 ×
            // (episode − 1) + 640 × i; episode 2, tile index 2 lands at 5760.
            GameObject bgObj = episodeBackground.transform.Find("1-1").gameObject;
            newEvoke.episodeBg = new List<GameObject>();
            for (var i = 0; i < 7; i++)
            {
                GameObject bg = null;
                if (episodeBackground.transform.Find(episodeNumber.ToString() + "-" + (i + 1)) != null)
                {
                    bg = episodeBackground.transform.Find(episodeNumber.ToString() + "-" + (i + 1)).gameObject;
                }
                else
                {
                    bg = Instantiate(bgObj);
                    bg.transform.SetParent(episodeBackground.transform);
                    bg.name = episodeNumber.ToString() + "-" + (i + 1);
                }
                bg.transform.SetAsLastSibling();
                bg.transform.localScale = Vector3.one;
                var pos = (640*7) * (episodeNumber - 1) + (i * 640);
                bg.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, pos, 0);
                // Runtime episodes reuse the looped episode's artwork tile by tile.
                if (isRuntimeEpisode && refEpisode!=null){
                    bg.GetComponent<Image>().sprite = refEpisode.episodeBg[i].GetComponent<Image>().sprite;
                }   
                 bg.GetComponent<RectTransform>().sizeDelta = new Vector2(640f,640f);
                // Replaces a slot at the same index if present, otherwise appends, keeping tile
                // order 1 to 7.
                if (newEvoke.episodeBg.Count > i) newEvoke.episodeBg[i] = bg;
                else newEvoke.episodeBg.Add(bg);
            }

            // A tile named for this episode's first slot may have been made earlier as the
            // previous episode's top "coming soon" tile. If it is still in that episode's list,
            // its cloud is moved to the background root and the tile is removed from the previous
            // episode, so it belongs only to this one.
            Transform previousComingSoon = null;
            if (episodeBackground.transform.Find(episodeNumber.ToString() + "-1") != null)
            {
                previousComingSoon = episodeBackground.transform.Find(episodeNumber.ToString() + "-1");
                if (previousComingSoon != null && episodeData[episodeNumber - 2].episodeBg.Contains(previousComingSoon.gameObject))
                {
                    previousComingSoon.Find("ComingSoonCloud").transform.SetParent(episodeBackground.transform);
                    episodeData[episodeNumber - 2].episodeBg.Remove(previousComingSoon.gameObject);
                }
            }

            // The first tile of the next episode is placed directly above this episode at 4480 ×
            // episodeNumber and carries the coming soon cloud at the top of the map.
            GameObject bgNew = null;
            if (episodeBackground.transform.Find((episodeNumber + 1).ToString() + "-1") != null)
            {
                bgNew = episodeBackground.transform.Find((episodeNumber + 1).ToString() + "-1").gameObject;
            }
            else
            {
                bgNew = Instantiate(bgObj);
                bgNew.transform.SetParent(episodeBackground.transform);
                bgNew.name = (episodeNumber + 1).ToString() + "-1";
            }
            bgNew.transform.SetAsLastSibling();
            bgNew.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, (640*7) * (episodeNumber - 1) + (640*7), 0);
            bgNew.GetComponent<RectTransform>().sizeDelta = new Vector2(640f,640f);
            bgNew.transform.localScale = new Vector3(1,1,1);
            bgNew.gameObject.SetActive(true);
            
            Transform newCS = null;
            // The single ComingSoonCloud is re-parented onto the new top tile at a fixed offset,
            // so it always follows the highest built episode.
            if (episodeBackground.transform.Find("ComingSoonCloud") != null)
            {
                newCS = episodeBackground.transform.Find("ComingSoonCloud").transform;
                newCS.SetParent(bgNew.transform);
                newCS.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-14f, -180f, 0f);
            }
            
            // The top tile joins this episode's list, so it is included whenever this episode's
            // tiles are handled.
            if (!newEvoke.episodeBg.Contains(bgNew.gameObject))
                newEvoke.episodeBg.Add(bgNew.gameObject);
            if (newCS != null) newCS.transform.SetAsLastSibling();
            
            // Moving these overlays last keeps them drawn above the buttons and tiles added
            // earlier in this method, since later siblings render on top in UI.
            levelContainer.transform.Find("MovingObject").GetComponent<RectTransform>().SetAsLastSibling();
            levelContainer.transform.Find("level_unlock_particle").GetComponent<RectTransform>().SetAsLastSibling();
            levelContainer.transform.Find("level_selected").GetComponent<RectTransform>().SetAsLastSibling();
            levelContainer.transform.Find("last_level_stars").GetComponent<RectTransform>().SetAsLastSibling();
            // Replaces the slot for this episode number or appends, keeping index episodeNumber −
            // 1.
            if (episodeData.Count >= episodeNumber) episodeData[episodeNumber - 1] = newEvoke;
            else episodeData.Add(newEvoke);
        }
    }
    /// <summary>
    /// Resets the intro flag on every Start, so the intro branch in AfterStoryAnimationComplete can
    /// run again in a new session.
    /// </summary>
    void Start()
    {
        PlayerPrefs.SetInt("IsIntroStoryDone", 0);

        episodeScale = episodeContent.transform.localScale.y;
    }


    /// <summary>
    /// Places and shows the marker above the last unlocked level directly, without the story and
    /// pending-unlock checks that SetCurrentLevelParticle applies.
    /// </summary>
    public void SetcurrentUnlockParticle_sync()
    {
        var lastUnlockedLevel = levelContainer.transform.Find("Level-" + UserProfile.LastUnlokedLevel);
        if (CurrentLevelParticle != null && lastUnlockedLevel != null)
        {
            CurrentLevelParticle.localPosition = new Vector3(lastUnlockedLevel.localPosition.x, lastUnlockedLevel.localPosition.y + 65f, lastUnlockedLevel.localPosition.z);
            CurrentLevelParticle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each enable subscribes to subscription events and then calls the matching handler once, so
    /// the VIP marker reflects the current state straight away; the handlers ignore the type
    /// argument.
    /// </summary>
    private void OnEnable()
    {
        SubscriptionController.OnSubscriptionStarted += OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted += OnSubscriptionExpired;

        if (SubscriptionController.Instance.isSubscriptionAvailable)
        {
            OnSubscriptionStart(SubscriptionController.SubscriptionTypes.DailyOffer);
        }
        else
        {
            OnSubscriptionExpired(SubscriptionController.SubscriptionTypes.DailyOffer);
        }
        InputController.Instance.DisableInput();
        PlayerPrefs.SetInt("FreeCoins4Given", 0);
        // Reset on each enable; StartGiftBoxAnimation matches the story counter against these
        // values.
        GiftPowerFrequency = new List<int> { 4, 7, 13, 17, 22};

        // Story intro: levels 1 to 30 are hidden, the Story2 prefab is dropped into the level
        // container, the map jumps to level 1 with scrolling disabled, and the story object walks
        // the path of levels 1 to 40 in 4.8 seconds after a 0.3-second delay.
        if (GameController.IsfirstLevelUnlock && isStoryAnim && Constants.isStory){

            for(var i = 1; i <= 30;i++){
                Instance.levelContainer.transform.Find("Level-" + i).gameObject.SetActive(false);
            }
            story = (GameObject)Instantiate(Resources.Load("Prefabs/UIScreens 1/Story2"));
            story.transform.SetParent(levelContainer.transform,false);
            story.transform.localPosition = new Vector3(-40, -410, 0);

            MoveEpisodeToLevel1(1);
            episodeScroll.GetComponent<ScrollRect>().enabled = false;
            InputController.Instance.DisableInput();

            LevelPos.Clear();

            for (var i = 1; i <= 40; i++)
            {
                LevelPos.Add(levelContainer.transform.Find("Level-" + i).localPosition);
            }

            // DOTween path with linear segments, full 3D and a resolution of 10; on completion it
            // only disables input again.
            story.transform.DOLocalPath(LevelPos.ToArray(), 4.8f, PathType.Linear,PathMode.Full3D,10).SetDelay(0.3f).SetEase(Curve).OnStart(()=>{
                InputController.Instance.DisableInput();
            }).OnComplete(()=> {
                OnStoryComplete();
            });
            // Started by name with 2 so the boss laugh plays after two seconds, followed by the
            // repeating piping loop.
            StartCoroutine("PlayStorysound",2f);

            // Scrolls toward Level-35 while the story walks, using a separate delayed tween.
            MoveStory();
            // Counts 1 to 12 over 1.75 seconds after a 3.2-second delay, showing each level as its
            // rounded number is reached; AfterStorySetLevel at 5 seconds then shows 12 to 30.
            DOTween.To((newVal) =>
            {
                LevelNo = Mathf.RoundToInt(newVal);
                Instance.levelContainer.transform.Find("Level-" + LevelNo).gameObject.SetActive(true);
            }, 1f, 12f, 1.75f).SetDelay(3.2f).SetEase(Ease.Linear).OnComplete(()=>{
                StartGiftBoxAnimation();
           });
            Invoke("AfterStorySetLevel",5f);
        }





        // The guard prevents a second repeating poll when one is already scheduled; OnDisable
        // cancels it.
        if (!IsInvoking("ObserveEpisodeScroll"))
            InvokeRepeating("ObserveEpisodeScroll", 0.1f, 0.3f);

        // Runtime episodes are created before the sync, so they are included when every episode is
        // reset.
        PrepareRuntimeEpisodes();
        // Passing false resets episodes without jumping, because the scroll position is set
        // separately below.
        SyncMapProgress(false);

        // Outside the intro, the map jumps after 0.2 seconds to the last unlocked level when the
        // current level is 1, otherwise to the current level.
        if(!isStoryAnim){
            if(UserProfile.CurrentLevel == 1){
                StartCoroutine(SetScrollPositionAfterDelay(UserProfile.LastUnlokedLevel, 0.2f));
            }else{
                StartCoroutine(SetScrollPositionAfterDelay(UserProfile.CurrentLevel, 0.2f));
            }
        }
        Invoke("SetPosition",1f);

    }



    void SetPosition()
    {
        EpisodeContentCurrentPos = episodeContentRect.anchoredPosition;
    }
    /// <summary>
    /// Shows levels 12 to 30 that the intro hid and the counter tween did not reach.
    /// </summary>
    void AfterStorySetLevel(){
        for(var i = 12; i <= 30;i++){
            Instance.levelContainer.transform.Find("Level-" + i).gameObject.SetActive(true);
        }
    }
    void BosslaughSound()
    {
        Invoke("BossLaughSoundPlay",0.5f);
    }


    /// <summary>
    /// With time 2 it waits two seconds and plays the laugh, then, while the story object does not
    /// compare as null, it plays the piping clip after a random 0 to 0.4 seconds and restarts
    /// itself with 0. The loop ends only once story compares as null. The local variable Time hides
    /// UnityEngine.Time inside this method.
    /// </summary>
    IEnumerator PlayStorysound(float time = 0f)
    {
        yield return new WaitForSeconds(time);
        if(time == 2f && AudioManager.isSoundEnabled){
            gameObject.GetComponent<AudioSource>().PlayOneShot(Bosslaugh);
        }
        var Time = Random.Range(0f,0.4f);
        if (story != null)
        {
        yield return new WaitForSeconds(Time);
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.gameObject.GetComponent<AudioSource>().PlayOneShot(PipingBoss);
        }
        StartCoroutine("PlayStorysound", 0f);

        }
    }

    /// <summary>
    /// Scrolls the content to y 0 over two seconds and then runs the post-intro flow.
    /// </summary>
    void MoveEpisodeToPos()
    {
        episodeContent.GetComponent<RectTransform>().DOAnchorPosY(0,2f).SetDelay(0f).SetEase(Ease.Linear).OnComplete(()=>{
            StartCoroutine(AfterStoryAnimationComplete());
        });
    }

    /// <summary>
    /// Scrolls back to y 0 over 3.5 seconds after two seconds, while a counter runs from 25 down to
    /// 1 over 4.8 seconds after 1.1 seconds. Each rounded value found in GiftPowerFrequency can
    /// start a gift box check on EpisodeScreenManager.
    /// </summary>
    void StartGiftBoxAnimation()
    {
        episodeContent.GetComponent<RectTransform>().DOAnchorPosY(0,3.5f).SetDelay(2f).SetEase(Ease.Linear);
        DOTween.To((newVal) => { 
            var freq = Mathf.RoundToInt(newVal);
 
            if(GiftPowerFrequency.Contains(freq)){
                var index = Instance.GiftPowerFrequency.IndexOf(freq);
 
                // A check runs if the last unlocked level is below 4 and FreeCoinsGiven is under
                // 2, or if the last unlocked level is below this gift's level and its own counter
                // is under 2. For value 13, index 2 reads FreeCoins2Given; OnEnable resets
                // FreeCoins4Given, which belongs to index 4, level 22.
                if((UserProfile.LastUnlokedLevel < 4 &&  PlayerPrefs.GetInt("FreeCoinsGiven",0) < 2) || (UserProfile.LastUnlokedLevel < GiftPowerFrequency[index] && PlayerPrefs.GetInt("FreeCoins"+index+"Given",0) < 2)  ){
                    if(EpisodeScreenManager.instance!=null)EpisodeScreenManager.instance.StartCoroutine("checkForGiftBox",freq);
                }

            }
        }, 25f, 1f, 4.8f).SetDelay(1.1f).OnComplete(()=>{
            // The post-intro flow waits for the counter tween, not for the scroll tween.
            StartCoroutine(AfterStoryAnimationComplete()); 
       }); 
    }
    void OnStoryComplete()
    {
        InputController.Instance.DisableInput();
    }
    /// <summary>
    /// Runs after the intro or its gift animation. It decides which popup, if any, follows, then
    /// restores normal map state: marker, last unlocked button look, scrolling, input and flags.
    /// </summary>
    IEnumerator AfterStoryAnimationComplete()
    {
        sub_offer_red_minlevel = FirebaseController.remoteConfig.sub_offer_red_minlevel.Split(',').Select(o => o.TryParseInt()).ToList();
        // A completed first level marks an unlock as pending, which the intro branch below
        // requires.
        if(GameController.IsFirstLevelCompleted){
            EpisodeScreenManager.instance.EpisodeData._unlockLevel = true;
        }
        
        EpisodeScreenManager.instance._movingObject.gameObject.SetActive(true);
        // The intro branch runs only when level 2 is the last unlocked level, an unlock is pending
        // and the intro flag is still 0. It sets the flag to 1 at once, so it runs only once until
        // Start resets it.
        if(UserProfile.LastUnlokedLevel == 2 && EpisodeScreenManager.instance.EpisodeData._unlockLevel && PlayerPrefs.GetInt("IsIntroStoryDone",0) == 0 ){
            yield return new WaitForSeconds(0.2f);
            PlayerPrefs.SetInt("IsIntroStoryDone", 1);
            // The moving object walks to level 2, and the fixed four-second wait covers that walk
            // before any popup.
            EpisodeScreenManager.instance._movingObject.StartCoroutine("MoveToPath", 2);
            yield return new WaitForSeconds(4f);
            // The red offer needs the last unlocked level in the remote list, no active
            // subscription, the controller allowing the red screen and an internet connection.
            if (sub_offer_red_minlevel.Contains(UserProfile.LastUnlokedLevel) && !SubscriptionController.Instance.isSubscriptionAvailable && SubscriptionController.Instance.doShowRedSubscription && UserProfile.instance.isInternetAvailable())
            {

                // When the free offer is unused, a remote value of 1 always shows Red4. Otherwise
                // SubscriptionRedSpawnCount cycles 0→1→2→3→0, showing Red1 to Red4 in turn, except
                // that a remote value of 2 resets the count to 0 after Red3, so Red4 is skipped. A
                // stored count outside 0 to 3 shows nothing.
                if (!SubscriptionController.Instance.isMonthlyOfferFreeTaken){

                    UserProfile.SetCurrentLevel(2);

                    if (FirebaseController.remoteConfig.sub_offer_freq_ab_test == 1)
                    {
                        GameController.instance.SpawnUIScreen("SubscriptionRed4", false, 1.75f);
                        FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.episode, SubscriptionScreenTypes.red_white);
                    }
                    else
                    {
                        if (PlayerPrefs.GetInt("SubscriptionRedSpawnCount", 0) == 0)
                        {
                            PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 1);
                            GameController.instance.SpawnUIScreen("SubscriptionRed1", false, 1.75f);
                            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.episode, SubscriptionScreenTypes.red);
                        }
                        else if (PlayerPrefs.GetInt("SubscriptionRedSpawnCount", 0) == 1)
                        {
                            PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 2);
                            GameController.instance.SpawnUIScreen("SubscriptionRed2", false, 1.75f);
                            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.episode, SubscriptionScreenTypes.red);
                        }
                        else if (PlayerPrefs.GetInt("SubscriptionRedSpawnCount", 0) == 2)
                        {
                            if (FirebaseController.remoteConfig.sub_offer_freq_ab_test == 2)
                            {
                                PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 0);
                            }
                            else
                            {
                                PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 3);
                            }
                            GameController.instance.SpawnUIScreen("SubscriptionRed3", false, 1.75f);
                            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.episode, SubscriptionScreenTypes.red);
                        }
                        else if (PlayerPrefs.GetInt("SubscriptionRedSpawnCount", 0) == 3)
                        {
                            PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 0);
                            GameController.instance.SpawnUIScreen("SubscriptionRed4", false, 1.75f);
                            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.episode, SubscriptionScreenTypes.red_white);
                        }
                    }
                }else if (!SubscriptionController.Instance.isMonthlyOfferWinbackTaken){

                    UserProfile.SetCurrentLevel(2);

                    var current_session_count = PlayerPrefs.GetInt("SubscriptionRedWinBackSessionCount", 0);
                    
                    switch (current_session_count)
                    {
                        case 3:
                        case 6:
                        case 9:
                        case 12:
                        case 15:
                            if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 0)
                            {
                                PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 1);
                                GameController.instance.SpawnUIScreen("SubscriptionRedWinback", false, 1.75f);
                            }
                            else if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 1)
                            {
                                PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 0);
                                GameController.instance.SpawnUIScreen("SubscriptionRedWinback1", false, 1.75f);
                            }
                            break;

                    }
                }

            }else if(isStoryAnim){
                UserProfile.SetCurrentLevel(2);
                GameController.instance.SpawnUIScreen("Boost", false, 1.75f);    
            }

        }else{
            // Outside the intro branch, the current level is forced to 2 and the boost screen is
            // always shown.
            UserProfile.SetCurrentLevel(2);
            isStoryAnim = false;
            GameController.instance.SpawnUIScreen("Boost", false, 1.75f); 
        }



        // Cleared before SetCurrentLevelParticle, which would otherwise hide the marker instead of
        // placing it.
        isStoryAnim = false;
        SetCurrentLevelParticle(levelContainer.transform.Find("Level-" + UserProfile.LastUnlokedLevel).transform);
        levelContainer.transform.Find("Level-" + UserProfile.LastUnlokedLevel + "/Level-Content/enable").GetComponent<Image>().sprite = lastUnlockLevelSprite;
        levelContainer.transform.Find("Level-" + UserProfile.LastUnlokedLevel + "/Level-Content/txt-level").GetComponent<Outline>().effectColor = UnlockedLevelButtonStroke;
        // Undoes the intro lock: scrolling returns, IsfirstLevelUnlock is cleared so OnEnable will
        // not replay the story, and input is held off for one more second.
        episodeScroll.GetComponent<ScrollRect>().enabled = true;
        GameController.IsfirstLevelUnlock = false;
        InputController.Instance.DisableInputForDelay(1f);
        GameUIController.instance.gameObject.GetComponent<AudioSource>().Stop();
        GameUIController.instance.gameObject.GetComponent<AudioSource>().clip = GameUIController.instance.Button;
        // Pending unlock and boost flags are cleared last, after everything above that reads them.
        EpisodeScreenManager.instance.EpisodeData._callBoostScreen = false;
        EpisodeScreenManager.instance.EpisodeData._unlockLevel = false;


    }

    /// <summary>
    /// Marks every episode uninitialized so the next enable rebuilds them, and stops the scroll
    /// poll that OnEnable started.
    /// </summary>
    void OnDisable()
    {
        SubscriptionController.OnSubscriptionStarted -= OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted -= OnSubscriptionExpired;
        episodeData.ForEach(o => o.isInitialized = false);
        CancelInvoke("ObserveEpisodeScroll");
    }

    /// <summary>
    /// Waits the given delay and then jumps the map instantly to the given level.
    /// </summary>
    IEnumerator SetScrollPositionAfterDelay(int CurrentLevel, float delay)
    {
        yield return new WaitForSeconds(delay);
        MoveEpisodeToLevel1(CurrentLevel);

    }

    /// <summary>
    /// Resets every episode's flags and calls its InitVirtialEpisode; when refreshEpisode is true,
    /// the map then jumps to the last unlocked level.
    /// </summary>
    public void SyncMapProgress(bool refreshEpisode = true)
    {
        episodeData.ForEach(o => {
            o.isInitialized = false;
            o.isActive = false;
            o.InitVirtialEpisode();
        });
        if (refreshEpisode)
            MoveEpisodeToLevel1(UserProfile.LastUnlokedLevel);
    }



    /// <summary>
    /// Polled every 0.3 seconds and acts only while the scroll has vertical velocity. Dividing by
    /// the scale gives content units, so an anchored y of -2240 at scale 0.5 becomes 4480.
    /// </summary>
    void ObserveEpisodeScroll()
    {

        if (Mathf.Abs(episodeScroll.velocity.y) > 0f)
        {
            GetEpisodeInScrollRange((int)Mathf.Abs(episodeContentRect.anchoredPosition.y / episodeScale));
           
        }
    }

    /// <summary>
    /// Each window starts 3200 below the episode's first tile and ends 6400 above it. A first tile
    /// at 4480 gives 1280 to 10880. Windows are 9600 wide while episodes are 4480 apart, so
    /// neighbouring episodes overlap and two can be active at once: position 4000 falls in both the
    /// 0 and 4480 windows.
    /// </summary>
    void SetupVelocityRange()
    {
        foreach (VirtualEpisodeContent episode in episodeData)
        {
            episode.velocityStartRange = episode.episodeBg[0].transform.localPosition.y - 3200f;
            episode.velocityEndRange = episode.velocityStartRange + 3200f + 6400f;
            if (episode.isActive)
            {
                // Already active episodes are re-initialized after their window changes.
                episode.InitVirtialEpisode();
            }
        }
    }

    /// <summary>
    /// Bounds are inclusive. Every episode is either activated or deactivated on each call, except
    /// during the story, when nothing changes.
    /// </summary>
    void GetEpisodeInScrollRange(int scrollPosition)
    {

        List<VirtualEpisodeContent> itemsToActivate = episodeData.FindAll(o => o.velocityStartRange <= scrollPosition && o.velocityEndRange >= scrollPosition);
        if(!isStoryAnim){
            foreach (VirtualEpisodeContent ep in episodeData)
            {
                if (itemsToActivate.Contains(ep)) ep.ActivateEpisode();
                else ep.DeActivateEpisode();
            }
        }
    }

    /// <summary>
    /// Styles each button in the episode from the saved level details within its level range. The
    /// runtime-episode flag is set on UserProfile from the episode number before the episode's
    /// level symbols are fetched.
    /// </summary>
    public void InitializeEpisodeContent(VirtualEpisodeContent content)
    {
        Transform levelContent1 = null;
        GameObject levelContent = null;
        var data = UserProfile.LevelDetails.FindAll(o => o.LevelNo >= content.startLevel && o.LevelNo <= content.endLevel);
        if(int.Parse(content.episodeNo) > UserProfile.instance.staticEpisodes){
            UserProfile.SetisRuntimeEpisode(true);
        }else{
            UserProfile.SetisRuntimeEpisode(false);
        }
        var lvls = LevelSymbolGetter.instance.GetLevelSymbolsForEpisode(int.Parse(content.episodeNo));
        if (content != null)
        {
            content.levelButtons.ForEach(o =>
            {
                if (o.transform != null)
                {
                    // The button's Level-Content child is reused, or a copy of levelButtonContent
                    // is created under the button when it is missing.
                    levelContent1 = o.transform.Find("Level-Content");
                    
                    levelContent = null;
                    if (levelContent1 != null) levelContent = levelContent1.gameObject;
                    else
                    {
                        levelContent = Instantiate(levelButtonContent);
                        levelContent.transform.SetParent(o.transform);
                        levelContent.transform.localScale = Vector3.one;
                        levelContent.transform.localPosition = Vector3.zero;
                        levelContent.SetActive(true);
                        levelContent.name = "Level-Content";
                    }

                    // The level number comes from the button name, for example Level-57 gives 57.
                    int levelNo = o.name.Replace("Level-", string.Empty).TryParseInt();
                    var levelText = levelContent.transform.Find("txt-level").GetComponent<Text>();
                    levelText.text = levelNo.ToString();

                    // A missing record takes the locked branch at the end; status 1 takes the
                    // unlocked path, and any other status shows the locked face.
                    var levelData = data.Find(o1 => o1.LevelNo == levelNo);
                    bool isHardlevel=false;
                    if (UserProfile.instance.HardLevelDataFromList.Contains(levelNo)){
                        isHardlevel=true;
                    }
                    if (levelData != null)
                    {
                        if (levelData.status == 1)
                        {
                            var disable = levelContent.transform.Find("disable");
                            var enable = levelContent.transform.Find("enable");
                            if (enable != null)
                            {
                                disable.gameObject.SetActive(false);
                                enable.gameObject.SetActive(true);
                                int completedLevelStar = levelData.LevelStar;
                                // The last unlocked level with no score yet is the current
                                // frontier. While an unlock is pending it keeps the locked face
                                // and gets no level symbol, its stars are hidden and the marker
                                // moves to it.
                                if (levelNo == UserProfile.LastUnlokedLevel && levelData.LevelScore <= 0)
                                {
                                    if(EpisodeScreenManager.instance.EpisodeData._unlockLevel){
                                        disable.gameObject.SetActive(true);
                                        enable.gameObject.SetActive(false);
                                    }
                                    var indexHardLevels = 0;
                                    // Hard levels use the hard sprite, the hard stroke and
                                    // HardLevelSprites; other frontier levels use the last-unlock
                                    // sprite, stroke and LastUnlockLevelSprites.
                                    if (isHardlevel)
                                    {
                                            enable.GetComponent<Image>().sprite = hardLevelSprite;
                                            levelText.GetComponent<Outline>().effectColor = HardLevelButtonStroke;
                                            if(lvls.FindIndex(x => x.level == levelNo) != -1&& !EpisodeScreenManager.instance.EpisodeData._unlockLevel)
                                            {
                                                indexHardLevels = lvls.Find(x => x.level == levelNo).levelSymbol - 1;
                                                levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().sprite = HardLevelSprites[indexHardLevels];
                                                levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().SetNativeSize();
                                            }
                                    }
                                    else
                                    {
                                        enable.GetComponent<Image>().sprite = lastUnlockLevelSprite;
                                        levelText.GetComponent<Outline>().effectColor = UnlockedLevelButtonStroke;
                                        if (lvls.FindIndex(x => x.level == levelNo) != -1&&!EpisodeScreenManager.instance.EpisodeData._unlockLevel)
                                        {
                                            indexHardLevels = lvls.Find(x => x.level == levelNo).levelSymbol - 1;
                                            levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().sprite = LastUnlockLevelSprites[indexHardLevels];
                                            levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().SetNativeSize();
                                        }
                                    }
                                    
                                    for (int i = 1; i <= 3; i++)
                                    {
                                        enable.transform.Find("star/star-"+i).gameObject.SetActive(false);
                                    }
                                    SetCurrentLevelParticle(o.transform);

                                }
                                else
                                {
                                    // Other unlocked levels are treated as completed: hard levels
                                    // keep the hard look, others use the completed sprite, stroke
                                    // and UnlockLevelSprites.
                                    var indexLevels = 0;
                                    if (isHardlevel)
                                    {
                                            enable.GetComponent<Image>().sprite = hardLevelSprite;
                                            levelText.GetComponent<Outline>().effectColor = HardLevelButtonStroke;
                                            if(lvls.FindIndex(x => x.level == levelNo) != -1)
                                            {
                                                indexLevels = lvls.Find(x => x.level == levelNo).levelSymbol - 1;
                                                levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().sprite = HardLevelSprites[indexLevels];
                                                levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().SetNativeSize();
                                            }
                                    }
                                    else
                                    {
                                        enable.GetComponent<Image>().sprite = completeLevelSprite;
                                        levelText.GetComponent<Outline>().effectColor = CompletedLevelButtonStroke;
                                        if ( lvls.FindIndex(x => x.level == levelNo) != -1)
                                        {
                                            indexLevels = lvls.Find(x => x.level == levelNo).levelSymbol - 1;
                                            levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().sprite = UnlockLevelSprites[indexLevels];
                                            levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().SetNativeSize();
                                        }
                                    }
                                    // Stars follow LevelStar, so 2 turns on star-1 and star-2 and
                                    // turns off star-3; during the first unlock or the story they
                                    // are left as they are.
                                    if (!GameController.IsfirstLevelUnlock && !isStoryAnim){
                                        for (int i = 1; i <= 3; i++)
                                        {
                                            if (i <= completedLevelStar)
                                                enable.transform.Find("star/star-"+i).gameObject.SetActive(true);
                                            else
                                                enable.transform.Find("star/star-" + i).gameObject.SetActive(false);
                                        
                                        }

                                    }
                                    
                                }

                            }
                            levelText.gameObject.SetActive(true);
                        }
                        else
                        {
                            // Here disable holds the enable child and enable holds the disable
                            // child. The swap to the locked face happens only when the unlocked
                            // face is currently showing; stars are cleared and the level text is
                            // hidden.
                            var disable = levelContent.transform.Find("enable");
                            if (disable.gameObject.activeSelf)
                            {
                                var enable = levelContent.transform.Find("disable");
                                enable.gameObject.SetActive(true);
                                if (disable != null)
                                {
                                    for (int i = 1; i <= 3; i++)
                                    {
                                        disable.transform.Find("star/star-" + i).gameObject.SetActive(false);
                                    }
                                    disable.gameObject.SetActive(false);
                                }
                                levelText.gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        // Levels with no saved record also flip to the locked face but keep their
                        // number visible, and get a lock symbol when one is listed; a levelSymbol
                        // of 0 gives index -1 and is skipped.
                        var lockindexlevel = 0;
                        var disable = levelContent.transform.Find("enable");
                        if (disable.gameObject.activeSelf)
                        {
                            var enable = levelContent.transform.Find("disable");
                            enable.gameObject.SetActive(true);
                            if (disable != null)
                            {
                                disable.transform.Find("star/star-" + 1).gameObject.SetActive(false);
                                disable.transform.Find("star/star-" + 2).gameObject.SetActive(false);
                                disable.transform.Find("star/star-" + 3).gameObject.SetActive(false);
                                disable.gameObject.SetActive(false);
                            }
                            levelText.gameObject.SetActive(true);
                        }
                        if (lvls.FindIndex(x => x.level == levelNo) != -1 )
                        {
                            lockindexlevel = lvls.Find(x => x.level == levelNo).levelSymbol - 1;
                            if (lockindexlevel != -1)
                            {
                                levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().sprite = LockLevelSprites[lockindexlevel];
                                levelContent.transform.Find("img-LevelSysmbol").GetComponent<Image>().SetNativeSize();
                            }
                        }
                    } 
            }
        });
        }
    }

    /// <summary>
    /// Shows the marker 65 units above the given button only outside the story and only when no
    /// unlock is pending; otherwise it hides it.
    /// </summary>
    void SetCurrentLevelParticle(Transform currentLevel)
    {
        if (!isStoryAnim && CurrentLevelParticle != null && currentLevel != null)
        {
            CurrentLevelParticle.localPosition = new Vector3(currentLevel.localPosition.x, currentLevel.localPosition.y + 65f, currentLevel.localPosition.z);
            CurrentLevelParticle.gameObject.SetActive(!EpisodeScreenManager.instance.EpisodeData._unlockLevel);
        }
        else
        {
            CurrentLevelParticle.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Repaints the map after levelNo unlocks. The previous level gets the completed or hard look,
    /// and its earned stars are turned on at zero scale, so they stay invisible until scaled up.
    /// </summary>
    public void SetCurrentUnlockLevelImage(int levelNo)
    {
        var prevLevel = levelContainer.transform.Find("Level-" + (levelNo - 1));
        if (prevLevel != null)
        {
            if (UserProfile.instance.HardLevelDataFromList.Contains(levelNo - 1))
            {
                    prevLevel.transform.Find("Level-Content/enable").GetComponent<Image>().sprite = hardLevelSprite;
                    prevLevel.Find("Level-Content/txt-level").GetComponent<Text>().GetComponent<Outline>().effectColor = HardLevelButtonStroke;
            }
            else
            {
                prevLevel.transform.Find("Level-Content/enable").GetComponent<Image>().sprite = completeLevelSprite;
                prevLevel.Find("Level-Content/txt-level").GetComponent<Text>().GetComponent<Outline>().effectColor = CompletedLevelButtonStroke;
            }
            var prevLevelData = UserProfile.LevelDetails.Find(o => o.LevelNo == levelNo - 1);
            if (prevLevelData != null)
            {
                for (int i = 1; i <= prevLevelData.LevelStar; i++)
                {
                    var star = prevLevel.transform.Find("Level-Content/enable/star/star-"+i);
                    star.localScale = Vector3.zero;
                    star.gameObject.SetActive(true);
                }

            }
        }
        // For levels up to 7, levels 1 through levelNo − 2 are also repainted as completed with
        // full-size stars. For levelNo 5 that is levels 1 to 3, since level 4 was handled above.
        if (levelNo <= 7){
            int lvlNo = 1;
            while(lvlNo < levelNo - 1)
            {
                var lvl = levelContainer.transform.Find("Level-" + lvlNo);
                if (lvl != null)
                {
                    var disable = lvl.transform.Find("Level-Content/disable");
                    var enable = lvl.transform.Find("Level-Content/enable");
                    var levelText = lvl.Find("Level-Content/txt-level");
                    disable.gameObject.SetActive(false);
                    enable.GetComponent<Image>().sprite = completeLevelSprite;
                    enable.gameObject.SetActive(true);
                    levelText.GetComponent<Text>().GetComponent<Outline>().effectColor = CompletedLevelButtonStroke;
                    levelText.gameObject.SetActive(true);
                    var prevLevelData = UserProfile.LevelDetails.Find(o => o.LevelNo == lvlNo);
                    if (prevLevelData != null)
                    {
                        for (int i = 1; i <= prevLevelData.LevelStar; i++)
                        {
                            var star = lvl.transform.Find("Level-Content/enable/star/star-"+i);
                            star.localScale = Vector3.one;
                            star.gameObject.SetActive(true);
                        }

                    }
                }
                lvlNo++;
            }
            
        }


        // The new level gets the hard or last-unlock look, and the marker moves to it.
        var btn = levelContainer.transform.Find("Level-" + levelNo);
        if (btn != null)
        {
            if (UserProfile.instance.HardLevelDataFromList.Contains(levelNo))
            {
                    btn.transform.Find("Level-Content/enable").GetComponent<Image>().sprite = hardLevelSprite;
                    btn.Find("Level-Content/txt-level").GetComponent<Text>().GetComponent<Outline>().effectColor = HardLevelButtonStroke;
            }
            else
            {
                btn.transform.Find("Level-Content/enable").GetComponent<Image>().sprite = lastUnlockLevelSprite;
                btn.Find("Level-Content/txt-level").GetComponent<Text>().GetComponent<Outline>().effectColor = UnlockedLevelButtonStroke;
            }
            SetCurrentLevelParticle(btn);
        }
        
    }
        

    public void MoveEpisodeToLevel(int CurrentLevel,bool doAnimate = false)
    {
    }
    /// <summary>
    /// Uses the same target math as MoveEpisodeToLevel1, but aimed at Level-35 and tweened over 3.5
    /// seconds after 2.5 seconds with Curve. Episode activation is run at once for the final
    /// position, not as the tween moves.
    /// </summary>
    public void MoveStory()
    {
        var nextLevel = levelContainer.transform.Find("Level-35");
        if (nextLevel != null)
        {
            var scale = episodeContent.transform.localScale.y;

            var height = (int)nextLevel.localPosition.y;
            var screenHeight = (int)(1136f / scale);
            var ycontentpose = (int)(-((height - (screenHeight / 4)) * scale));
            if (ycontentpose > 0) ycontentpose = 0;
            else
            {
                var maxHeight = (int)((episodeContent.GetComponent<RectTransform>().rect.size.y * scale) - 1136f);
                if (Mathf.Abs(ycontentpose) > maxHeight)
                {
                    ycontentpose = (int)(Mathf.Sign(ycontentpose) * maxHeight);
                }
            }
            episodeContent.GetComponent<RectTransform>().DOAnchorPosY(ycontentpose, 3.5f).SetDelay(2.5f).SetEase(Curve);

            int contentHeight = (int)(ycontentpose / scale);
            GetEpisodeInScrollRange(Mathf.Abs(contentHeight));
        }
    }
    /// <summary>
    /// Jumps the content so the level's y, minus a quarter of the screen height in content units,
    /// lines up with the anchor. At scale 0.5 the screen is 2272 units; a level at 3000 gives
    /// -(3000 − 568) × 0.5 = -1216. Positive targets clamp to 0, and targets beyond the content's
    /// scaled height minus 1136 clamp to that bound. The int casts truncate.
    /// </summary>
    public void MoveEpisodeToLevel1(int CurrentLevel)
    {
        var nextLevel = levelContainer.transform.Find("Level-" + CurrentLevel);
        if (nextLevel != null)
        {
            var scale = episodeContent.transform.localScale.y;

            var height = (int)nextLevel.localPosition.y;
            var screenHeight = (int)(1136f / scale);
            var ycontentpose = (int)(-((height - (screenHeight / 4)) * scale));
            if (ycontentpose > 0) ycontentpose = 0;
            else
            {
                var maxHeight = (int)((episodeContent.GetComponent<RectTransform>().rect.size.y * scale) - 1136f);
                if (Mathf.Abs(ycontentpose) > maxHeight)
                {
                    ycontentpose = (int)(Mathf.Sign(ycontentpose) * maxHeight);
                }
            }
            episodeContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, ycontentpose);

            // Converts back to unscaled units, so the episode windows are checked for the new
            // position straight away.
            int contentHeight = (int)(ycontentpose / scale);
            GetEpisodeInScrollRange(Mathf.Abs(contentHeight));
        }
    }


    /// <summary>
    /// Both handlers ignore the subscription type and only show or hide the VIP marker.
    /// </summary>
    private void OnSubscriptionStart(SubscriptionController.SubscriptionTypes type)
    {
        VIP_Object.SetActive(true);
    }

    private void OnSubscriptionExpired(SubscriptionController.SubscriptionTypes type)
    {
        VIP_Object.SetActive(false);
    }

    /// <summary>
    /// Sets the crown badge for a tournament stage: 1 and 2 bronze at 0.3 scale, 3 and 4 silver at
    /// 0.35, 5 gold at 0.3. Odd stages animate a change with star particles, and even stages set it
    /// directly. Any other stage, an empty rewards list or a tournament that is not running shrinks
    /// an active crown to zero and hides it.
    /// </summary>
    public void CrownSetOnFreame(int CrownTournamentStage){
        if(CrownTournamentManager.Instance != null && CrownTournamentManager.IsCrownTournamentRunning){
            if(CrownTournamentManager.Instance.RewardsList.Count > 0){
                switch (CrownTournamentStage)
                {
                    case 1:
                        CrownObject.SetActive(true);
                        // The pop-in tween runs when the image already has a sprite (Unity's
                        // implicit bool on the sprite) or the stored progress status is 0;
                        // otherwise the scale is set directly.
                        if(CrownObject.GetComponent<Image>().sprite || PlayerPrefs.GetInt("CurrentProgressStatus",0) == 0){

                            CrownObject.transform.DOScale(new Vector2(0.3f,0.3f), 0.35f).SetDelay(1f).OnStart(()=>{
                                setStartCrownParticles();
                            });
                        }else{
                            CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.3f,0.3f);
                        }
                        CrownObject.GetComponent<Image>().sprite = Bronze;
                        CrownObject.transform.DOScale(new Vector2(0.3f,0.3f), 0.35f).SetDelay(1f);
                        break;
                    case 2:
                        CrownObject.SetActive(true);
                        CrownObject.GetComponent<Image>().sprite = Bronze;
                        CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.3f,0.3f);
                        break;
                    case 3:
                        CrownObject.SetActive(true);
                        // The silver swap animates only from a different existing sprite: it
                        // shrinks in 0.15 seconds, adds particles, then grows to 0.35.
                        if(CrownObject.GetComponent<Image>().sprite && CrownObject.GetComponent<Image>().sprite != silver){
                            CrownObject.transform.DOScale(new Vector2(0f,0f), 0.15f).OnComplete(()=>{
                                setStartCrownParticles();
                                CrownObject.transform.DOScale(new Vector2(0.35f,0.35f), 0.35f);
                            });
                        }else{
                        CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.35f,0.35f);
                        }
                        CrownObject.GetComponent<Image>().sprite = silver;
                        break;
                    case 4:
                        CrownObject.SetActive(true);
                        CrownObject.GetComponent<Image>().sprite = silver;
                        CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.35f,0.35f);
                        break;
                    case 5:
                        CrownObject.SetActive(true);
                        // The gold swap animates unless the current sprite is named crown_1.
                        if(CrownObject.GetComponent<Image>().sprite != null && !CrownObject.GetComponent<Image>().sprite.name.Equals("crown_1")){
                            CrownObject.transform.DOScale(new Vector2(0f,0f), 0.15f).OnComplete(()=>{
                                setStartCrownParticles();
                                CrownObject.transform.DOScale(new Vector2(0.3f,0.3f), 0.35f);
                            });
                        }else{
                            CrownObject.transform.localScale = new Vector2(0.3f,0.3f);
                        }
                        CrownObject.GetComponent<Image>().sprite = gold;
                        break;
                    default:
                        if(CrownObject.activeSelf){
                            setStartCrownParticles();
                            CrownObject.transform.DOScale(new Vector2(0f,0f), 0.35f).OnComplete(()=>{
                                CrownObject.SetActive(false);
                            });
                        }
                        break;
                }
                // Resizes the image rect to the new sprite's native size; the scale set above is
                // applied on top of that.
                CrownObject.GetComponent<Image>().SetNativeSize();
            }else if(CrownObject.activeSelf){
                CrownObject.transform.DOScale(new Vector2(0f,0f), 0.35f).OnComplete(()=>{
                            CrownObject.SetActive(false);
                        });

            }
        }else if(CrownObject.activeSelf){
            CrownObject.transform.DOScale(new Vector2(0f,0f), 0.35f).OnComplete(()=>{
                            CrownObject.SetActive(false);
                        });

        }
    }

    /// <summary>
    /// Creates a star particle clone under the crown, centred with z at -1 and unit scale, and
    /// shows it.
    /// </summary>
    void setStartCrownParticles(){
        var starParticleObj = Instantiate(starParticle.gameObject);
        starParticleObj.transform.SetParent(CrownObject.transform);
        RectTransform cloneRT = starParticleObj.GetComponent<RectTransform>();
        cloneRT.localPosition = new Vector3(0,0,-1);
        cloneRT.anchoredPosition = new Vector3(0,0);
        cloneRT.localScale = Vector3.one;
        starParticleObj.gameObject.SetActive(true);
    }

}
