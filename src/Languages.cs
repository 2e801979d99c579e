/*
 * Builds the language-selection screen: one toggle button per available locale, with the toggle of
 * the active locale kept switched on. Start creates the buttons and then asks LocaleManager to
 * apply the saved language. OnLocaleChanged reacts to the locale-changed event, which OnEnable
 * subscribes to and OnDisable releases. Each button is named after its locale's languageName, so a
 * tapped button's name can be passed straight to ChangeLocale, and the event handler can find the
 * matching button by name.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class Languages : MonoBehaviour
{
    public Transform languagePanel;
    public Transform langaugeButtonTemplate;
    Toggle CurrentSelectedLanguage;

    #region MonoBehaviourFunctions
    void Start()
    {
        CreateLanguageList();
        SetCurrentLanguage();
    }

    void OnEnable()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.language_selection.ToString());
        // OnEnable runs before Start, so this handler is already attached when SetCurrentLanguage
        // changes the locale.
        LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
    }

    void OnDisable()
    {
        LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
    }

    void OnLocaleChanged(Locale locale)
    {
        if (CurrentSelectedLanguage != null)
            CurrentSelectedLanguage.GetComponent<Toggle>().isOn = false;
        // Lookup succeeds only for locales that got a button in CreateLanguageList; for an
        // unavailable locale the previous toggle stays off and none is turned on.
        Transform selectedLanguage = languagePanel.Find(locale.languageName);
        if (selectedLanguage != null)
        {
            CurrentSelectedLanguage = selectedLanguage.Find("Toggle").GetComponent<Toggle>();
            CurrentSelectedLanguage.isOn = true;
        }
    }
    #endregion

    #region ButtonPressFunctions
    public void OnCloseButtonPress(Button button)
    {
        if(InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle);
            // Closing waits 0.3s so the tap feedback can play, and input stays blocked for 0.5s so
            // a second tap cannot queue another close.
            Invoke("OnClose", 0.3f);
        }
    }
    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    public void OnLanguagesButtonPress(Button button)
    {
        // The button's name is the languageName set in CreateLanguageList.
        Singleton<LocaleManager>.Instance.ChangeLocale(button.name);
        PlayerPrefs.SetInt("systemLanguageOnLaunch", 1);
        GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle);
    }
    #endregion
    #region Private Functions
    void CreateLanguageList()
    {
        foreach (Locale loc in Singleton<LocaleManager>.Instance.locales)
        {
            if (loc.isAvailable)
            {
                Transform buttonT = Instantiate(langaugeButtonTemplate);
                buttonT.SetParent(languagePanel);
                buttonT.name = loc.languageName;
                buttonT.localScale = Vector3.one;
                // The clone's z offset is zeroed while x and y are kept.
                Vector3 anchoredpos = buttonT.GetComponent<RectTransform>().anchoredPosition;
                anchoredpos.z = 0;
                buttonT.GetComponent<RectTransform>().anchoredPosition3D = anchoredpos;
                buttonT.Find("Text-LangName").GetComponent<Text>().text = loc.languageTitle;
                buttonT.gameObject.SetActive(true);
            }
        }
        // English is moved to the top regardless of where it sits in the locale list.
        if (languagePanel.Find("English") != null)
            languagePanel.Find("English").SetAsFirstSibling();
        // A normalized position of 1 scrolls the list to its top.
        languagePanel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    void SetCurrentLanguage()
    {
        // Falls back to "English" when no language has been saved.
        string languageName = PlayerPrefs.GetString("CurrentLanguage", "English");
        Singleton<LocaleManager>.Instance.ChangeLocale(languageName);
    }
    #endregion
}
