/*
 * Drives a side menu of settings, map list, inbox and VIP buttons, where one sub-screen at a time
 * is spawned beside it. Clicks go through SetPanelActive into managePanel, which flips
 * GameController's isSidePanelOpen flag, spawns the matching screen as a child and moves the arrow
 * marker. Tapping the open button plays a close tween; tapping another closes the current screen
 * and reopens through ActivePanel. DeActivatePanel destroys the content, pops it from
 * GameController's screen stack and resets the shared state, while OnEnable and the subscription
 * events size the panel and show or hide buttons by age and subscription.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LannoLin.Controllers;

public class RightSide_Panel : MonoBehaviour
{
    /// <summary>
    /// DeActivatePanel and SyncCompleted reset this to 0, so 0 also stands for nothing open;
    /// managePanel compares it with the tapped button to choose between closing and switching.
    /// </summary>
    [HideInInspector]
    public int currentPanel;//0 for Setting, 1 for Map, 2 for Inbox and 3 for VIP Gift Panel
    public GameObject go_Background;
    public GameObject FBBadge;
    public Sprite small_bg;
    /// <summary>
    /// Static flag that makes managePanel skip its tap sound while ActivePanel reopens a panel,
    /// because ActivePanel has already played it.
    /// </summary>
    public static bool TestSound = false;

    /// <summary>
    /// Last button passed to managePanel; the Escape key replays it so the same toggle closes the
    /// open panel.
    /// </summary>
    private Button ClickedButton;

    /// <summary>
    /// Set by the Escape path so SetPanelActive passes it as IgnoreTouch and skips the input checks
    /// once; cleared right after the call.
    /// </summary>
    bool IsBackbuttonPressed;
    /// <summary>
    /// True from the open tween until a close, so switching between panels doesn't replay the open
    /// animation, sound or background.
    /// </summary>
    bool IsSidePanelAnimStart;
    /// <summary>
    /// Each content field holds its spawned screen only while that panel is open; DeActivatePanel
    /// destroys one and clears all four.
    /// </summary>
    Transform SettingContent;//Setting content
    Transform MapContent;//Map content
    Transform MessageContent;//Message Content
    Transform VIPGiftContent;//VIP Gift Content
    /// <summary>
    /// Episode id kept between onChangeMap and the delayed MapChange call.
    /// </summary>
    int MapNumber = 1;
    private void Start()
    {
        // Under-13 players get the small background and no inbox button; without any subscription
        // the panel also shrinks to 180 high.
        if (!Constants.isAgeAbove13)
        {
            transform.Find("right-side-panel").GetComponent<Image>().sprite = small_bg;
            if (!Singleton<SubscriptionController>.Instance.isSubscriptionAvailable)
            {
                transform.Find("right-side-panel").GetComponent<RectTransform>().sizeDelta = new Vector2(88, 180);
            }
            transform.Find("right-side-panel/btn-inbox").gameObject.SetActive(false);
        }
    }
    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable so the panel resizes when a subscription starts
        // or ends while shown; removing with a new delegate works because delegates with the same
        // target and method compare equal.
        SubscriptionController.OnSubscriptionStarted += new System.Action<SubscriptionController.SubscriptionTypes>(OnSubscriptionStart);
        SubscriptionController.OnSubscriptionCompleted += new System.Action<SubscriptionController.SubscriptionTypes>(OnSubscriptionExpired);
        // Any active subscription shows VIP at 362 high; under-13 players get 268 instead, the
        // inbox button being hidden for them.
        if (Singleton<SubscriptionController>.Instance.isWeeklySubscriptionAvailable || Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable || Singleton<SubscriptionController>.Instance.isMonthlyRescueSubscriptionAvailable)
        {
           
                transform.Find("right-side-panel").GetComponent<RectTransform>().sizeDelta = new Vector2(88, 362);
                transform.Find("right-side-panel/btn-vip").gameObject.SetActive(true);
            
            if (!Constants.isAgeAbove13)
            {
                transform.Find("right-side-panel").GetComponent<RectTransform>().sizeDelta = new Vector2(88, 268);
            }
        }
        else if (!Constants.isAgeAbove13)
        {
            // Under 13 with no subscription: the height depends on whether VIP is still active
            // from an earlier state, 268 if so and 180 if not; both hide the inbox.
            if (transform.Find("right-side-panel/btn-vip").gameObject.activeSelf)
            {
                transform.Find("right-side-panel").GetComponent<Image>().sprite = small_bg;
                transform.Find("right-side-panel").GetComponent<RectTransform>().sizeDelta = new Vector2(88, 268);
                transform.Find("right-side-panel/btn-inbox").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("right-side-panel").GetComponent<RectTransform>().sizeDelta = new Vector2(88, 180);
                transform.Find("right-side-panel/btn-inbox").gameObject.SetActive(false);
            }
        }
        else
        {
            // 13 or older with no subscription: VIP hidden, inbox kept, 268 high.
            transform.Find("right-side-panel").GetComponent<RectTransform>().sizeDelta = new Vector2(88, 268);
            transform.Find("right-side-panel/btn-vip").gameObject.SetActive(false);
        }
        go_Background.SetActive(false);
    }
    void GameController_OnBackButtonPressedEvent()
    {
        // Marks the call as coming from the back key and replays the last clicked button, which
        // toggles the open panel closed.
        IsBackbuttonPressed = true;
        SetPanelActive(ClickedButton);
    }
    private void OnDisable()
    {
        go_Background.SetActive(false);
        SubscriptionController.OnSubscriptionStarted -= new System.Action<SubscriptionController.SubscriptionTypes>(OnSubscriptionStart);
        SubscriptionController.OnSubscriptionCompleted -= new System.Action<SubscriptionController.SubscriptionTypes>(OnSubscriptionExpired);
    }
    void OnSubscriptionStart(SubscriptionController.SubscriptionTypes type)
    {       
        // Unlike OnEnable, these two handlers ignore age and the subscription type: a start always
        // sets 362 with VIP shown, an end always sets 268 with VIP hidden.
        transform.Find("right-side-panel").GetComponent<RectTransform>().sizeDelta = new Vector2(88, 362);
        transform.Find("right-side-panel/btn-vip").gameObject.SetActive(true);
    }
    void OnSubscriptionExpired(SubscriptionController.SubscriptionTypes type)
    {
        transform.Find("right-side-panel").GetComponent<RectTransform>().sizeDelta = new Vector2(88, 268);
        transform.Find("right-side-panel/btn-vip").gameObject.SetActive(false);
    }

    private void Update()
    {
        // Escape closes the panel only when input is allowed, a panel is open and one of the four
        // panel screens is on top of the stack, not when another screen sits above it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (InputController.canInput)
            {
                if (GameController.instance.isSidePanelOpen)
                {
                    if (isSidePenalScreen(GameController.instance.PeekScreen().name))
                    {
                        GameController_OnBackButtonPressedEvent();
                    }
                }
            }
        }
    }
    bool isSidePenalScreen(string name)
    {
        // These names must match the screens spawned in managePanel.
        if (name.Equals("Setting") || name.Equals("FriendsProgress")||name.Equals("Facebook-Inbox")||name.Equals("VipGiftPack"))
        {
            return true;
        }
        return false;
    }

    public void UpdateBadge(int Number)
    {
        // Zero hides the badge; any other value, negatives included, is shown as text.
        if (Number == 0)
        {
            FBBadge.SetActive(false);
        }
        else
        {
            FBBadge.SetActive(true);
            FBBadge.transform.Find("txt-badge").GetComponent<Text>().text = Number.ToString();
        }
    }

    /// <summary>
    /// Toggles the side panel for a button. It runs only when no story animation plays and input is
    /// allowed, unless IgnoreTouch is set by the back key or ActivePanel. Flipping isSidePanelOpen
    /// picks the branch: true spawns the button's screen; false either closes the same panel or,
    /// for a different button, removes the current one and reopens with the new one.
    /// </summary>
    void managePanel(Button button, bool IgnoreTouch = false)
    {
        if ((EpisodeScrollManager.isStoryAnim == false && InputController.canInput) || IgnoreTouch)
        {
            ClickedButton = button;
            // The flip comes before the branch, so a closed state goes to the open path and an
            // open state to the close path.
            GameController.instance.isSidePanelOpen = !GameController.instance.isSidePanelOpen;
            Singleton<InputController>.Instance.DisableInputForDelay(0.45f);
            //TestSound will be true when panel opens from the function ActivePanel
            if (!TestSound)
            {
                GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle, true);
            }

            if (GameController.instance.isSidePanelOpen)
            {
                // right side panel screen opemn
                switch (button.name.ToString())
                {
                    case "btn-settings-main":
                        SettingContent = GameController.instance.SpawnUIScreen("Setting").transform;
                        SettingContent.SetParent(transform);
                        SettingContent.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(577.800f, -380, 0);
                        currentPanel = 0;
                        button.transform.Find("img-arrow").gameObject.SetActive(true);
                        button.transform.parent.Find("btn-map-list/img-arrow").gameObject.SetActive(false);
                        button.transform.parent.Find("btn-inbox/img-arrow").gameObject.SetActive(false);
                        button.transform.parent.Find("btn-vip/img-arrow").gameObject.SetActive(false);
                        SettingContent.SetSiblingIndex(1);
                        break;
                    case "btn-map-list":
                        MapContent = GameController.instance.SpawnUIScreen("FriendsProgress").transform;
                        MapContent.SetParent(transform);
                        MapContent.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(577.800f, -360f, 0);
                        currentPanel = 1;
                        button.transform.Find("img-arrow").gameObject.SetActive(true);
                        button.transform.parent.Find("btn-settings-main/img-arrow").gameObject.SetActive(false);
                        button.transform.parent.Find("btn-inbox/img-arrow").gameObject.SetActive(false);
                        button.transform.parent.Find("btn-vip/img-arrow").gameObject.SetActive(false);
                        MapContent.SetSiblingIndex(1);
                        break;
                    case "btn-inbox":
                        MessageContent = GameController.instance.SpawnUIScreen("Facebook-Inbox").transform;
                        MessageContent.SetParent(transform);
                        MessageContent.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(577.800f, -321f, 0);
                        currentPanel = 2;
                        button.transform.Find("img-arrow").gameObject.SetActive(true);
                        button.transform.parent.Find("btn-map-list/img-arrow").gameObject.SetActive(false);
                        button.transform.parent.Find("btn-settings-main/img-arrow").gameObject.SetActive(false);
                        button.transform.parent.Find("btn-vip/img-arrow").gameObject.SetActive(false);
                        MessageContent.SetSiblingIndex(1);
                        break;
                    case "btn-vip":
                        VIPGiftContent = GameController.instance.SpawnUIScreen("VipGiftPack").transform;
                        VIPGiftContent.SetParent(transform);
                        VIPGiftContent.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(577.800f, -354f, 0);
                        currentPanel = 3;
                        button.transform.Find("img-arrow").gameObject.SetActive(true);
                        button.transform.parent.Find("btn-map-list/img-arrow").gameObject.SetActive(false);
                        button.transform.parent.Find("btn-settings-main/img-arrow").gameObject.SetActive(false);
                        button.transform.parent.Find("btn-inbox/img-arrow").gameObject.SetActive(false);
                        VIPGiftContent.SetSiblingIndex(1);
                        break;

                }
                // Background, sound and open tween "0" run only for the first panel opened;
                // switching keeps the already visible panel as it is.
                if (!IsSidePanelAnimStart)
                {
                    go_Background.SetActive(true);
                    IsSidePanelAnimStart = true;
                    GameUIController.instance.PlaySidePanelPopupSound();
                    GetComponent<DOTweenAnimation>().DORestartById("0");
                }
            }
            else
            {

                // Maps the tapped button to the same numbers as currentPanel; an unknown name
                // leaves 0.
                int isClosedContentNumber = 0;//0 for setting, 1 for map, 2 for inbox and 3 for VIP gift content
                //right side panel screen close
                switch (button.name.ToString())
                {
                    case "btn-settings-main":
                        isClosedContentNumber = 0;
                        break;
                    case "btn-map-list":
                        isClosedContentNumber = 1;
                        break;
                    case "btn-inbox":
                        isClosedContentNumber = 2;
                        break;
                    case "btn-vip":
                        isClosedContentNumber = 3;
                        break;
                }
                GameController.instance.isSidePanelOpen = false;




                // Same button: play close tween "1" and destroy the content after 0.35 s.
                // Different button, for example map open (1) and inbox tapped: the map content is
                // removed at once, input is re-enabled, and ActivePanel reopens with the inbox
                // button.
                if (currentPanel == isClosedContentNumber)
                {
                    go_Background.SetActive(false);
                    IsSidePanelAnimStart = false;
                    GetComponent<DOTweenAnimation>().DORestartById("1");
                    StartCoroutine(DeActivatePanel(currentPanel, 0.35f));
                }
                else
                {
                    // Order matters: DeActivatePanel clears all content fields and the open flag,
                    // so it has to finish before ActivePanel's managePanel call spawns the new
                    // screen.
                    StartCoroutine(DeActivatePanel(currentPanel, 0));//close
                    Singleton<InputController>.Instance.EnableInput();
                    StartCoroutine(ActivePanel(button));//open
                }
            }
        }
    }

    IEnumerator ActivePanel(Button obj)
    {
        // Plays the tap itself and sets TestSound so managePanel skips a second one; the zero wait
        // defers the reopen to a later frame, and IgnoreTouch skips the input and story-animation
        // checks.
        GameUIController.instance.OnButtonTap(obj, GameUIController.ButtonType.Orange_Circle, true);
        TestSound = true;
        yield return new WaitForSeconds(0f);
        managePanel(obj, true);
        TestSound = false;
    }

    public void SetPanelActive(Button clickedButton)
    {
        // Entry point for clicks; a normal click passes false, so the input checks apply.
        managePanel(clickedButton, IsBackbuttonPressed);
        IsBackbuttonPressed = false;
    }

    public IEnumerator DeActivatePanel(int SelectPanel, float delay)
    {
        // After the delay it destroys only the content for SelectPanel and pops one screen if that
        // content exists, then resets currentPanel, the open flag and all four content references
        // whichever panel was closed.
        yield return new WaitForSeconds(delay);
        switch (SelectPanel)
        {
            case 0:
                if (SettingContent != null)
                {
                    Destroy(SettingContent.gameObject);
                    GameController.instance.PopScreeen();
                }
                break;
            case 1:
                if (MapContent != null)
                {
                    Destroy(MapContent.gameObject);
                    GameController.instance.PopScreeen();
                }
                break;
            case 2:
                if (MessageContent != null)
                {
                    Destroy(MessageContent.gameObject);
                    GameController.instance.PopScreeen();
                }
                break;
            case 3:
                if (VIPGiftContent != null)
                {
                    Destroy(VIPGiftContent.gameObject);
                    GameController.instance.PopScreeen();
                }
                break;
        }
        currentPanel = 0;
        GameController.instance.isSidePanelOpen = false;
        SettingContent = null;
        MapContent = null;
        MessageContent = null;
        VIPGiftContent = null;
    }
    public void SubscriptionRewardCheck()
    {
    }
    public void SyncCompleted()
    {
        // Resets the open state as DeActivatePanel does, but destroys and pops nothing.
        go_Background.SetActive(false);
        currentPanel = 0;
        GameController.instance.isSidePanelOpen = false;
    }
    /// <summary>
    /// Plays close tween "1" and blocks input for 1 s. Normally the content is destroyed after 0.35
    /// s; with isLoginCalled only the state is reset after the same delay, leaving the content and
    /// screen stack untouched.
    /// </summary>
    public void onClosePresses(bool isLoginCalled = false)
    {
        go_Background.SetActive(false);
        IsSidePanelAnimStart = false;
        GetComponent<DOTweenAnimation>().DORestartById("1");
        Singleton<InputController>.Instance.DisableInputForDelay(1f);
        if (!isLoginCalled)
        {
            StartCoroutine(DeActivatePanel(currentPanel, 0.35f));
        }
        else
        {
            Invoke("SyncCompleted", 0.35f);
        }
    }
    /// <summary>
    /// Plays tween "2" and removes the current content on a later frame, with no input block or
    /// sound; onExitEpisode and onChangeMap call it before their delayed step.
    /// </summary>
    public void Close_Restart()
    {
        go_Background.SetActive(false);
        IsSidePanelAnimStart = false;
        GetComponent<DOTweenAnimation>().DORestartById("2");
        StartCoroutine(DeActivatePanel(currentPanel, 0f));
    }
    public void onExitEpisode()
    {
        Close_Restart();
        // The top screen is despawned 0.5 s later, after the close tween has started.
        Invoke("ExitEpisode", 0.5f);
    }
    void ExitEpisode()
    {
        GameController.instance.DespawnUIScreen(true);
    }
    public void onChangeMap(int EpisodeId)
    {
        // Stored in a field because Invoke cannot pass arguments to MapChange.
        MapNumber = EpisodeId;
        Close_Restart();
        Invoke("MapChange", 0.2f);
    }
    void MapChange()
    {
        // The coroutine is started on this object and moves the episode map to MapNumber.
        StartCoroutine(EpisodeScreen.instance.UpdateMapPosition(MapNumber));
    }
}
