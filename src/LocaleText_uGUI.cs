/*
 * Keeps a uGUI Text in step with the current locale. While enabled, it listens to LocaleManager's
 * locale-change event and writes the text for its identifier through setTextWithID, which also
 * stores the identifier back here.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Localization class to get the Text from the Text ID
/// </summary>
[RequireComponent(typeof(Text))]
public class LocaleText_uGUI : MonoBehaviour
{
    /// <summary>
    /// Text component
    /// </summary>
    private Text thisText;
    /// <summary>
    /// Id of the text
    /// </summary>
    public string txtID = string.Empty;
    /// <summary>
    /// Awake function is called on instantiate
    /// </summary>
    void Awake()
    {
        thisText = GetComponent<Text>();
    }

    /// <summary>
    /// This function is called when the object becomes enabled and active
    /// </summary>
    void OnEnable()
    {
        LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
        // With no identifier set in the inspector, it is worked out from the text currently shown,
        // so a label authored in one language can still be translated.
        if (txtID == string.Empty)
        {
            txtID = LocaleManager.Instance.GetIDFromText(thisText.text);
        }

        // Applies the current locale at once, so a label enabled after a language switch does not
        // show stale text.
        if (LocaleManager.Instance != null)
        {
            OnLocaleChanged(LocaleManager.Instance.currentLocale);
        }
    }

    /// <summary>
    /// This function is called when the behaviour becomes disabled
    /// </summary>
    void OnDisable()
    {
        // Unsubscribing here stops the static event from calling into a disabled or destroyed
        // label.
        LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
    }

    /// <summary>
    /// This function will be called when the locale changes
    /// </summary>
    /// <param name="locale"></param>
    void OnLocaleChanged(Locale locale)
    {
        // An empty identifier means no match was found, so the label is left alone.
        if (txtID != string.Empty)
        {
            thisText.setTextWithID(txtID);
        }
    }
}
