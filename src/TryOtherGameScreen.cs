/*
 * Shows a popup that promotes other games, in one of two layouts chosen by the object's name.
 * Named TryOtherGameScreenLC, it is a swipeable carousel with index circles and one shared
 * download button; otherwise it is a vertical list with a download button on each banner. OnEnable
 * logs the screen, restyles the header on the last level and calls SetBanners, which creates one
 * banner per SpotAdPriorityList entry, picks its sprite from CrossPromotionBannerManager and wires
 * taps to OnDownloadPressed. A tap records the tapped sprite's name, and half a second later the
 * store page for that game opens and the screen is despawned. When AWSSync is on, OnDisable
 * reports the view and any click to DataBaseManager.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TryOtherGameScreen : MonoBehaviour
{
    private GameObject gamebanner;
    private GameObject indexcircle;
    /// <summary>
    /// Index into lstSpotAdsDisplay of the tapped game. It is -1 when the tap matched nothing, and
    /// OnDownload reads it after its delay.
    /// </summary>
    private int Click_Index = -1;
    /// <summary>
    /// Records which layout opened the popup and is sent with the analytics on disable. It is set
    /// in OnEnable and again for each banner in SetBanners.
    /// </summary>
    private string popupName = string.Empty;
    /// <summary>
    /// Sprite name of the tapped banner. It stays empty unless a tap resolved to a game, and
    /// OnDisable reports a click only when it is set.
    /// </summary>
    private string clickedBannerName = string.Empty;

    public GameObject GameBanner;

    public GameObject IndexCircle;

    public GameObject gamePanel;

    public GameObject circlePanel;

    public GameObject btnDownload;

    public Sprite circleEnable, circleDisable;

    public ScrollRect scrollRect;

    private void OnEnable()
    {
        // The carousel layout is recognised only by this exact object name, and the same check
        // recurs throughout the class.
        if (gameObject.name == "TryOtherGameScreenLC")
        {
            FirebaseController.analytics.LogScreenName(ScreenName.spotad_level_close.ToString());
        }
        else
        {
            FirebaseController.analytics.LogScreenName(ScreenName.spotad_screen.ToString());
        }
        // Applies only in the carousel on the final level: the header switches to the
        // congratulations text, the content panel grows to 610x610 and the description text is
        // shown.
        if (UserProfile.CurrentLevel == UserProfile.TotalLevels && gameObject.name == "TryOtherGameScreenLC")
        {
            transform.Find("Main-Content/Top-Panel/Image-Header/Text").GetComponent<Text>().setTextWithID("txt_congratulations");
            transform.Find("Main-Content/Top-Panel/Image-Header/Text").GetComponent<RectTransform>().sizeDelta = new Vector2(320, 70);
            transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(610, 610);
            transform.Find("Main-Content/txt-desc").gameObject.SetActive(true);
        }
        SetBanners();
        if (UserProfile.SpotAdPriorityList.Count == 4)
        {
            gamePanel.transform.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, 10);
        }
        else
        {

			           gamePanel.transform.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, 10);

		}

        // The list layout pins the grid to the top centre, with pivot and both anchors at (0.5,
        // 1), and resets its position so banners grow downward from the top.
        if (transform.name == "TryOtherGameScreenLC" )
        {
            popupName = "PopupViewedFromLC";
        }
        else
        {
            gamePanel.transform.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
            gamePanel.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
            gamePanel.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
            gamePanel.transform.localPosition = new Vector3(0, 0, 0);
            popupName = "PopupViewedFromEpisode";
        }
    }

    private void OnDisable()
    {
        if (Constants.AWSSync)
        {
            string bannerName = string.IsNullOrEmpty(clickedBannerName) ? string.Empty : clickedBannerName;
            // Every close reports a view. A click is reported as well only when a banner name was
            // recorded.
            Singleton<DataBaseManager>.Instance.UpdateIndividualDataForSpotAdPopupViewed(popupName, bannerName);
            if (bannerName != string.Empty || !string.IsNullOrEmpty(bannerName))
            {
                Singleton<DataBaseManager>.Instance.UpdateIndividualDataForSpotAdBannerClicked(popupName, bannerName);
            }
        }
    }

    /// <summary>
    /// Builds the banners in priority order. Index i is used for both SpotAdPriorityList and
    /// lstSpotAdsDisplay, so lstSpotAdsDisplay needs at least as many entries, in matching order.
    /// Each banner is named after its game so it can be found again with Find.
    /// </summary>
    private void SetBanners()
    {
        if (UserProfile.SpotAdPriorityList.Count == 4)
        {
            gamePanel.transform.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, 10);
        }
        else
        {
			 gamePanel.transform.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, 10);
		}

        for (int i = 0; i < UserProfile.SpotAdPriorityList.Count; i++)
        {
            gamebanner = Instantiate(GameBanner);
            gamebanner.name = UserProfile.SpotAdPriorityList[i].GameName;
            gamebanner.transform.SetParent(gamePanel.transform);
            // SetParent keeps the world transform by default, so local scale is reset to 1 to sit
            // correctly in the grid.
            gamebanner.transform.localScale = new Vector3(1, 1, 1);
            if (transform.name == "TryOtherGameScreenLC")
            {
                // Only the carousel gets index circles. The first one starts lit, matching the
                // first visible banner.
                indexcircle = Instantiate(IndexCircle);
                indexcircle.name = "Circle" + i.ToString();
                indexcircle.transform.SetParent(circlePanel.transform);
                indexcircle.transform.localScale = new Vector3(1, 1, 1);
                if (i == 0)
                    indexcircle.transform.GetComponent<Image>().sprite = circleEnable;
                else
                    indexcircle.transform.GetComponent<Image>().sprite = circleDisable;

                // In the carousel the one shared button is relabelled whenever a listed game is
                // already installed. TryOtherGameSwip later relabels it for whichever banner is
                // visible.
                if (Singleton<SpotAdsManager>.Instance.lstSpotAdsDisplay[i].isApplicationInstall)
                {
                    btnDownload.transform.Find("Text").GetComponent<Text>().setTextWithID("txtPlayNow1");
                }
            }
            else
            {
                if (Singleton<SpotAdsManager>.Instance.lstSpotAdsDisplay[i].isApplicationInstall)
                {
                    // Finds the banner just added by its game name and relabels that banner's own
                    // button.
                    gamePanel.transform.Find(UserProfile.SpotAdPriorityList[i].GameName + "/btn-download/Text").GetComponent<Text>().setTextWithID("txtPlayNow1");
                }
            }

            int count = Singleton<CrossPromotionBannerManager>.Instance.spotAdSpriteList.Sum(f => f.ImageList.Count);
            List<SpotAdIconAndBanner> banners = Singleton<CrossPromotionBannerManager>.Instance.spotAdSpriteList.FindAll(f => f.ImageType == "Banner");
            if (banners != null)
            {
                // Find returns null when no Banner entry carries this game name, so every listed
                // game needs one.
                List<Sprite> ImageList = banners.Find(f => f.GameName == UserProfile.SpotAdPriorityList[i].GameName).ImageList;
                if (ImageList != null && ImageList.Count > 1)
                {
                    if (transform.name == "TryOtherGameScreenLC")
                    {
                        popupName = "PopupViewedFromLC";
                        // ImageToDisplay holds a 1-based image choice per game, and any value
                        // above the image count falls back to the first image. Example: with 3
                        // images, 2 picks ImageList[1], 3 picks ImageList[2] and 5 picks
                        // ImageList[0].
                        int ImageIndex = CrossPromotionBannerManager.ImageToDisplay[gamebanner.name];

                        if (ImageList.Count < ImageIndex)
                        {
                            gamebanner.GetComponent<Image>().sprite = ImageList[0];
                        }
                        else
                        {
                            gamebanner.GetComponent<Image>().sprite = ImageList[ImageIndex - 1];
                        }
                    }
                    else
                    {
                        popupName = "PopupViewedFromEpisode";
                        int ImageIndex = CrossPromotionBannerManager.ImageToDisplay[gamebanner.name];
                        if (ImageList.Count < ImageIndex)
                        {
                            // The list layout draws the sprite on the child named Image and sizes
                            // the banner root to its own sprite's native size.
                            gamebanner.transform.Find("Image").GetComponent<Image>().sprite = ImageList[0];
                            gamebanner.GetComponent<Image>().SetNativeSize();
                        }
                        else
                        {
                            gamebanner.transform.Find("Image").GetComponent<Image>().sprite = ImageList[ImageIndex - 1];
                            gamebanner.GetComponent<Image>().SetNativeSize();
                        }
                    }
                    // Copied to a local so each lambda keeps its own banner. Capturing the
                    // gamebanner field instead would make every listener see the last banner
                    // built.
                    Transform temp = gamebanner.transform;
                    gamebanner.transform.Find("btn-download").GetComponent<Button>().onClick.AddListener(() => OnDownloadPressed(temp));
                    gamebanner.transform.GetComponent<Button>().onClick.AddListener(() => OnDownloadPressed(temp));

                }
                else if (ImageList != null && ImageList.Count == 1)
                {

                    Transform temp = gamebanner.transform;
                    if (transform.name == "TryOtherGameScreenLC")
                    {
                        popupName = "PopupViewedFromLC";
                        gamebanner.GetComponent<Image>().sprite = ImageList[0];
                        // With a single image, the carousel wires its shared download button and
                        // the list wires the banner's own button. In both layouts, tapping the
                        // banner itself also starts the download.
                        btnDownload.GetComponent<Button>().onClick.AddListener(() => OnDownloadPressed(temp));

                    }
                    else
                    {
                        popupName = "PopupViewedFromEpisode";
                        gamebanner.transform.Find("Image").GetComponent<Image>().sprite = ImageList[0];
                        gamebanner.transform.Find("btn-download").GetComponent<Button>().onClick.AddListener(() => OnDownloadPressed(temp));
                    }
                    gamebanner.transform.GetComponent<Button>().onClick.AddListener(() => OnDownloadPressed(temp));

                }
                else
                {
                    // A game with no banner images keeps its object in the grid, but hidden.
                    gamebanner.SetActive(false);
                }
            }
        }
        // Sizing runs only after every banner has been created.
        AdjustPopupSize();
    }

    public void OnDownloadPressed(Transform clickedButton)
    {

        // Input is locked for 0.5 s after a tap, so repeated taps in that window are ignored.
        if (LannoLin.Controllers.InputController.canInput)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.5f);
            if (transform.name == "TryOtherGameScreenLC(Clone)" || transform.name == "TryOtherGameScreenLC")
            {
                LannoLin.Controllers.GameUIController.instance.OnButtonTap(clickedButton, LannoLin.Controllers.GameUIController.ButtonType.Green_Circle, true);
                // In the carousel the target is whichever banner TryOtherGameSwip has on screen,
                // not the tapped object.
                Click_Index = gamePanel.GetComponent<TryOtherGameSwip>().onScreenBannerNumber;
            }
            else
            {
                LannoLin.Controllers.GameUIController.instance.OnButtonTap(clickedButton.GetChild(0), LannoLin.Controllers.GameUIController.ButtonType.Green_Circle, true);
                // In the list, the tapped banner's name, which is its game name, is matched
                // against ApplicationName; no match gives -1.
                Click_Index = Singleton<SpotAdsManager>.Instance.lstSpotAdsDisplay.FindIndex(f => f.ApplicationName == clickedButton.name);
            }
            // When no game matched, nothing is recorded and the store page is not opened.
            if (Click_Index < 0)
            {
                return;
            }
            string name = Singleton<SpotAdsManager>.Instance.lstSpotAdsDisplay[Click_Index].ApplicationName;
            if (transform.name == "TryOtherGameScreenLC")
            {
                // The carousel banner carries the sprite on its root, while a list banner carries
                // it on its Image child.
                clickedBannerName = gamePanel.transform.Find(name).GetComponent<Image>().sprite.name;
            }
            else
            {
                clickedBannerName = gamePanel.transform.Find(name + "/Image").GetComponent<Image>().sprite.name;
            }
            if (Click_Index > -1)
            {
                Invoke("OnDownload", 0.5f);
            }
        }
    }

    private void OnDownload()
    {
        // Opens the store page for the tapped game's package, then closes the popup.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Singleton<SpotAdsManager>.Instance.lstSpotAdsDisplay[Click_Index].PackageName);
        OnClose();
    }

    public void OnClosePressed(Transform clickedButton)
    {
        if (LannoLin.Controllers.InputController.canInput)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.5f);
            LannoLin.Controllers.GameUIController.instance.OnButtonTap(clickedButton, LannoLin.Controllers.GameUIController.ButtonType.Green_Circle, true);
            Invoke("OnClose", 0.5f);
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    /// <summary>
    /// Turns a banner saved under persistentDataPath into a sprite when CrossPromotionBannerManager
    /// reports the file present. Otherwise it requests a download and returns null, so a caller has
    /// to cope with a missing sprite.
    /// </summary>
    private Sprite GetSpriteFromPath(string fileName)
    {
        if (Singleton<CrossPromotionBannerManager>.Instance.CheckIfBannerExists(fileName))
        {

            byte[] byteTexture = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + fileName);
            Texture2D texture = new Texture2D(562, 224, TextureFormat.RGB24, false);
            texture.filterMode = FilterMode.Trilinear;
            // LoadImage resizes the texture to the decoded image, but the sprite is cut at the
            // fixed 562x224 rect from the origin, with a bottom-left pivot and one pixel per unit.
            texture.LoadImage(byteTexture);
            Sprite newSprite = Sprite.Create(texture, new Rect(0, 0, 562, 224), new Vector2(0, 0), 1f);
            return newSprite;
        }
        else
        {
            Singleton<DataBaseManager>.Instance.DownloadSpotAdBanners(fileName);
            return null;
        }
    }

    /// <summary>
    /// Resizes only the list layout. Content height steps with the banner count: 1 gives 385, 2
    /// gives 640, 3 gives 885, and 4 or more give 1080; with none, the size is left unchanged.
    /// </summary>
    private void AdjustPopupSize()
    {
        if (transform.name == "TryOtherGameScreen(Clone)" || transform.name == "TryOtherGameScreen")
        {
            Transform Background = transform.Find("Main-Content");
            if (UserProfile.SpotAdPriorityList.Count == 1)
                Background.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 385);
            else if (UserProfile.SpotAdPriorityList.Count == 2)
                Background.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 640);
            else if (UserProfile.SpotAdPriorityList.Count == 3)
                Background.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 885);
            else if (UserProfile.SpotAdPriorityList.Count == 4)
                Background.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 1080);
            else if (UserProfile.SpotAdPriorityList.Count > 4)
                Background.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 1080);

            // Below five banners, scrolling is switched off half a second later. At five or more,
            // the height stays at 1080 and the list can still scroll.
            if (UserProfile.SpotAdPriorityList.Count < 5)
            {
                Invoke("DisableScrollRect", 0.5f);
            }
        }
    }

    private void DisableScrollRect()
    {
        scrollRect.transform.GetComponent<ScrollRect>().enabled = false;
    }
}
