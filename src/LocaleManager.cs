/*
 * Holds the languages the game offers and the texts of the current one. The list of languages is
 * read from Resources/Locales/Languages, and each language's texts from Resources/Locales/<languageName>
 * as <string name="ID">text</string> elements. When it starts it loads the language kept in
 * PlayerPrefs "CurrentLanguage", else English. ChangeLocale loads another language, keeps the choice
 * and raises OnLocaleChangedEvent so labels and screens write their texts again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Localization manager: current language and its texts
/// </summary>
public class LocaleManager : Singleton<LocaleManager>
{
    /// <summary>
    /// Raised with the new locale each time the language changes
    /// </summary>
    public static event Action<Locale> OnLocaleChangedEvent;

    /// <summary>
    /// Languages of the game
    /// </summary>
    public List<Locale> locales = new List<Locale>();
    /// <summary>
    /// Language in use
    /// </summary>
    public Locale currentLocale;
    /// <summary>
    /// Texts of the language in use
    /// </summary>
    public XDocument xDocLocale;

    public static LocaleManager instance { get { return Instance; } }

    /// <summary>
    /// The texts are loaded as soon as the manager exists, since labels look them up when enabled.
    /// Singleton's Awake runs before this.
    /// </summary>
    void OnEnable()
    {
        if (xDocLocale == null)
        {
            LoadLocales();
            LoadLocale(PlayerPrefs.GetString("CurrentLanguage", "English"));
        }
    }

    /// <summary>
    /// Switches to the language, keeps the choice and tells the listeners
    /// </summary>
    /// <param name="languageName">Language name</param>
    public void ChangeLocale(string languageName)
    {
        LoadLocale(languageName);
        PlayerPrefs.SetString("CurrentLanguage", languageName);
        if (OnLocaleChangedEvent != null)
        {
            OnLocaleChangedEvent(currentLocale);
        }
    }

    public Locale GetCurrentLocale()
    {
        return currentLocale;
    }

    /// <summary>
    /// Text of the ID in the current language, empty when the language has none
    /// </summary>
    public string GetTextFromID(string id)
    {
        return LocalizationExtention.GetTextFromID(id);
    }

    /// <summary>
    /// ID of a shown text, looked up in the current language first and then in the others, so a
    /// label authored in any language is found. Empty when no language has the text.
    /// </summary>
    public string GetIDFromText(string text)
    {
        IEnumerable<XDocument> documents = new[] { xDocLocale }.Concat(locales.Where(l => l != currentLocale).Select(l => LoadDocument(l.languageName)));
        foreach (XDocument document in documents)
        {
            XElement element = document.Descendants("string").FirstOrDefault(e => e.Value == text);
            if (element != null)
            {
                return element.Attribute("name").Value;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// The current language's version of an image, from Resources/<folder>/<languageName>/<id>
    /// </summary>
    public Sprite GetSpriteFromID(string folder, string id)
    {
        return Resources.Load<Sprite>(folder + "/" + currentLocale.languageName + "/" + id);
    }

    void LoadLocales()
    {
        XDocument xDocLocales = XDocument.Parse(Resources.Load("Locales/Languages").ToString());
        locales = xDocLocales.Descendants("locale").Select(e => new Locale
        {
            languageName = e.Attribute("languageName").Value,
            languageTitle = e.Attribute("languageTitle").Value,
            languageLocale = e.Attribute("languageLocale").Value,
            isAvailable = bool.Parse(e.Attribute("isAvailable").Value),
            languageFlag = Resources.Load<Sprite>("Locales/Flags/" + e.Attribute("languageName").Value)
        }).ToList();
    }

    void LoadLocale(string languageName)
    {
        currentLocale = locales.Find(l => l.languageName == languageName);
        xDocLocale = LoadDocument(languageName);
    }

    XDocument LoadDocument(string languageName)
    {
        return XDocument.Parse(Resources.Load("Locales/" + languageName).ToString());
    }
}
