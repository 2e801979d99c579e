/*
 * Extension methods put text on uGUI Text and TextMesh components, either as given or by looking
 * up an identifier in the XML document held by LocaleManager. Every lookup goes through
 * GetTextFromID, which returns an empty string on any miss, and the setters treat that empty
 * result as "keep the text already shown". When a lookup succeeds, the identifier is written to
 * any LocaleText_uGUI on the same object, so that component can apply the text again when the
 * locale changes. The formatted variants also replace one placeholder key with a value before the
 * text is shown.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using UnityEngine.UI;

/// <summary>
/// Extension class which contains all the the function for localization manager
/// </summary>
public static class LocalizationExtention
{
    /// <summary>
    /// Function to set the simple text
    /// </summary>
    /// <param name="_text">Text to set</param>
    public static void setText(this UnityEngine.UI.Text _txt, string _text)
    {
    _txt.text = _text;
    }
    
    
    /// <summary>
    /// Function to set the simple text
    /// </summary>
    /// <param name="_text">Text to set</param>
    public static void setText(this TextMesh _txt, string  _text)
    {
        _txt.text = _text;
    }

    /// <summary>
    /// Function to set the text using the Text ID
    /// </summary>
    /// <param name="_txtID">Text ID</param>
    public static void setTextWithID(this Text _txt, string _txtID)
    {
        var text_ = GetTextFromID(_txtID);
        if (!text_.Equals(string.Empty))
        {
            var _LocaleText_uGUI = _txt.GetComponent<LocaleText_uGUI>();
            if (_LocaleText_uGUI != null)
            {
                _LocaleText_uGUI.txtID = _txtID;
            }
        }
        // A found value of "@" clears the text, and an empty lookup leaves the old text in place:
        // "Play" stays "Play" when the identifier is missing.
        _txt.text = !text_.Equals(string.Empty) ? text_.Equals("@") ? string.Empty : text_ : _txt.text;

    }

    public static void setFormattedTextWithID(this Text _txt, string _txtID, TextFormation formation)
    {
        var text_ = GetTextFromID(_txtID);
        if (!text_.Equals(string.Empty))
        {
            var _LocaleText_uGUI = _txt.GetComponent<LocaleText_uGUI>();
            if (_LocaleText_uGUI != null)
            {
                _LocaleText_uGUI.txtID = _txtID;
            }

            // Replace swaps every occurrence of the key. Unlike setTextWithID, a looked-up "@" is
            // shown as it is here.
            if (text_.Contains(formation.Key))
            {
                text_ = text_.Replace(formation.Key, formation.Value); 
            }
        }
        _txt.text = !text_.Equals(string.Empty) ? text_ : _txt.text;
    }

    public static void setTextWithID(this TextMesh _txt, string _txtID)
    {
        var text_ = GetTextFromID(_txtID);
        if (!text_.Equals(string.Empty))
        {
            var _LocaleText_uGUI = _txt.GetComponent<LocaleText_uGUI>();
            if (_LocaleText_uGUI != null)
            {
                _LocaleText_uGUI.txtID = _txtID;
            }
        }
        _txt.text = !text_.Equals(string.Empty) ? text_ : _txt.text;
    }
    
    public static void setFormattedTextWithID(this TextMesh _txt, string _txtID, TextFormation formation)
    {
        var text_ = GetTextFromID(_txtID);
        if (!text_.Equals(string.Empty))
        {
            var _LocaleText_uGUI = _txt.GetComponent<LocaleText_uGUI>();
            if (_LocaleText_uGUI != null)
            {
                _LocaleText_uGUI.txtID = _txtID;
            }
            
            // No replacement happens on a miss, so the placeholder value never reaches the text
            // unless the identifier was found.
            if (text_.Contains(formation.Key))
            {
                text_ = text_.Replace(formation.Key, formation.Value); 
            }
        }

        _txt.text = !text_.Equals(string.Empty) ? text_ : _txt.text;
    }

    public static string GetTextFromID(string _txtID)
    {
        // Without a LocaleManager instance, or with an empty identifier, the result is always
        // empty and callers keep their current text.
        if ((_txtID != string.Empty) && LocaleManager.Instance)
        {
            // Scans every "string" element in document order and takes the first whose "name"
            // attribute equals the identifier, so a duplicate name later in the file is never
            // used.
            var retValue = ((XContainer)LocaleManager.Instance.xDocLocale).Descendants((XName)"string").Where<XElement>((Func<XElement, bool>)(txt => txt.Attribute((XName)"name").Value == _txtID)).FirstOrDefault<XElement>();
            // An element that is present but has no text counts as a miss, the same as a missing
            // element.
            if (retValue != null && retValue.Value != string.Empty)
            {
                return retValue.Value;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Function to get the text ID of the text
    /// </summary>
    /// <returns>Text ID, or null if the text has no locale component</returns>
    public static string GetTextID(this Text _txt)
    {
        // Returns null rather than an empty string when the object has no LocaleText_uGUI, so
        // callers must tell the two apart.
        if (_txt.GetComponent<LocaleText_uGUI>() != null)
        {
            return _txt.GetComponent<LocaleText_uGUI>().txtID;
        }
        return null;
    }
}
