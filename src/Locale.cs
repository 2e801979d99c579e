/*
 * A serializable record of one language the game offers: the name the code switches by, the title
 * shown on the language screen, the short locale code the screens compare with ("EN", "FR", ...),
 * whether it is offered, and its flag.
 */
using UnityEngine;

/// <summary>
/// One language of the LocaleManager's list
/// </summary>
[System.Serializable]
public class Locale
{
    /// <summary>
    /// Language name, also the name of its text file and of its button on the language screen
    /// </summary>
    public string languageName;
    /// <summary>
    /// Title shown on the language button
    /// </summary>
    public string languageTitle;
    /// <summary>
    /// Locale code of the language ("EN", "FR", ...)
    /// </summary>
    public string languageLocale;
    /// <summary>
    /// Only available languages are listed on the language screens
    /// </summary>
    public bool isAvailable;
    /// <summary>
    /// Flag of the language, shown on the settings screen
    /// </summary>
    public Sprite languageFlag;
}
