/*
 * Drives the map of levels for the current special theme. Start reads that theme's level records
 * and styles each button in episodeData by its status, by whether it is a hard level and by
 * whether it is the last unlocked level, then moves one shared particle marker onto the current
 * level. SetCurrentUnlockLevelImage later restyles the level just finished and the newly unlocked
 * one, and MoveEpisodeToLevel scrolls the content to bring a level into view. OnEnable and
 * OnDisable add and remove the subscription handlers that show or hide the VIP object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EpisodeScrollManager_Event : MonoBehaviour {

    /// <summary>
    /// Only the first instance to wake is stored here; later instances leave it unchanged.
    /// VirtualEpisodeContent_Event calls back through this field.
    /// </summary>
    public static EpisodeScrollManager_Event Instance;

    public GameObject episodeContent, levelContainer;
    public ScrollRect episodeScroll;

    bool isScrolling;
    [HideInInspector]
    public float episodeScale = 1;

    RectTransform episodeContentRect;

    [SerializeField] VirtualEpisodeContent_Event episodeData;

    [SerializeField] GameObject levelButtonContent;

    [SerializeField] Color CompletedLevelButtonStroke;
    [SerializeField] Color UnlockedLevelButtonStroke;
    [SerializeField] Color LockedLevelButtonStroke;
    [SerializeField] Color HardLevelButtonStroke;

    [SerializeField] Sprite completeLevelSprite, lastUnlockLevelSprite, lockedlevelSprite, hardLevelSprite;

    [SerializeField] GameObject VIP_Object;
    public Transform CurrentLevelParticle;


    public Sprite GetlastUnlockLevelSprite {
        get {
            return lastUnlockLevelSprite;
        }
    }

    public Sprite GetHardLevelSprite {
        get {
            return hardLevelSprite;
        }
    }

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }

        episodeContentRect = episodeContent.GetComponent<RectTransform>();
    }

    /// <summary>
    /// After subscribing, the current subscription state is applied at once, so the VIP object is
    /// right even if no event fires while enabled. Both handlers ignore the type argument.
    /// </summary>
    private void OnEnable()
    {
        SubscriptionController.OnSubscriptionStarted += OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted += OnSubscriptionExpired;

        if(Singleton<SubscriptionController>.Instance.isSubscriptionAvailable)
        {
            OnSubscriptionStart(SubscriptionController.SubscriptionTypes.DailyOffer);
        }
        else
        {
            OnSubscriptionExpired(SubscriptionController.SubscriptionTypes.DailyOffer);
        }
    }

    void OnSubscriptionStart(SubscriptionController.SubscriptionTypes type)
    {
        VIP_Object.SetActive(true);
    }

    void OnSubscriptionExpired(SubscriptionController.SubscriptionTypes type)
    {
        VIP_Object.SetActive(false);
    }

    void Start() {
        episodeScale = episodeContent.transform.localScale.y;
        InitializeEpisodeContent();
    }

    /// <summary>
    /// Each button's level number comes from its name with "Level-" removed; for example "Level-7"
    /// gives 7, and its content is looked up at "Level-7/Level-Content" under
    /// EpisodeScreenManager's container. Only levels whose record for the running theme has status
    /// 1 are switched from the disabled to the enabled visual; other levels get only their number
    /// text.
    /// </summary>
    public void InitializeEpisodeContent() {
        string theme = UserProfile.instance.GetCurrentRunningSpecialTheme();
        List<LevelData> themeLevels = UserProfile.ThemelevelDetails.FindAll(o => o.Theme == theme);

        episodeData.levelButtons.ForEach(levelButton => {
            if (levelButton.transform != null) {
                Transform content = EpisodeScreenManager.instance._container_episodeLevel.Find("Level-" + levelButton.name.Replace("Level-", string.Empty).TryParseInt() + "/Level-Content");
                int levelNo = levelButton.name.Replace("Level-", string.Empty).TryParseInt();
                LevelData levelData = themeLevels.Find(o => o.LevelNo == levelNo);

                bool isHardLevel = false;
                if (SetHardLevelData.instance.HardThemeLevelList.Contains(levelNo))
                {
                    isHardLevel = true;
                }

                Text txtLevel = content.transform.Find("txt-level").GetComponent<Text>();

                txtLevel.text = levelNo.ToString();

                if (levelData != null && levelData.status == 1) {
                    Transform disable = content.transform.Find("disable");
                    Transform enable = content.transform.Find("enable");

                    if (enable != null) {
                        disable.gameObject.SetActive(false);
                        enable.gameObject.SetActive(true);

                        int levelStar = levelData.LevelStar;

                        // Hard beats last-unlocked, which beats completed. Hard levels show stars
                        // and also take the particle. Each call reparents the same particle, so it
                        // ends on the last matching button processed.
                        if (isHardLevel)
                        {
                            enable.GetComponent<Image>().sprite = hardLevelSprite;

                            txtLevel.GetComponent<Outline>().effectColor = HardLevelButtonStroke;

                            // Stars are named star-1 to star-N under "star". LevelStar 3 turns on
                            // star-1 to star-3, and LevelStar 0 turns on none. The last-unlocked
                            // branch turns on no stars.
                            for (int i = 1; i <= levelStar; ++i) {
                                enable.transform.Find("star/star-" + i).gameObject.SetActive(true);
                            }
                            SetCurrentLevelParticle(levelButton.transform);
                        }
                        else if (levelNo == UserProfile.Theme_LastUnlokedLevel) {
                            enable.GetComponent<Image>().sprite = lastUnlockLevelSprite;

                            txtLevel.GetComponent<Outline>().effectColor = UnlockedLevelButtonStroke;

                            SetCurrentLevelParticle(levelButton.transform);
                        }
                        else {
                            enable.GetComponent<Image>().sprite = completeLevelSprite;

                            txtLevel.GetComponent<Outline>().effectColor = CompletedLevelButtonStroke;

                            for (int i = 1; i <= levelStar; ++i) {
                                enable.transform.Find("star/star-" + i).gameObject.SetActive(true);
                            }
                        }

                        // This runs after the sprite swap, so the image takes the size of
                        // whichever sprite was chosen.
                        enable.GetComponent<Image>().SetNativeSize();
                    }

                    txtLevel.text = levelNo.ToString();
                    txtLevel.gameObject.SetActive(true);
                }
            }
        });
    }

    /// <summary>
    /// Reparents the single shared particle to the given button and places it 13 units above that
    /// button's pivot. Nothing happens if either transform is null.
    /// </summary>
    public void SetCurrentLevelParticle(Transform currentLevel) {
        if (CurrentLevelParticle != null && currentLevel != null) {
            CurrentLevelParticle.SetParent(currentLevel);
            CurrentLevelParticle.localPosition = new Vector2(0, 13);
            CurrentLevelParticle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Given the newly unlocked level N, this styles N-1 as completed (or hard) and N as current.
    /// Buttons are looked up under levelContainer, not the container used by
    /// InitializeEpisodeContent.
    /// </summary>
    public void SetCurrentUnlockLevelImage(int levelNo) {
        Transform prevLevel = levelContainer.transform.Find("Level-" + (levelNo - 1));
        if (prevLevel != null) {

            if (SetHardLevelData.instance.HardThemeLevelList.Contains(levelNo - 1))
            {
                prevLevel.transform.Find("Level-Content/enable").GetComponent<Image>().sprite = hardLevelSprite;
                prevLevel.Find("Level-Content/txt-level").GetComponent<Text>().GetComponent<Outline>().effectColor = HardLevelButtonStroke;
            }
            else
            {
                prevLevel.transform.Find("Level-Content/enable").GetComponent<Image>().sprite = completeLevelSprite;
                prevLevel.Find("Level-Content/txt-level").GetComponent<Text>().GetComponent<Outline>().effectColor = CompletedLevelButtonStroke;
            }

            prevLevel.transform.Find("Level-Content/enable").GetComponent<Image>().SetNativeSize();

            // The star count comes from the record for N-1 under the running theme; if there is no
            // record, no stars are shown.
            LevelData levelData = UserProfile.ThemelevelDetails.Find(o => o.LevelNo == (levelNo - 1) && o.Theme == UserProfile.instance.GetCurrentRunningSpecialTheme());
            if (levelData != null) {
                for (int i = 1; i <= levelData.LevelStar; ++i) {
                    Transform starsTransform = prevLevel.transform.Find("Level-Content/enable/star/star-" + i);
                    // Stars are turned on at zero scale, so they stay invisible until something
                    // scales them up.
                    starsTransform.localScale = Vector3.zero;
                    starsTransform.gameObject.SetActive(true);
                }
            }
        }

        Transform currentLevel = levelContainer.transform.Find("Level-" + levelNo);
        if (currentLevel != null) {
            // A hard level keeps the hard sprite and stroke even when it is the current level.
            if (SetHardLevelData.instance.HardThemeLevelList.Contains(levelNo))
            {
                currentLevel.transform.Find("Level-Content/enable").GetComponent<Image>().sprite = hardLevelSprite;
                currentLevel.Find("Level-Content/txt-level").GetComponent<Text>().GetComponent<Outline>().effectColor = HardLevelButtonStroke;
            }
            else
            {
                currentLevel.transform.Find("Level-Content/enable").GetComponent<Image>().sprite = lastUnlockLevelSprite;
                currentLevel.Find("Level-Content/txt-level").GetComponent<Outline>().effectColor = UnlockedLevelButtonStroke;
            }

            currentLevel.transform.Find("Level-Content/enable").GetComponent<Image>().SetNativeSize();
            SetCurrentLevelParticle(currentLevel);
        }
    }


    /// <summary>
    /// For example, with scale 2 and a level at y 1000, blockHeight = 1136 / 2 = 568 and finalYPos
    /// = -((1000 - 284) * 2) = -1432. The clamp stops the content moving past 0: a level at y 200
    /// gives 168, which becomes 0. Missing levels are ignored.
    /// </summary>
    public void MoveEpisodeToLevel(int CurrentLevel, bool doAnimate = false) {
        Transform level = levelContainer.transform.Find("Level-" + CurrentLevel);
        if (level != null) {
            isScrolling = true;

            float scale = episodeContent.transform.localScale.y;
            int levelYPos = (int)level.localPosition.y;

            int blockHeight = (int)(1136 / scale);

            int finalYPos = (int)-((levelYPos - (blockHeight / 2)) * scale);

            if (finalYPos > 0) {
                finalYPos = 0;
            }

            // Without animation the position is set at once; otherwise DOTween moves it over one
            // second.
            if (!doAnimate) {
                episodeContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, finalYPos);
            }
            else {
                episodeContent.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, finalYPos), 1);
            }
        }
    }

    private void OnDisable() {
        SubscriptionController.OnSubscriptionStarted -= OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted -= OnSubscriptionExpired;

        // The tournament running flag is cleared on disable unless the screen name is "Boost".
        if (GameController.instance.TournamentScreenName != "Boost")
        {
            Singleton<TournamentManager>.Instance.IsTournamentLevelRunning = false;
        }
    }
}

[Serializable]
public class VirtualEpisodeContent_Event {
    public List<GameObject> levelButtons;

    public void InitVirtialEpisode()
    {
        EpisodeScrollManager_Event.Instance.InitializeEpisodeContent();
    }
}
