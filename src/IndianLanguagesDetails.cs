/*
 * A serializable record of one language: a numeric id, a display name, a locale string and a font
 * for that language, filled in by a constructor that copies its four arguments unchanged. Unity
 * can save it in assets and show it in the inspector.
 */
using UnityEngine;

/// <summary>
/// serilizable class of the language Details class which show all the Indian Language details
/// </summary>
[System.Serializable]
public class IndianlanguagesDetails
{
    /// <summary>
    /// Language Counting id
    /// </summary>
    public int id;
    /// <summary>
    /// Language Name
    /// </summary>
    public string LanguageName;
    /// <summary>
    /// Language Locale value
    /// </summary>
    public string languageLocale;
    /// <summary>
    /// Font of the Language if needed to be change 
    /// </summary>
    public Font LanguageFont;
    /// <summary>
    /// Construtor
    /// </summary>
    /// <param name="_id">Language Id</param>
    /// <param name="_LanguageName">Language Name</param>
    /// <param name="_LanguageLocale">Language Locale</param>
    /// <param name="_LanguageFont">Language Font</param>
    public IndianlanguagesDetails(int _id, string _LanguageName, string _LanguageLocale, Font _LanguageFont)
    {
        id = _id;
        LanguageName = _LanguageName;
        languageLocale = _LanguageLocale;
        LanguageFont = _LanguageFont;
    }
}
