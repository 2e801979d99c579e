/*
 * Builds and animates a tournament leaderboard from the player list held by TournamentController.
 * OnEnable requests the list and subscribes to its events, and the list-fetched event starts
 * FillData. FillData creates a row per named player under mainContainer, assigns ranks that ties
 * share, and reuses PlayerContainer (and the PlayerDetails copy) for the local user. If the rank
 * saved in PlayerPrefs differs from the new one, the user's row is put back at its old slot and
 * Waitting swaps it past its neighbours one step at a time while the list scrolls along. OnDisable
 * unsubscribes, hands off to the next screen and saves the controller's rank.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LannoLin;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen component that owns the instantiated leaderboard rows and the rank-climb animation; it
/// expects child objects named "badge-1".."badge-4", "img-frame", "txt-name" and
/// "reward-panel/txt-reward" inside each row.
/// </summary>
public class TournamentScreen : MonoBehaviour
{
    public Transform PlayerContainer;
    /// <summary>
    /// Second display of the local user's rank and reward, filled alongside PlayerContainer and
    /// given the final rank when the climb ends.
    /// </summary>
    public Transform PlayerDetails;
    public Transform UserContainer;
    /// <summary>
    /// GiftBoxImages is indexed by rank - 1 for ranks 1 to 3, and its last entry is used for ranks
    /// 4 to 10, so it needs at least three sprites with the shared one last.
    /// </summary>
    public List<Sprite> BadgeImages;
    public List<Sprite> GiftBoxImages;
    public GameObject BottomPanel;
    public GameObject txtLoading;
    public RectTransform DragContent;

    [SerializeField] GameObject TournamentOverText;
    [SerializeField] GameObject ClockPanel;

    /// <summary>
    /// Rows cloned from UserContainer; FillData destroys and clears them before rebuilding, so
    /// repeated fills do not stack duplicates.
    /// </summary>
    private List<GameObject> lstObjects = new List<GameObject>();
    /// <summary>
    /// The local user's row (always PlayerContainer when set), moved and relabelled during the
    /// climb animation.
    /// </summary>
    private Transform playerMainContiner;
    /// <summary>
    /// Set to half the viewport height so that scrolling to a row's y minus this value centres that
    /// row.
    /// </summary>
    private float height;
    private float spacing;
    /// <summary>
    /// Largest scroll offset of mainContainer; target positions are clamped to the range
    /// 0..totalHeight.
    /// </summary>
    private float totalHeight;
    
    public ScrollRect scrollRect;
    public RectTransform mainContainer;
    public int numberOfChild;
    /// <summary>
    /// Sibling indices, not ranks: selectedChildNumber is oldRank - 1, capped at the last child,
    /// and finalChildNumber is ownRank - 1.
    /// </summary>
    public int selectedChildNumber;
    public int finalChildNumber;
    /// <summary>
    /// Length in seconds of each swap and scroll tween; the scale pulse uses half of it.
    /// </summary>
    public float effectTime = 0.2f;
    /// <summary>
    /// Seconds the user's row rests at its old slot before the climb starts.
    /// </summary>
    public float delay = 2f;
    public int tempDownRank = 4;
    public int tempUpRank = 4;
    /// <summary>
    /// oldRank is read from PlayerPrefs; ownRank is computed in FillData and starts at 1 until the
    /// user's entry is found.
    /// </summary>
    private int oldRank;
    private int ownRank;
    [SerializeField] AudioClip a_stepup;
    [SerializeField] AudioClip a_win;
    AudioSource thisAudio;
    [SerializeField] GameObject confetti;
    /// <summary>
    /// Only FillData changes this, and it never sets it back to true, so later list events on the
    /// same instance leave the board as it is.
    /// </summary>
    bool doShowResult = true;

    /// <summary>
    /// Coroutine started by the list-fetched event; it builds the board once, then either starts
    /// the climb animation or just sets up the bottom panel.
    /// </summary>
    IEnumerator FillData()
    {
        if (doShowResult)
        {
            doShowResult = false;
            ownRank = 1;
            txtLoading.SetActive(false);
            foreach (var item in lstObjects)
            {
                Destroy(item);
            }

            lstObjects.Clear();

            // Everything below needs at least one entry; with a null or empty list no rows are
            // built, and ownRank stays 1 for the PlayerPrefs comparison.
            if (Singleton<TournamentController>.Instance.lstTournamentPlayersDetails != null && Singleton<TournamentController>.Instance.lstTournamentPlayersDetails.Count > 0)
            {
                // i is the displayed rank and it1 indexes the distinct scores; a new rank starts
                // only when the score changes, so ties share a rank and the next rank skips.
                // Scores 50, 50, 40 give ranks 1, 1, 3.
                int i = 1;
                int it1 = 0;

                if (Singleton<TournamentController>.Instance.lstTournamentPlayersDetails.Count > 0)
                {
                    // Distinct keeps the first-seen order, so this lines up with the player list
                    // only while that list is ordered by score.
                    List<int> scoreList = Singleton<TournamentController>.Instance.lstTournamentPlayersDetails.Select(f => f.Score).Distinct().ToList();

                    for (int it = 0; it < Singleton<TournamentController>.Instance.lstTournamentPlayersDetails.Count; it++)
                    {
                        // Entries without a name or id get no row, yet still count toward later
                        // ranks because i is taken from the list position it.
                        if (!string.IsNullOrEmpty(Singleton<TournamentController>.Instance.lstTournamentPlayersDetails[it].Name) && !string.IsNullOrEmpty(Singleton<TournamentController>.Instance.lstTournamentPlayersDetails[it].Unique_Id))
                        {
                            Transform g;
                            TournamentPlayersDetails item = Singleton<TournamentController>.Instance.lstTournamentPlayersDetails[it];

                            // Score changed from the current group: move to this entry's distinct
                            // score and set the rank to this entry's 1-based position.
                            if (scoreList[it1] != Singleton<TournamentController>.Instance.lstTournamentPlayersDetails[it].Score)
                            {
                                it1 = scoreList.IndexOf(Singleton<TournamentController>.Instance.lstTournamentPlayersDetails[it].Score);
                                i = it + 1;
                            }

                            if (item.Unique_Id != UserProfile.uniqueId)
                            {
                                // Each other player gets a fresh clone parented to mainContainer,
                                // with scale and position reset so the layout group alone places
                                // it.
                                g = Instantiate(UserContainer.gameObject).transform;
                                lstObjects.Add(g.gameObject);
                                g.SetParent(mainContainer);
                                g.localScale = Vector3.one;
                                g.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                            }
                            else
                            {
                                // The local user reuses the existing PlayerContainer row rather
                                // than a clone, so it stays the one object the animation moves.
                                g = PlayerContainer;
                                playerMainContiner = g;

                                // Ranks 1 to 3 have their own badge object; any higher rank shares
                                // "badge-4" with the number written into its text.
                                if (i < 4)
                                {
                                    PlayerDetails.Find("badge-" + i).gameObject.SetActive(true);
                                    PlayerDetails.Find("badge-" + i + "/txt-badge").GetComponent<Text>().text = i.ToString();
                                }
                                else
                                {
                                    PlayerDetails.Find("badge-4").gameObject.SetActive(true);
                                    PlayerDetails.Find("badge-4/txt-badge").GetComponent<Text>().text = i.ToString();
                                }

                                // The rank found here is what the saved rank is compared with
                                // below.
                                ownRank = i;

                                if (i < 4)
                                {
                                    PlayerDetails.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[i - 1];
                                    PlayerDetails.Find("img-frame").GetComponent<Image>().SetNativeSize();
                                }
                                else if (i < 11)
                                {
                                    PlayerDetails.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[GiftBoxImages.Count - 1];
                                    PlayerDetails.Find("img-frame").GetComponent<Image>().SetNativeSize();
                                }
                                else
                                {
                                    PlayerDetails.Find("img-frame").gameObject.SetActive(false);
                                }

                                // PlayerDetails shows the controller's TournamentTotalScore, while
                                // the row itself shows the entry's Score a few lines below.
                                PlayerDetails.Find("reward-panel/txt-reward").GetComponent<Text>().text = Singleton<TournamentController>.Instance.TournamentTotalScore.ToString();
                                // Moving the row to the end at this point in the loop, before
                                // later rows are appended, puts it at the same position as its
                                // entry in the list.
                                g.SetAsLastSibling();
                            }

                            g.gameObject.SetActive(true);

                            // Same badge and gift-box rules as UpdateUserData: own badge and gift
                            // box for ranks 1 to 3, shared badge and last gift box for ranks 4 to
                            // 10, no frame from rank 11.
                            if (i < 4)
                            {
                                g.Find("badge-" + i).gameObject.SetActive(true);
                                g.Find("badge-" + i + "/txt-badge").GetComponent<Text>().text = i.ToString();
                                g.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[i - 1];
                                g.Find("img-frame").GetComponent<Image>().SetNativeSize();
                            }
                            else
                            {
                                g.Find("badge-4").gameObject.SetActive(true);
                                g.Find("badge-4/txt-badge").GetComponent<Text>().text = i.ToString();
                                if (i < 11)
                                {
                                    g.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[GiftBoxImages.Count - 1];
                                    g.Find("img-frame").GetComponent<Image>().SetNativeSize();
                                }
                                else
                                {
                                    g.Find("img-frame").gameObject.SetActive(false);
                                }
                            }

                            g.Find("txt-name").GetComponent<Text>().text = item.Name;
                            g.Find("reward-panel/txt-reward").GetComponent<Text>().text = item.Score.ToString();
                        }
                    }
                }
                else
                {
                    Transform g = PlayerContainer;

                    if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
                    {
                        int index = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == Singleton<FacebookManager>.Instance.MeId);

                        if (index > -1)
                        {
                            if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[index].isImageDownloaded)
                            {
                                PlayerDetails.Find("img-frame/user-img").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[index].sprite;
                            }
                            else
                            {
                                PlayerDetails.Find("img-frame/user-img").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = Singleton<FacebookManager>.Instance.MeId;
                            }

                            PlayerDetails.Find("img-frame").GetComponent<Image>().enabled = true;
                            PlayerDetails.Find("img-frame/user-img").gameObject.SetActive(true);
                            PlayerDetails.Find("img-frame/default-img").gameObject.SetActive(false);
                        }
                    }

                    PlayerDetails.Find("txt-name").GetComponent<Text>().text = i + ".";
                    PlayerDetails.Find("reward-panel/txt-reward").GetComponent<Text>().text = Singleton<TournamentController>.Instance.TournamentTotalScore.ToString();
                    g.SetAsLastSibling();
                    g.gameObject.SetActive(true);

                    if (i < 11)
                    {
                        if (i < 4)
                        {
                            g.Find("badge-" + i).gameObject.SetActive(true);
                            g.Find("badge-" + i + "/txt-badge").GetComponent<Text>().text = i.ToString();
                            g.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[i - 1];
                            g.Find("img-frame").GetComponent<Image>().SetNativeSize();
                        }
                        else
                        {
                            g.Find("badge-4").gameObject.SetActive(true);
                            g.Find("badge-4/txt-badge").GetComponent<Text>().text = i.ToString();
                            g.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[GiftBoxImages.Count - 1];
                            g.Find("img-frame").GetComponent<Image>().SetNativeSize();
                        }
                    }
                    else
                    {
                        g.Find("badge-4").gameObject.SetActive(true);
                        g.Find("badge-4/txt-badge").GetComponent<Text>().text = i.ToString();
                        g.Find("img-frame").gameObject.SetActive(false);
                    }

                    ownRank = i;
                    g.Find("txt-name").GetComponent<Text>().text = UserProfile.UserName;
                    g.Find("reward-panel/txt-reward").GetComponent<Text>().text = Singleton<TournamentController>.Instance.lstTournamentPlayersDetails[0].Score.ToString();
                }
            }

            // If no rank has been saved yet, the default is the current rank, so a first visit
            // shows no animation.
            oldRank = PlayerPrefs.GetInt("StarTournamentUserRank", ownRank);

            // A changed rank starts the climb when the user has a row: the row goes back to its
            // old slot and shows its old rank before it moves.
            if (ownRank != oldRank && playerMainContiner != null)
            {
                // Sibling index oldRank - 1 is the slot the row held last time; with old rank 8 it
                // becomes the ninth child... index 7.
                playerMainContiner.SetSiblingIndex(oldRank - 1);
                BottomPanel.SetActive(false);
                
                UpdateUserData(playerMainContiner, oldRank);
                // Yields so the layout group can position the rows at their new sibling order
                // before anchored positions are read below.
                yield return new WaitForSeconds(0);
                height = mainContainer.parent.GetComponent<RectTransform>().sizeDelta.y / 2;
                spacing = mainContainer.GetComponent<VerticalLayoutGroup>().spacing;
                numberOfChild = mainContainer.childCount;
                selectedChildNumber = Mathf.Min(oldRank - 1, numberOfChild - 1);
                finalChildNumber = ownRank - 1;
                // Scroll range: (children - 1) row heights plus (children - 2) gaps, less the
                // viewport height; every row is taken to be as tall as PlayerContainer.
                totalHeight = (numberOfChild - 1) * PlayerContainer.GetComponent<RectTransform>().sizeDelta.y + (numberOfChild - 2) * spacing - scrollRect.GetComponent<RectTransform>().sizeDelta.y;
                // Rows are laid out at negative y, so -tempPos.y - height is the content offset
                // that puts this row at the middle of the viewport.
                Vector2 tempPos = playerMainContiner.GetComponent<RectTransform>().anchoredPosition;

                if (-tempPos.y - height > 0 && -tempPos.y - height < totalHeight)
                {
                    // Offsets inside the range are used as they are; the branches below pin the
                    // scroll to the top (0) or to the bottom (totalHeight).
                    mainContainer.DOAnchorPosY(-tempPos.y - height, effectTime).SetEase(Ease.Linear);
                }
                else if (-tempPos.y - height < 0)
                {
                    mainContainer.DOAnchorPosY(0, effectTime).SetEase(Ease.Linear);
                }
                else if (-tempPos.y + height > totalHeight)
                {
                    mainContainer.DOAnchorPosY(totalHeight, effectTime).SetEase(Ease.Linear);
                }

                Function();
            }
            else
            {
                CheckForBottomPanel();
            }
        }
    }

    /// <summary>
    /// Resets every badge and shows the frame, then picks the badge and gift box for currentRank;
    /// used for both the old and the final rank and for each step of the climb.
    /// </summary>
    void UpdateUserData(Transform container, int currentRank)
    {
        container.Find("badge-4").gameObject.SetActive(false);
        container.Find("badge-3").gameObject.SetActive(false);
        container.Find("badge-2").gameObject.SetActive(false);
        container.Find("badge-1").gameObject.SetActive(false);
        container.Find("img-frame").gameObject.SetActive(true);

        if (currentRank == 1)
        {
            container.Find("badge-1").gameObject.SetActive(true);
        }
        else if (currentRank == 2)
        {
            container.Find("badge-2").gameObject.SetActive(true);
        }
        else if (currentRank == 3)
        {
            container.Find("badge-3").gameObject.SetActive(true);
        }
        else
        {
            // Ranks 4 and up share this badge, so its text carries the number; ranks 1 to 3 need
            // no text here.
            container.Find("badge-4").gameObject.SetActive(true);
            container.Find("badge-4/txt-badge").GetComponent<Text>().text = currentRank.ToString();
        }

        if (currentRank < 4)
        {
            container.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[currentRank - 1];
            container.Find("img-frame").GetComponent<Image>().SetNativeSize();
        }
        else if (currentRank < 11)
        {
            container.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[GiftBoxImages.Count - 1];
            container.Find("img-frame").GetComponent<Image>().SetNativeSize();
        }
        else
        {
            // Ranks of 11 and more show no gift box at all.
            container.Find("img-frame").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ignored while InputController.canInput is false; a tap blocks input for 0.5 s so a second
    /// tap cannot close the screen twice.
    /// </summary>
    public void OnCloseButtonClick(Transform clickedButton)
    {
        if (LannoLin.Controllers.InputController.canInput)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.5f);
            LannoLin.Controllers.GameUIController.instance.OnButtonTap(clickedButton, LannoLin.Controllers.GameUIController.ButtonType.close_button, true);
            OnClose();
        }
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    /// <summary>
    /// Chooses between the countdown clock and the tournament-over text, logs the screen view,
    /// blocks input for a second and asks for the player list before subscribing to the fetch
    /// events.
    /// </summary>
    void OnEnable()
    {
        if(Singleton<TournamentController>.Instance.doShowRewardScreen)
        {
            ClockPanel.SetActive(false);
            TournamentOverText.SetActive(true);
        }
        else
        {
            ClockPanel.SetActive(true);
            TournamentOverText.SetActive(false);
        }
		FirebaseController.analytics.LogScreenName(ScreenName.star_tournament_leaderboard.ToString());
        thisAudio = GetComponent<AudioSource>();
        BottomPanel.SetActive(false);
        Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(1);
        Singleton<TournamentController>.Instance.GetUsersList();
        TournamentController.OnTournamentUserListFetched += TournamentController_OnTournamentUserListFetched;
        TournamentController.OnTournamentDataFetched += TournamentController_OnTournamentDataFetched;
    }

    /// <summary>
    /// A failed tournament data fetch closes this screen.
    /// </summary>
    private void TournamentController_OnTournamentDataFetched(bool obj)
    {
        if(!obj)
        {
            GameController.instance.DespawnUIScreen(true);
        }
    }

    private void TournamentController_OnTournamentUserListFetched()
    {
        // Started by name, which is the form StopCoroutine("FillData") can stop.
        StartCoroutine("FillData");
    }

    /// <summary>
    /// Unsubscribes the events added in OnEnable so a disabled screen gets no callbacks, then opens
    /// the tournament-complete screen or closes the free-coins flow.
    /// </summary>
    void OnDisable()
    {
        TournamentController.OnTournamentUserListFetched -= TournamentController_OnTournamentUserListFetched;
        TournamentController.OnTournamentDataFetched -= TournamentController_OnTournamentDataFetched;

        if (Singleton<TournamentController>.Instance.doShowRewardScreen)
        {
            EpisodeScreenManager.instance.ShowTournamentCompleteScreen();
        }
        else
        {
            if (EpisodeScreenManager.instance != null)
            {
                EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
            }
        }

        // Saves the controller's UserRank, not ownRank, as the rank the next visit compares
        // against.
        PlayerPrefs.SetInt("StarTournamentUserRank", Singleton<TournamentController>.Instance.UserRank);
    }

    /// <summary>
    /// Locks scrolling and turns off the row's own visibility animation and the bottom panel for
    /// the length of the climb.
    /// </summary>
    public void Function()
    {
        scrollRect.enabled = false;
        PlayerContainer.GetComponent<Tournament_PlayerContent>().doAnimation = false;
        BottomPanel.SetActive(false);
        StartCoroutine(Waitting());
    }

    /// <summary>
    /// Moves the user's row one slot per step from selectedChildNumber to finalChildNumber,
    /// swapping it with its neighbour and scrolling to keep it in view.
    /// </summary>
    IEnumerator Waitting()
    {
        CheckForBottomPanel();
        // The panel and the row's visibility animation stay off until the climb ends.
        PlayerContainer.GetComponent<Tournament_PlayerContent>().StopCoroutine("CheckVisibility");
        PlayerContainer.GetComponent<Tournament_PlayerContent>().doAnimation = false;
        BottomPanel.SetActive(false);
        // A climb of four ranks or fewer pulses the row at every step and pauses slightly longer;
        // larger climbs run faster, with one stretch at the start and a release at the end.
        int rankDiff = Mathf.Abs(oldRank - ownRank);

        yield return new WaitForSeconds(delay);
        // A nested Canvas with overrideSorting and order 1 draws the moving row above the rows it
        // passes; it is removed when the climb ends.
        PlayerContainer.gameObject.AddComponent<Canvas>();
        PlayerContainer.GetComponent<Canvas>().overrideSorting = true;
        PlayerContainer.GetComponent<Canvas>().sortingLayerName = "UI layer";
        PlayerContainer.GetComponent<Canvas>().sortingOrder = 1;

        // Moving up the list: the row at index i swaps with the one above it, for i from the old
        // index down to finalChildNumber + 1. Old rank 8 to rank 5 runs i = 7, 6, 5.
        if (selectedChildNumber > finalChildNumber)
        {
            for (int i = selectedChildNumber; i > finalChildNumber; i--)
            {
                RectTransform tempTransform1 = mainContainer.GetChild(i).GetComponent<RectTransform>();
                RectTransform tempTransform2 = mainContainer.GetChild(i - 1).GetComponent<RectTransform>();
                Vector2 tempPos1 = tempTransform1.anchoredPosition;
                Vector2 tempPos2 = tempTransform2.anchoredPosition;
                // Index i is rank i + 1, so labelling it i shows the rank it moves into; rank 8 at
                // index 7 shows 7 on its first step.
                UpdateUserData(tempTransform1 , i);

                // The row is stretched on the first step, or on every step of a short climb; only
                // a short climb scales it back each time.
                if (i == selectedChildNumber || rankDiff <= 4)
                {
                    tempTransform1.DOScale(new Vector3(1.05f, 1.15f, 1f), effectTime / 2).OnComplete(() =>
                    {
                        if (rankDiff <= 4)
                        {
                            tempTransform1.DOScale(Vector3.one, effectTime / 2).SetDelay(effectTime / 2);
                        }
                    });
                }
                else if (i == finalChildNumber + 1)
                {
                    tempTransform1.DOScale(Vector3.one, effectTime / 2).SetDelay(effectTime / 2);
                }

                // Follows the row being passed, with the same centring and clamping as in
                // FillData.
                if (-tempTransform2.anchoredPosition.y - height > 0 && -tempTransform2.anchoredPosition.y - height < totalHeight)
                {
                    mainContainer.DOAnchorPosY(-tempTransform2.anchoredPosition.y - height, effectTime).SetEase(Ease.Linear);
                }
                else if (-tempTransform2.anchoredPosition.y - height < 0)
                {
                    mainContainer.DOAnchorPosY(0, effectTime).SetEase(Ease.Linear);
                }
                else if (-tempTransform2.anchoredPosition.y + height > totalHeight)
                {
                    mainContainer.DOAnchorPosY(totalHeight, effectTime).SetEase(Ease.Linear);
                }

                mainContainer.GetComponent<VerticalLayoutGroup>().enabled = false;
                PlaySound(a_stepup);
                // The two rows trade anchored positions by tween, and each swaps sibling order
                // only when its tween completes, so the hierarchy matches the new ranks once the
                // move has been seen.
                int stepIndex = i;
                tempTransform1.GetComponent<RectTransform>().DOAnchorPos(tempPos2, effectTime).SetEase(Ease.Linear).OnComplete(() =>
                {
                    tempTransform1.SetSiblingIndex(stepIndex - 1);
                });
                tempTransform2.GetComponent<RectTransform>().DOAnchorPos(tempPos1, effectTime).SetEase(Ease.Linear).OnComplete(() =>
                {
                    tempTransform2.SetSiblingIndex(stepIndex);
                });
                mainContainer.GetComponent<VerticalLayoutGroup>().enabled = true;

                // Waits at least the tween length so the sibling swaps have run before the next
                // step reads children by index.
                if (rankDiff <= 4)
                {
                    yield return new WaitForSeconds(effectTime + 0.1f);
                }
                else
                {
                    yield return new WaitForSeconds(effectTime);
                }
            }
        }
        else if (selectedChildNumber < finalChildNumber)
        {
            // Moving down the list: the same swap with the row below, for i from the old index up
            // to finalChildNumber - 1.
            for (int i = selectedChildNumber; i < finalChildNumber; i++)
            {
                RectTransform tempTransform1 = mainContainer.GetChild(i).GetComponent<RectTransform>();
                RectTransform tempTransform2 = mainContainer.GetChild(i + 1).GetComponent<RectTransform>();
                Vector2 tempPos1 = tempTransform1.anchoredPosition;
                Vector2 tempPos2 = tempTransform2.anchoredPosition;
                UpdateUserData(tempTransform1, i + 2);

                if (i == selectedChildNumber || rankDiff <= 4)
                {
                    tempTransform1.DOScale(new Vector3(1.05f, 1.15f, 1f), effectTime / 2).OnComplete(() =>
                    {
                        if (rankDiff <= 4)
                        {
                            tempTransform1.DOScale(Vector3.one, effectTime / 2).SetDelay(effectTime / 2);
                        }
                    });
                }
                else if (i == finalChildNumber - 1)
                {
                    tempTransform1.DOScale(Vector3.one, effectTime / 2).SetDelay(effectTime / 2);
                }

                if (-tempTransform2.anchoredPosition.y - height > 0 && -tempTransform2.anchoredPosition.y - height < totalHeight)
                {
                    mainContainer.DOAnchorPosY(-tempTransform2.anchoredPosition.y - height, effectTime).SetEase(Ease.Linear);
                }
                else if (-tempTransform2.anchoredPosition.y - height < 0)
                {
                    mainContainer.DOAnchorPosY(0, effectTime).SetEase(Ease.Linear);
                }
                else if (-tempTransform2.anchoredPosition.y + height > totalHeight)
                {
                    mainContainer.DOAnchorPosY(totalHeight, effectTime).SetEase(Ease.Linear);
                }

                mainContainer.GetComponent<VerticalLayoutGroup>().enabled = false;
                PlaySound(a_stepup);
                int stepIndex = i;
                tempTransform1.GetComponent<RectTransform>().DOAnchorPos(tempPos2, effectTime).SetEase(Ease.Linear).OnComplete(() =>
                {
                    tempTransform1.SetSiblingIndex(stepIndex + 1);
                });
                tempTransform2.GetComponent<RectTransform>().DOAnchorPos(tempPos1, effectTime).SetEase(Ease.Linear).OnComplete(() =>
                {
                    tempTransform2.SetSiblingIndex(stepIndex);
                });
                mainContainer.GetComponent<VerticalLayoutGroup>().enabled = true;

                if (rankDiff <= 4)
                {
                    yield return new WaitForSeconds(effectTime + 0.1f);
                }
                else
                {
                    yield return new WaitForSeconds(effectTime);
                }
            }
        }

        // Removes the sorting override and shows the final rank on both the row and PlayerDetails,
        // with the shine effect on.
        Destroy(PlayerContainer.GetComponent<Canvas>());
        UpdateUserData(PlayerContainer, ownRank);
        UpdateUserData(PlayerDetails, ownRank);
        PlayerContainer.Find("Shine").gameObject.SetActive(true);

        // The win sound and confetti play only after climbing into the top three; a drop or a move
        // outside the top three ends quietly.
        if (selectedChildNumber > finalChildNumber && ownRank < 4)
        {
            yield return new WaitForSeconds(0.5f);
            PlaySound(a_win);
            confetti.SetActive(true);
        }

        // Saves the rank again here, so the climb does not repeat even if the screen is not closed
        // normally.
        PlayerPrefs.SetInt("StarTournamentUserRank", Singleton<TournamentController>.Instance.UserRank);
        scrollRect.enabled = true;
        CheckForBottomPanel();
    }

    /// <summary>
    /// Shows the bottom panel only when the user's entry is at list index 6 or later; within the
    /// first six it hides the panel and sets DragContent to a fixed height of 668. A user not in
    /// the list leaves everything as it was.
    /// </summary>
    void CheckForBottomPanel()
    {
        if (Singleton<TournamentController>.Instance.lstTournamentPlayersDetails == null)
        {
            return;
        }

        int index = Singleton<TournamentController>.Instance.lstTournamentPlayersDetails.FindIndex(f => f.Unique_Id == UserProfile.uniqueId);

        if (index > -1)//if user in results
        {
            if (index < 6)
            {
                BottomPanel.SetActive(false);
                Vector2 tempSizeDelta = DragContent.sizeDelta;
                DragContent.sizeDelta = new Vector2(tempSizeDelta.x, 668f);
                PlayerContainer.GetComponent<Tournament_PlayerContent>().doAnimation = false;
            }
            else
            {
                BottomPanel.SetActive(true);
                PlayerContainer.GetComponent<Tournament_PlayerContent>().doAnimation = true;
                // The row's CheckVisibility coroutine is started by name on that component, so it
                // runs while that object stays active.
                PlayerContainer.GetComponent<Tournament_PlayerContent>().StartCoroutine("CheckVisibility");
            }
        }
    }

    /// <summary>
    /// Plays nothing while sound is off; PlayOneShot lets the step sounds overlap on a single
    /// AudioSource.
    /// </summary>
    void PlaySound(AudioClip clip)
    {
        if (AudioManager.isSoundEnabled)
        {
            thisAudio.PlayOneShot(clip);
        }
    }
}
