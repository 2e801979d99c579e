/*
 * Shows a locale-specific sprite on the sibling Image. It asks LocaleManager for the sprite by
 * folder and image ID. It applies the sprite when enabled and again on each locale-change event
 * while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Locale image.
/// </summary>
[RequireComponent( typeof( Image ) )]
public class LocaleImage : MonoBehaviour {
    /* variable declaration */
    [SerializeField]
    /// <summary>
    /// The image I.
    /// </summary>
    string imageID;
    [SerializeField]
    /// <summary>
    /// The name of the load folder.
    /// </summary>
    string loadFolderName;
    [SerializeField]
    /// <summary>
    /// The do override native size.
    /// </summary>
    bool doOverrideNativeSize;
    /// <summary>
    /// Cached in Awake, so it is set before OnEnable applies the first sprite.
    /// </summary>
    Image thisImage;

    /* Awake is used to initialize any variables or game state before the game starts.
     * Awake is called only once during the lifetime of the script instance. Awake is
     * called after all objects are initialized so you can safely speak to other objects
     * or query them using for example GameObject.FindWithTag.Each GameObject's Awake is
     * called in a random order between objects. Because of this Awake is used to
     * initialize variables or states before the game starts. Please use Start to
     * pass any information on Initialisation.(Awake is always called before<see cref="LocaleController/OnLocalizationChanged(Locale)"/>is invoked,
     * and Start is called after all Awake calls.)
     */

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() {
        thisImage = GetComponent<Image>();
    }
    
    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable() {
        // Subscribing on enable and unsubscribing on disable means hidden images are not updated.
        // The current locale is applied at once, so an image enabled after a locale change still
        // shows the right sprite.
        LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
        if(LocaleManager.Instance != null)
            OnLocaleChanged(LocaleManager.Instance.currentLocale);
    }
    /// <summary>
    /// Raises the disable event.
    /// </summary>
    void OnDisable() {
        LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
    }

    /// <summary>
    /// Raises the locale changed event.
    /// </summary>
    /// <param name="locale">Locale.</param>
    void OnLocaleChanged(Locale locale)
    {
        // An empty imageID skips the lookup. A null result from GetSpriteFromID keeps the current
        // sprite, so a missing asset leaves the previous image in place.
        if ( imageID != string.Empty ) {
            Sprite textID = LocaleManager.Instance.GetSpriteFromID( loadFolderName, imageID );
            if ( textID != null ) {
                thisImage.sprite = textID;
                // Resizes the Image to the new sprite's pixel size, for localized art whose
                // dimensions differ.
                if ( doOverrideNativeSize )
                    thisImage.SetNativeSize();
            }
        }
    }
}
