/*
 * Drives the settings panel. Each enable logs the screen and switches to a compact layout for
 * users not above 13. It also subscribes to locale, Facebook login and logout events and, while
 * logged out, to avatar-change events, and restores labels, the short user id and checkmarks from
 * UserProfile and PlayerPrefs. Button handlers share one pattern: they act only when
 * InputController.canInput is true, lock input for a short delay, play tap feedback through
 * GameUIController and usually Invoke the real action by name 0.1–0.3 s later. Most actions close
 * the parent RightSide_Panel and then spawn another screen through GameController.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LannoLin.Controllers;

public class Settings_Screen : MonoBehaviour
{
    /// <summary>
    /// SetLanguageFlag gives both flag images the current locale's flag, or hides both of their
    /// parents together.
    /// </summary>
    public Image languageFlag;
    public Image language_Flag;
    [SerializeField] private Transform BtnFacebookConnect;
    [SerializeField] private GameObject BtnSupport;
    public Text version;
    public Text UserId;
    public Image img_Mark;
    public Button btnNotification;
    public Button btnShapeOfBubble;
    public Transform AvatarPanel;
    [SerializeField] private GameObject PersonalizeExperiane;

    /// <summary>
    /// Read only by ToggleNotification to choose which status to store.
    /// </summary>
    public bool isNotificationNeed = true;
    private void OnEnable()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.settings.ToString());
        // Users not above 13 get a compact layout: the support button is hidden, the content is
        // moved and resized, scrolling is turned off, the divider is hidden and the particles are
        // rescaled.
        if(!Constants.isAgeAbove13)
        {
            BtnSupport.SetActive(false);
            transform.Find("Main-Content").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 159);
            transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(497, 603);
            transform.Find("Main-Content/Container").GetComponent<ScrollRect>().enabled = false;
            transform.Find("Main-Content/Container").GetComponent<RectTransform>().sizeDelta = new Vector2(470, 400);
            transform.Find("Main-Content/img-line").gameObject.SetActive(false);
            transform.Find("Main-Content/board particles").localScale = new Vector3(5,6,1);
        }
        else
        {
            BtnSupport.SetActive(true);
        }
        // These three subscriptions are removed in OnDisable, so each enable adds them once.
        LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
        FacebookManager.OnLoginCompleted += OnLoginCompleted;
        FacebookManager.OnLogoutCompleted += OnLogoutCompleted;
        // The avatar panel is shown only when the user is not logged in to Facebook, and only then
        // does it follow avatar changes.
        if(!Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            AvatarPanel.gameObject.SetActive(true);
            SelectAvatar.OnDataChanged += OnAvatarChanged;
        }
        else
        {
            AvatarPanel.gameObject.SetActive(false);
        }

        if(Constants.isAgeAbove13)
        {
            UserId.gameObject.transform.parent.gameObject.SetActive(true);
        }
        version.text = "V " + UserProfile.instance.AppVersion;
        // The Facebook button is refreshed 0.1 s later rather than at once.
        Invoke("UpdateFacebookButton", 0.1f);
        Invoke("SetVersionNo", 0.2f);
        // SetNotificationStatus stores the inverse of its argument, so reading 0 (true) writes 0
        // back and reading 1 writes 1. The key keeps its value and is created as 0 if it is
        // absent.
        SetNotificationStatus(PlayerPrefs.GetInt("isNotification", 0) == 0 ? true : false);

        // Shows the last two '-' parts of the text after the first ':' of the unique id, so
        // "x:a-b-c" gives "b-c". This happens only when the id has at least 15 characters and the
        // user is above 13. That segment needs at least one '-', or temp.Length - 2 is negative
        // and indexing throws.
        if (UserProfile.uniqueId != string.Empty  && UserProfile.uniqueId != string.Empty && Constants.isAgeAbove13 && UserProfile.uniqueId.Length >= 15)
        {
            string[] temp = UserProfile.uniqueId.Split(':');
            if (temp.Length > 1)
            {
                temp = temp[1].Split('-');
                // Only the EN locale gets the localized label prefix; every other locale shows the
                // bare id part.
                if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale != "EN")
                {
                    UserId.text = temp[temp.Length-2]+"-"+ temp[temp.Length - 1];
                }
                else
                {
                    UserId.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtUserId") + ": " + temp[temp.Length - 2] + "-" + temp[temp.Length - 1];
                }
                    
            }
        }
        // The checkmarks mirror PlayerPrefs: notifications default to on (1), and bubble shape
        // defaults to off (0).
        if (PlayerPrefs.GetInt("notificationsEnabled", 1) == 0)
        {
            btnNotification.transform.Find("Image-icon-1/img-checkmark").gameObject.SetActive(false);
        }
        else
        {
            btnNotification.transform.Find("Image-icon-1/img-checkmark").gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt("ShapeOfBubbleEnabled", 0) == 0)
        {
            btnShapeOfBubble.transform.Find("Image-icon-1/img-checkmark").gameObject.SetActive(false);
        }
        else
        {
            btnShapeOfBubble.transform.Find("Image-icon-1/img-checkmark").gameObject.SetActive(true);
        }

        if (!Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            OnAvatarChanged();
        }
    }

    private void OnLocaleChanged(Locale locale)
    {
    }

    /// <summary>
    /// Removing the handler before adding it keeps OnAvatarChanged registered once, even if it was
    /// already subscribed.
    /// </summary>
    private void OnLogoutCompleted(bool isSuccess)
    {
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        if (!Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            AvatarPanel.gameObject.SetActive(true);
            SelectAvatar.OnDataChanged -= OnAvatarChanged;
            SelectAvatar.OnDataChanged += OnAvatarChanged;
        }
        else
        {
            AvatarPanel.gameObject.SetActive(false);
        }

        if (!Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            OnAvatarChanged();
        }
        Invoke("UpdateFacebookButton",0.5f);
    }

    public void OnUserIdCopyButtonClicked(Transform button)
    {
        if(InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
            Invoke("OnCopyId",0.3f);
        }
    }

    /// <summary>
    /// Copies the short id to the system clipboard and shows a toast. Unity names instantiated
    /// objects with a "(Clone)" suffix, so finding CustomToast(Clone) under the canvas means a
    /// toast is already showing and no second one is made.
    /// </summary>
    private void OnCopyId()
    {
        GUIUtility.systemCopyBuffer = UserProfile.instance.GetShortUniqueId();
        if (GameController.instance.UICanvas.transform.Find("CustomToast(Clone)") == null)
        {
            GameObject ToastObj = Instantiate(Resources.Load("Prefabs/UIScreens 1/CustomToast")) as GameObject;
            ToastObj.transform.SetParent(GameController.instance.UICanvas.transform);
            // Scale is reset after reparenting to the canvas, and the toast is placed 590 units
            // below its anchor.
            ToastObj.transform.localScale = Vector3.one;
            ToastObj.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -590f, 0);
        }
    }

    /// <summary>
    /// Counts the available locales. With two or more, the current flag is shown on both images;
    /// with fewer, both flag holders are hidden.
    /// </summary>
    private void SetLanguageFlag()
    {
        int count = 0;
        foreach (Locale locale in Singleton<LocaleManager>.Instance.locales)
        {
            if (locale.isAvailable)
                count++;
        }

        if (count >= 2)
        {
            Locale localeData = Singleton<LocaleManager>.Instance.GetCurrentLocale();
            languageFlag.sprite = localeData.languageFlag;
            language_Flag.sprite = localeData.languageFlag;
        }
        else
        {
            languageFlag.transform.parent.gameObject.SetActive(false);
            language_Flag.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The label and sibling order change only when the button is assigned and the device is
    /// online. Logged in shows the logout text and moves the button last; logged out shows the
    /// login text and moves it first. Visibility then follows isFacebookAvaiable.
    /// </summary>
    private void UpdateFacebookButton()
    {
        if (BtnFacebookConnect != null && UserProfile.instance.isInternetAvailable())
        {
            if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
            {
                BtnFacebookConnect.Find("txt-ConnectTofb").GetComponent<Text>().setTextWithID("txt_logout");
                BtnFacebookConnect.SetAsLastSibling();
            }
            else
            {
                BtnFacebookConnect.Find("txt-ConnectTofb").GetComponent<Text>().setTextWithID("txt_fb_login");
                BtnFacebookConnect.SetAsFirstSibling();
            }
        }

        if(!Constants.isFacebookAvaiable)
        {
            BtnFacebookConnect.gameObject.SetActive(false);
        }
        else
        {
            BtnFacebookConnect.gameObject.SetActive(true);
        }
    }

    public void SetVersionNo()
    {
        if (UserProfile.uniqueId != string.Empty && UserProfile.uniqueId != string.Empty && UserProfile.uniqueId.Length >= 15)
        {
            string[] temp = UserProfile.uniqueId.Split(':');
            if (temp.Length > 1)
            {
                temp = temp[1].Split('-');
                if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale != "EN")
                {
                   
                }
                else
                {
                    
                }
            }
        }
    }

    /// <summary>
    /// Runs when a login attempt ends. On success the avatar panel is shown or hidden by login
    /// state; then the avatar display is refreshed if still logged out, and the button label is
    /// updated after 0.5 s.
    /// </summary>
    private void OnLoginCompleted(bool isSuccess)
    {
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        if (isSuccess)
        {
            if (!Singleton<FacebookManager>.Instance.isUserLoggedIn())
            {
                AvatarPanel.gameObject.SetActive(true);
                SelectAvatar.OnDataChanged += OnAvatarChanged;
            }
            else
            {
                AvatarPanel.gameObject.SetActive(false);
            }
        }

        if (!Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            OnAvatarChanged();
        }
        Invoke("UpdateFacebookButton",0.5f);
    }

    public void OnCloseButtonPressed(Button button)
    {
        if(InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button,GameUIController.ButtonType.close_button);
            Invoke("OnClose",0.3f);
        }
        
    }

    /// <summary>
    /// Closing goes through the parent's RightSide_Panel, so the parent must carry that component.
    /// </summary>
    private void OnClose()
    {
        transform.parent.GetComponent<RightSide_Panel>().onClosePresses(false);
    }

    public void OnRestoreInAppButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
            Invoke("OnRestore", 0.3f);
        }
    }

    /// <summary>
    /// Closes the panel first, then restores purchases when online, or spawns the
    /// NoInternetAvailable screen after a delay when offline.
    /// </summary>
    private void OnRestore()
    {
        transform.parent.GetComponent<RightSide_Panel>().Close_Restart();
        if (UserProfile.instance.isInternetAvailable())
        {
            Singleton<UnityPurchaseManager>.Instance.RestorePurchases(true);
        }
        else
        {
            GameController.instance.SpawnUIScreenWithDealy("NoInternetAvailable", 1f, 0.15f, false);
        }
    }

    public void OnBackButtonPressed(Button button)
    {
        if(InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
            transform.parent.GetComponent<RightSide_Panel>().onExitEpisode();
            Invoke("EpisodeClose",0.1f);
        }
    }

    public void OnAvatarButtonPressed(Button button)
    {
        // Accepted only while the top screen is named Setting, so a press while another screen is
        // stacked above does nothing.
        if (InputController.canInput && GameController.instance.PeekScreen().name.Equals("Setting"))
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1.0f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
            Invoke("CallAvatarChangePopup", 0.3f);
        }
    }

    /// <summary>
    /// Shows the avatar image whose avatarId matches UserProfile.avatarId, along with the user
    /// name; skipped when no panel is assigned.
    /// </summary>
    private void OnAvatarChanged()
    {
        if (AvatarPanel != null)
        {
            AvatarPanel.transform.Find("Image-icon").GetComponent<Image>().sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == UserProfile.avatarId).avatarImage;
            AvatarPanel.transform.Find("txt-userName").GetComponent<Text>().text = UserProfile.instance.GetUserName();
        }
    }

    /// <summary>
    /// Like the language and support actions, the panel is closed before the next screen is spawned
    /// with a delay.
    /// </summary>
    private void CallAvatarChangePopup()
    {
        transform.parent.GetComponent<RightSide_Panel>().Close_Restart();
        GameController.instance.SpawnUIScreenWithDealy("UserAvatarSelection", 1f, 0.1f, false);

    }

    private void EpisodeClose()
    {
    }

    public void OnSelectLanguageButtonPress(Button button)
    {
        if(InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.None);
            Invoke("OnLangButn", 0.3f);
        }
    }

    private void OnLangButn()
    {
        transform.parent.GetComponent<RightSide_Panel>().Close_Restart();
        GameController.instance.SpawnUIScreenWithDealy("Languages", 1.0f, 0.1f, false);
    }

    /// <summary>
    /// Offline, it sets FBConnectionError and opens the connection screen. A logged-in user is
    /// logged out. Otherwise the connection screen opens without the error flag.
    /// </summary>
    public void OnConnectToFacebook(Button button)
    {
        if(InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_1);
            if (!UserProfile.instance.isInternetAvailable())
            {
                PlayerPrefs.SetInt("FBConnectionError", 1);
                GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
            }
            else if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
            {
                Singleton<FacebookManager>.Instance.Logout();
            }
            else
            {
                GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
            }
        }
    }

    public void OnAchivementButton(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
        }
    }
  
    public void OnLogOutButton(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.None);
        }
    }
    public void OnRestoreButton(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
        }
    }

    public void OnSupportButton(Button button)
    {
        if(InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1.0f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle);
            Invoke("OnSupport", 0.3f);
        }
    }

    private void OnSupport()
    {
        transform.parent.GetComponent<RightSide_Panel>().Close_Restart();
        GameController.instance.SpawnUIScreenWithDealy("Support", 1.0f, 0.1f, false);
    }

    public void OnSettingLogin(Button button)
    {
        if(InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle);
            Invoke("SettingLoginOpen", 0.32f);
        }
    }

    private void SettingLoginOpen()
    {
        GameController.instance.SpawnUIScreen("SettingLogin", false, 1.75f);
    }

    /// <summary>
    /// Flips notificationsEnabled between 1 and 0 (absent counts as 1), keeps the checkmark
    /// matching and saves at once.
    /// </summary>
    public void OnNotificationButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.None);
            if (PlayerPrefs.GetInt("notificationsEnabled", 1) == 1)
            {
                button.transform.Find("Image-icon-1/img-checkmark").gameObject.SetActive(false);
                PlayerPrefs.SetInt("notificationsEnabled", 0);
            }
            else
            {
                button.transform.Find("Image-icon-1/img-checkmark").gameObject.SetActive(true);
                PlayerPrefs.SetInt("notificationsEnabled", 1);
            }
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The same toggle for ShapeOfBubbleEnabled, except that absent counts as 0, so the first press
    /// turns it on.
    /// </summary>
    public void OnShapeOfBubbleButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.None);
            if (PlayerPrefs.GetInt("ShapeOfBubbleEnabled", 0) == 1)
            {
                button.transform.Find("Image-icon-1/img-checkmark").gameObject.SetActive(false);
                PlayerPrefs.SetInt("ShapeOfBubbleEnabled", 0);
            }
            else
            {
                button.transform.Find("Image-icon-1/img-checkmark").gameObject.SetActive(true);
                PlayerPrefs.SetInt("ShapeOfBubbleEnabled", 1);
            }
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Stores the opposite of isNotificationNeed; the field itself is not changed here, so repeated
    /// calls store the same value.
    /// </summary>
    private void ToggleNotification()
    {
        if (isNotificationNeed)
        {
            SetNotificationStatus(false);
        }
        else
        {
            SetNotificationStatus(true);
        }
    }

    /// <summary>
    /// Inverted encoding: true is stored as 0 and false as 1, matching OnEnable, where 0 reads as
    /// true.
    /// </summary>
    private void SetNotificationStatus(bool status)
    {
        PlayerPrefs.SetInt("isNotification", status ? 0 : 1);
    }

    /// <summary>
    /// Removes all four handlers; removing one that was never added, such as OnAvatarChanged while
    /// logged in, does nothing.
    /// </summary>
    private void OnDisable()
    {
        SelectAvatar.OnDataChanged -= OnAvatarChanged;
        LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
        FacebookManager.OnLoginCompleted -= OnLoginCompleted;
        FacebookManager.OnLogoutCompleted -= OnLogoutCompleted;
    }
}
