/*
 * Shows a cross-promotion button whose icon follows the ad that SpotAdsManager selects. On enable
 * it reloads the ad sprites when their total differs from the expected download count. It also
 * subscribes to ad-update and locale events, which OnDisable drops again, and when
 * isCallMainScreen is set it picks an icon at once. ChangeSpotAds matches the selected ad's
 * application name to an icon set, shows that set's "Disabled" sprite, retints the nearby shine
 * particles and schedules ChangeImage, which swaps in the same game's "Enabled" sprite 1.3 s
 * later. A tap opens TryOtherGameScreen after half a second.
 */
using LannoLin.Controllers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SpotAdButton : MonoBehaviour {
    /// <summary>
    /// Position in SpotAdsManager.lstSpotAdsDisplay of the ad currently shown; it is reset to 0
    /// when it falls outside that list's range.
    /// </summary>
    private int NavigateURLIndex;
    public List<Material> spotAdParticleMaterial = new List<Material>();
    public bool isCallMainScreen = true;
    [SerializeField]
    private Transform GameName;
    [SerializeField]
    private GameObject ButtonShine;
    public Sprite popupRed;
    public Sprite popupYellow;
    /// <summary>
    /// Makes AnimateButton wait 2 s instead of 0 s; it is set once the button has been enabled.
    /// </summary>
    bool animationCalledFromEnable = false;
    void OnEnable() {
        if (DataBaseManager.Instance != null && CrossPromotionBannerManager.Instance != null) {
            // Sums the sprites across every entry of spotAdSpriteList; a mismatch with
            // numberOfImagesToDownload triggers a reload from "Banners".
            var spotAdCount = CrossPromotionBannerManager.Instance.spotAdSpriteList.Sum(f => f.ImageList.Count);
            if (spotAdCount != DataBaseManager.Instance.numberOfImagesToDownload) {
                CrossPromotionBannerManager.Instance.LoadSpotAdSprites("Banners");
            }
        }
        SpotAdsManager.OnSpotAdsUpdate += SpotAdsManager_OnSpotAdsUpdate;
        if (isCallMainScreen) {
            SpotAdsManager.Instance.DisplayIndexinScreen(false);
            ChangeSpotAds();
        }

        LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
        GameName.gameObject.SetActive(false);
        // Started by name, so renaming EnablePopup breaks it without a compile error; the game
        // name label only returns after 1.05 s and only for the "EN" locale.
        StartCoroutine("EnablePopup");
        animationCalledFromEnable = true;
    }

    IEnumerator EnablePopup() {
        yield return new WaitForSeconds(1.05f);
        if (LocaleManager.Instance.currentLocale.languageLocale == "EN") {
            GameName.gameObject.SetActive(true);
        }
    }

    IEnumerator AnimateButton() {
        if (animationCalledFromEnable) {
            yield return new WaitForSeconds(2f);
        } else {
            yield return new WaitForSeconds(0f);
        }
        transform.GetComponent<Animator>().Play("circle_out");
        yield return new WaitForSeconds(0.3f);
        GameName.GetComponent<Animator>().Play("circle_out");
    }

    /// <summary>
    /// Each pass waits 1 s, then shows the shine with the popup animation for 2 s and hides it.
    /// After 2 more s it resets the label to Default and restarts itself after 4 s. One pass lasts
    /// 9 s, and the loop only ends when the coroutine is stopped or the object is disabled.
    /// </summary>
    IEnumerator HightlightSpotAdButton() {
        yield return new WaitForSeconds(1f);
        ButtonShine.SetActive(true);
        GameName.GetComponent<Animator>().Play("circle_popup");
        yield return new WaitForSeconds(2f);
        ButtonShine.SetActive(false);
        yield return new WaitForSeconds(2f);
        GameName.GetComponent<Animator>().Play("Default");
        yield return new WaitForSeconds(4f);
        StartCoroutine("HightlightSpotAdButton");
    }
    public void CallinMainScreen() {
        SpotAdsManager.Instance.DisplayIndexinScreen(false);
        // Removing before adding keeps a single subscription even when OnEnable has already
        // subscribed.
        SpotAdsManager.OnSpotAdsUpdate -= SpotAdsManager_OnSpotAdsUpdate;
        SpotAdsManager.OnSpotAdsUpdate += SpotAdsManager_OnSpotAdsUpdate;
        ChangeSpotAds();
    }

    private void SpotAdsManager_OnSpotAdsUpdate() {
        ChangeSpotAds();
    }


    void OnDisable() {
        LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
        SpotAdsManager.OnSpotAdsUpdate -= SpotAdsManager_OnSpotAdsUpdate;
    }

    void OnLocaleChanged(Locale locale) {
        GameName.gameObject.SetActive(false);
        if (locale.languageLocale == "EN") {
            GameName.gameObject.SetActive(true);
        }
    }
    void ChangeSpotAds() {
        if (Constants.withCreator == false && SpotAdsManager.Instance.IsBannerDownloaded == true) {
            NavigateURLIndex = SpotAdsManager.Instance.DisplaySpotAdIndex;
            // A negative DisplaySpotAdIndex means there is no ad to show, so the button hides
            // itself.
            if (NavigateURLIndex > -1) {
                var spotadIcons = CrossPromotionBannerManager.Instance.spotAdSpriteList.FindAll(f => f.ImageType == "Icon");
                // Proceeds only if the icon sets outnumber the index; for example, index 2 needs
                // at least 3 icon sets.
                if (spotadIcons != null && spotadIcons.Count > NavigateURLIndex) {
                    if (NavigateURLIndex < 0 || NavigateURLIndex > SpotAdsManager.Instance.lstSpotAdsDisplay.Count - 1) {
                        NavigateURLIndex = 0;
                    }
                    string gamename = SpotAdsManager.Instance.lstSpotAdsDisplay[NavigateURLIndex].ApplicationName;
                    int index = spotadIcons.FindIndex(f => f.GameName == gamename);
                    if (index < 0) return;
                    // The first sprite with "Disabled" in its name is shown first; without one the
                    // method returns and nothing changes.
                    int indexofEnabled = spotadIcons[index].ImageList.FindIndex(f => f.name.Contains("Disabled"));
                    if (indexofEnabled < 0) return;
                    Sprite imageToBeLoaded = spotadIcons[index].ImageList[indexofEnabled];
                    int indexofMaterial = spotAdParticleMaterial.FindIndex(a => a.name.Contains(gamename));
                    if (indexofMaterial >= 0 && indexofMaterial < spotAdParticleMaterial.Count) {
                        // Relies on a ParticleParent/spot_ad/spot_ad_shine path under the parent;
                        // the material used is the first whose name contains the game name.
                        transform.parent.Find("ParticleParent/spot_ad/spot_ad_shine").GetComponent<ParticleSystemRenderer>().material = spotAdParticleMaterial[indexofMaterial];
                    }
                    if (imageToBeLoaded != null) {
                        GetComponent<Image>().sprite = imageToBeLoaded;
                    }
                    // Invoked by name after 1.3 s to replace the Disabled sprite with the game's
                    // Enabled one.
                    Invoke("ChangeImage", 1.3f);
                }
            } else {
                this.gameObject.SetActive(false);
            }
        }
    }

    public void OnDownloadPressed(Button btn) {
        if (InputController.canInput) {
            InputController.Instance.DisableInputForDelay(1f);
            GameUIController.instance.OnButtonTap(btn, GameUIController.ButtonType.Blue_Circle);
            // Invoked by name after 0.5 s, which falls within the 1 s input block set above.
            Invoke("NavigateToURL", 0.5f);
            if (btn != null)
                btn.GetComponent<Animator>().Play("circle_click");
        }
    }
    void NavigateToURL() {
        GameController.instance.SpawnUIScreen("TryOtherGameScreen");
    }

    public void ChangeImage() {
        var name = GetComponent<Image>().sprite.name;
        // Takes the text between the first and second underscore of the part before the first dot,
        // e.g. "Spot_Game_Disabled.png" gives "Game". A name without an underscore throws
        // IndexOutOfRangeException.
        string gameName = name.Split('.')[0].Split('_')[1];
        int index = CrossPromotionBannerManager.Instance.spotAdSpriteList.FindIndex(f => f.GameName == gameName);
        // If the game is missing from the list or has no Enabled sprite, the lookup yields -1 and
        // the indexing below throws.
        int indexofEnabled = CrossPromotionBannerManager.Instance.spotAdSpriteList[index].ImageList.FindIndex(f => f.name.Contains("Enabled"));
        GetComponent<Image>().sprite = CrossPromotionBannerManager.Instance.spotAdSpriteList[index].ImageList[indexofEnabled];
        if (!GetComponent<Image>().sprite.name.Contains("Enabled")) {
            GetComponent<Image>().sprite = CrossPromotionBannerManager.Instance.spotAdSpriteList[index].ImageList[indexofEnabled];
        }
    }
}
