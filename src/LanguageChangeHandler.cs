/*
 * Debug control that shows the current language name and steps through the available locales with
 * next and previous buttons. It destroys itself outside debug builds unless
 * Constants.isLocalizeHandler is set, and follows locale changes through LocaleManager's static
 * event while enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageChangeHandler : MonoBehaviour
{
    [SerializeField]
    Text languageName;
    private void Awake()
    {
        if (!Constants.isLocalizeHandler && !Debug.isDebugBuild)
        {
            Destroy(this.gameObject);
        }
    }

    private void OnEnable()
    {
        LocaleManager.OnLocaleChangedEvent += LocaleManager_OnLocaleChangedEvent;
    }

    private void LocaleManager_OnLocaleChangedEvent(Locale obj)
    {
        languageName.text = obj.languageName;
    }

    IEnumerator Start()
    {
        // After 5 s the label shows the current locale, and the control hides itself during video
        // capture.
        yield return new WaitForSeconds(5f);
        LocaleManager_OnLocaleChangedEvent(Singleton<LocaleManager>.Instance.currentLocale);
        if (Constants.isVideoCapture)
        {
            this.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        LocaleManager.OnLocaleChangedEvent -= LocaleManager_OnLocaleChangedEvent;
    }

    public void OnNextButtonPressed(Transform ClickedButton)
    {
        List<Locale> localeList = Singleton<LocaleManager>.Instance.locales.FindAll(o => { return o.isAvailable; });

        int currentLocalIndex = localeList.FindIndex(o => { return o == Singleton<LocaleManager>.Instance.currentLocale; });
        // A current locale that is not among the available ones leaves the selection unchanged.
        if (currentLocalIndex != -1)
        {
            // Wraps forward: with 3 available locales, index 2 goes to 0.
            currentLocalIndex = ((currentLocalIndex + 1) == localeList.Count) ? 0 : currentLocalIndex + 1;
            Singleton<LocaleManager>.Instance.ChangeLocale(localeList[currentLocalIndex].languageName);
        }
    }

    public void OnPreviousButtonPressed(Transform ClickedButton)
    {
        List<Locale> localeList = Singleton<LocaleManager>.Instance.locales.FindAll(o => { return o.isAvailable; });
        int currentLocalIndex = localeList.FindIndex(o => { return o == Singleton<LocaleManager>.Instance.currentLocale; });
        if (currentLocalIndex != -1)
        {
            // Wraps backward: index 0 goes to Count - 1, e.g. 2 of 3.
            currentLocalIndex = ((currentLocalIndex - 1) < 0) ? localeList.Count - 1 : currentLocalIndex - 1;

            Singleton<LocaleManager>.Instance.ChangeLocale(localeList[currentLocalIndex].languageName);
        }
    }
}
