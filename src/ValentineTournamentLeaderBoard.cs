/*
 * Builds and animates a Unity leaderboard screen for the Valentine tournament. OnEnable subscribes
 * to the controller's static events and asks it for the list. When the list arrives, FillData
 * turns the shared ValentineTournamentPlayersDetails list into rows. Other players get clones of a
 * template, and the local user reuses PlayerContainer. Equal scores share a rank. If the rank
 * saved in PlayerPrefs differs from the new one, the user's row is first put back at the old
 * position. Waitting then swaps it one place per step toward the new position, scrolling to follow
 * it. OnDisable unsubscribes and saves the controller's UserRank as the starting rank for the next
 * opening.
 */
using DG.Tweening;
using LannoLin.Controllers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ValentineTournamentLeaderBoard : MonoBehaviour
{
    /// <summary>
    /// The local user's row; it is reused and repositioned rather than cloned, and its Canvas,
    /// Tournament_PlayerContent and "Shine" child are driven during the rank animation.
    /// </summary>
    public Transform PlayerContainer;
    public Transform PlayerDetails;
    /// <summary>
    /// Template row that is cloned once for every other player in the list.
    /// </summary>
    public Transform UserContainer;
    public List<Sprite> BadgeImages;
    /// <summary>
    /// Entries 0 to 2 are the frames for ranks 1 to 3, and the last entry is the frame for ranks 4
    /// to 10, so the list needs at least three sprites.
    /// </summary>
    public List<Sprite> GiftBoxImages;
    public GameObject BottomPanel;
    public GameObject txtLoading;
    public RectTransform DragContent;
    /// <summary>
    /// Set only when the user's own entry is found in the list; while it is null, FillData skips
    /// the rank-change animation.
    /// </summary>
    Transform playerMainContiner;

    [SerializeField] GameObject TournamentOverText;
    [SerializeField] GameObject ClockPanel;

    /// <summary>
    /// Filled in by FillData just before the animation and read by Waitting for the scroll-follow
    /// math: half the viewport height, layout spacing, and the largest scroll offset.
    /// </summary>
    float height, spacing, totalHeight;
    public ScrollRect scrollRect;
    public RectTransform mainContainer;
    public int numberOfChild;
    /// <summary>
    /// Child indices where the user's row starts (old rank minus one) and ends (new rank minus one)
    /// during the animation.
    /// </summary>
    public int selectedChildNumber = 0;
    public int finalChildNumber = 0;
    /// <summary>
    /// oldRank comes from PlayerPrefs and ownRank from the freshly built list; their difference
    /// decides whether and which way the row animates.
    /// </summary>
    [SerializeField]
    int oldRank = 0, ownRank = 0;
    /// <summary>
    /// Rows cloned from UserContainer, kept so they can be destroyed before the list is rebuilt.
    /// </summary>
    private List<GameObject> lstObjects = new List<GameObject>();
    /// <summary>
    /// Duration of one swap step, and of the scroll tween for that step.
    /// </summary>
    public float effectTime = 0.2f;
    /// <summary>
    /// Pause before the first swap step, so the row is seen at its old rank.
    /// </summary>
    public float delay = 2f;
    [SerializeField]
    AudioClip a_stepup, a_win;
    public int tempDownRank = 4, tempUpRank = 4;
    AudioSource thisAudio;
    [SerializeField]
    GameObject confetti;
    /// <summary>
    /// Cleared on the first FillData run and never set back, so only the first list-fetched event
    /// on this instance builds the board.
    /// </summary>
    private bool doShowResults = true;

    /// <summary>
    /// Coroutine started by the list-fetched event. It hides the loading text, rebuilds the rows
    /// and works out the user's rank. It then either places the user at the old rank and hands off
    /// to Function for the animation, or goes straight to CheckForBottomPanel.
    /// </summary>
    IEnumerator FillData()
    {
        if (doShowResults)
        {
            doShowResults = false;
            ownRank = 1;
            txtLoading.SetActive(false);
            foreach (var obj in lstObjects)
            {
                Destroy(obj);
            }
            lstObjects.Clear();

            // Nothing is built for a null or empty list, and the loading text stays hidden.
            if (Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails != null && Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails.Count > 0)
            {
                int user_rank = 1, counter = 0;
                if (Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails.Count > 0)
                {
                    // Distinct scores in list order. A tie is then detected by comparing each
                    // row's score with the score at the current distinct position.
                    List<int> scorelist = Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails.Select(f => f.Score).Distinct().ToList();
                    // oldIndex is the first entry holding the user's total score, and newIndex is
                    // the first entry holding that score with the user's id. For example, with [A
                    // 90, B 70, me 70], oldIndex is 1 and newIndex is 2.
                    int oldIndex = Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails.FindIndex(f => f.Score == Singleton<ValentineTournamentController>.Instance.ValentineTournamentTotalScore);
                    int newIndex = Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails.FindIndex(f => f.Score == Singleton<ValentineTournamentController>.Instance.ValentineTournamentTotalScore && f.Unique_Id == UserProfile.uniqueId);
                    // Swaps the user ahead of the other players tied on the same score. This
                    // changes the controller's shared list in place, so later lookups such as
                    // CheckForBottomPanel see the swapped order.
                    if (oldIndex != newIndex && oldIndex > -1 && newIndex > -1)
                    {
                        var temp = Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[oldIndex];
                        Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[oldIndex] = Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[newIndex];
                        Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[newIndex] = temp;
                    }


                    for (int i = 0; i < Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails.Count; i++)
                    {
                        // Entries with an empty name or id get no row, but they still count in i,
                        // so the ranks after them skip a number.
                        if (!string.IsNullOrEmpty(Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[i].Name) && !string.IsNullOrEmpty(Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[i].Unique_Id))
                        {
                            Transform t;
                            var temp = Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[i];
                            // A score equal to the one at the current distinct position is a tie
                            // and keeps the previous rank. Otherwise the rank becomes the list
                            // position plus one. For scores 50, 50, 40 this gives ranks 1, 1, 3.
                            if (scorelist[counter] == Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[i].Score)
                            {
                                user_rank = user_rank;
                            }
                            else
                            {
                                counter = scorelist.IndexOf(Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[i].Score);
                                user_rank = i + 1;
                            }
                            if (temp.Unique_Id != UserProfile.uniqueId)
                            {
                                // Clones are added to lstObjects so that a rebuild can destroy
                                // them.
                                t = Instantiate(UserContainer.gameObject).transform;
                                lstObjects.Add(t.gameObject);
                                t.SetParent(mainContainer);
                                t.localScale = Vector3.one;
                                // After reparenting, scale and position are reset, leaving
                                // placement to the container's layout.
                                t.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                            }
                            else
                            {
                                // The user's own row is the existing PlayerContainer, not a clone.
                                // Recording it in playerMainContiner is what later allows the
                                // animation.
                                t = PlayerContainer;
                                playerMainContiner = t;
                                // The details panel gets the same badge choice as the row: badge-1
                                // to badge-3 for the top three, otherwise badge-4 with the rank
                                // written in its text.
                                if (user_rank < 4)
                                {
                                    PlayerDetails.Find("badge-" + user_rank).gameObject.SetActive(true);
                                    PlayerDetails.Find("badge-" + user_rank + "/txt-badge").GetComponent<Text>().text = user_rank.ToString();
                                }
                                else
                                {
                                    PlayerDetails.Find("badge-4").gameObject.SetActive(true);
                                    PlayerDetails.Find("badge-4/txt-badge").GetComponent<Text>().text = user_rank.ToString();
                                }
                                ownRank = user_rank;
                                if (user_rank < 4)
                                {
                                    // Frame choice for the details panel: rank r below 4 uses
                                    // GiftBoxImages[r - 1], ranks 4 to 10 use the last sprite, and
                                    // from rank 11 the frame is hidden.
                                    PlayerDetails.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[user_rank - 1];
                                    PlayerDetails.Find("img-frame").GetComponent<Image>().SetNativeSize();
                                }
                                else if (user_rank < 11)
                                {
                                    PlayerDetails.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[GiftBoxImages.Count - 1];
                                    PlayerDetails.Find("img-frame").GetComponent<Image>().SetNativeSize();

                                }
                                else
                                {
                                    PlayerDetails.Find("img-frame").gameObject.SetActive(false);
                                }

                                // The details panel shows the controller's total score rather than
                                // the list entry's score.
                                PlayerDetails.Find("reward-panel/txt-reward").GetComponent<Text>().text = Singleton<ValentineTournamentController>.Instance.ValentineTournamentTotalScore.ToString();
                                // Moving the row to the end places it after the rows built so far.
                                // Clones created later are parented afterward, so the row keeps
                                // its list order.
                                t.SetAsLastSibling();
                            }
                            t.gameObject.SetActive(true);
                            // The same badge and frame rules are applied to every row, the user's
                            // included. For example, rank 7 shows badge-4 with "7" and the last
                            // gift box sprite.
                            if (user_rank < 4)
                            {
                                t.Find("badge-" + user_rank).gameObject.SetActive(true);
                                t.Find("badge-" + user_rank + "/txt-badge").GetComponent<Text>().text = user_rank.ToString();
                                t.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[user_rank - 1];
                                t.Find("img-frame").GetComponent<Image>().SetNativeSize();
                            }
                            else
                            {
                                t.Find("badge-4").gameObject.SetActive(true);
                                t.Find("badge-4/txt-badge").GetComponent<Text>().text = user_rank.ToString();
                                if (user_rank < 11)
                                {
                                    t.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[GiftBoxImages.Count - 1];
                                    t.Find("img-frame").GetComponent<Image>().SetNativeSize();
                                }
                                else
                                {
                                    t.Find("img-frame").gameObject.SetActive(false);
                                }

                            }

                            t.Find("txt-name").GetComponent<Text>().text = temp.Name;
                            t.Find("reward-panel/txt-reward").GetComponent<Text>().text = temp.Score.ToString();
                        }
                    }
                }
                else
                {

                    // Fills only the user's row with rank 1. It uses the Facebook picture when the
                    // user's own entry is found among the friends data, and the first list entry's
                    // name and score.
                    Transform t = PlayerContainer;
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
                    PlayerDetails.Find("txt-name").GetComponent<Text>().text = user_rank + ".";
                    PlayerDetails.Find("reward-panel/txt-reward").GetComponent<Text>().text = Singleton<ValentineTournamentController>.Instance.ValentineTournamentTotalScore.ToString();
                    t.SetAsLastSibling();
                    t.gameObject.SetActive(true);
                    if (user_rank < 11)
                    {
                        if (user_rank < 4)
                        {
                            t.Find("badge-" + user_rank).gameObject.SetActive(true);
                            t.Find("badge-" + user_rank + "/txt-badge").GetComponent<Text>().text = user_rank.ToString();
                            t.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[user_rank - 1];
                            t.Find("img-frame").GetComponent<Image>().SetNativeSize();
                        }
                        else
                        {
                            t.Find("badge-4").gameObject.SetActive(true);
                            t.Find("badge-4/txt-badge").GetComponent<Text>().text = user_rank.ToString();
                            t.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[GiftBoxImages.Count - 1];
                            t.Find("img-frame").GetComponent<Image>().SetNativeSize();
                        }
                    }
                    else
                    {
                        t.Find("badge-4").gameObject.SetActive(true);
                        t.Find("badge-4/txt-badge").GetComponent<Text>().text = user_rank.ToString();
                        t.Find("img-frame").gameObject.SetActive(false);
                    }
                    ownRank = user_rank;
                    t.Find("txt-name").GetComponent<Text>().text = Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[0].Name;
                    t.Find("reward-panel/txt-reward").GetComponent<Text>().text = Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails[0].Score.ToString();
                }
                // The saved rank defaults to ownRank, so with no saved value the two ranks match
                // and no animation runs.
                oldRank = PlayerPrefs.GetInt("ValentineTournamentUserRank", ownRank);
                // The old rank is used as a sibling index, so it must lie between 1 and the number
                // of children in mainContainer.
                if (ownRank != oldRank && playerMainContiner != null && oldRank > 0 && oldRank <= mainContainer.childCount)
                {
                    // Puts the user's row back at its old position and badge, so the animation can
                    // start from there.
                    playerMainContiner.SetSiblingIndex(oldRank - 1);
                    BottomPanel.SetActive(false);
                    if (oldRank > 0)
                    {
                        UpdateUserData(playerMainContiner, oldRank);
                    }

                    // Resumes on a later frame, so the positions read below reflect the layout
                    // after the reordering.
                    yield return new WaitForSeconds(0f);
                    // height is half the viewport height. Subtracting it from a row's depth
                    // scrolls that row to the middle of the view.
                    height = mainContainer.parent.GetComponent<RectTransform>().sizeDelta.y / 2;
                    spacing = mainContainer.GetComponent<VerticalLayoutGroup>().spacing;
                    numberOfChild = mainContainer.childCount;
                    selectedChildNumber = oldRank - 1;
                    finalChildNumber = ownRank - 1;
                    // The largest scroll offset, assuming every row is as tall as PlayerContainer.
                    // For example, 20 rows of 100 with spacing 10 in an 800-high view give 1900 +
                    // 180 - 800 = 1280.
                    totalHeight = ((numberOfChild - 1) * PlayerContainer.GetComponent<RectTransform>().sizeDelta.y) + ((numberOfChild - 2) * spacing) - scrollRect.GetComponent<RectTransform>().sizeDelta.y; ;
                    var tempPos = playerMainContiner.GetComponent<RectTransform>().anchoredPosition;
                    // Scrolls so the user's row is centred, clamped between 0 and totalHeight. For
                    // example, a row at y = -1000 with height 400 scrolls to 600.
                    if (-tempPos.y - height > 0 && -tempPos.y - height < totalHeight)
                    {
                        mainContainer.DOAnchorPosY(-tempPos.y - height, effectTime).SetEase(Ease.InQuad);
                    }
                    else if (-tempPos.y - height < 0)
                    {
                        mainContainer.DOAnchorPosY(0, effectTime).SetEase(Ease.InQuad);
                    }
                    else if (-tempPos.y + height > totalHeight)
                    {
                        mainContainer.DOAnchorPosY(totalHeight, effectTime).SetEase(Ease.InQuad);
                    }
                    Function();
                }
                else
                {
                    CheckForBottomPanel();
                }
            }
        }
    }

    /// <summary>
    /// Resets the badges and frame on a row, then shows only those for currentRank. It uses the
    /// same rules as FillData: ranks 1 to 3 get their own badge and frame, 4 to 10 get badge-4 and
    /// the last frame, and 11 and above get no frame.
    /// </summary>
    void UpdateUserData(Transform container, int currentRank)
    {
        // All four badges are turned off first, because a row passing through several ranks would
        // otherwise show more than one.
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
            container.Find("img-frame").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only when input is allowed, and blocks further input for half a second so a double tap
    /// does not close the screen twice.
    /// </summary>
    public void OnCloseButtonClick(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            OnClose();
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }


    /// <summary>
    /// Chooses between the clock and the tournament-over text by the controller's reward flag. It
    /// blocks input for a second and then requests the leaderboard list.
    /// </summary>
    private void OnEnable()
    {
        // thisAudio is fetched here, so PlaySound relies on the screen having been enabled first.
        thisAudio = GetComponent<AudioSource>();
        if (Singleton<ValentineTournamentController>.Instance.doShowValentineRewardScreen)
        {
            ClockPanel.SetActive(false);
            TournamentOverText.SetActive(true);
        }
        else
        {
            ClockPanel.SetActive(true);
            TournamentOverText.SetActive(false);
        }

        BottomPanel.SetActive(false);
        Singleton<InputController>.Instance.DisableInputForDelay(1f);
        // Subscribing before the request means a reply that arrives at once is not missed. Both
        // events are static, so OnDisable must remove the handlers.
        ValentineTournamentController.ValentineTournamentUserListFetched += ValentineTournamentController_OnTournamentUserListFetched;
        ValentineTournamentController.ValentineTournamentDataFetched += ValentineTournamentController_OnTournamentDataFetched;
        Singleton<ValentineTournamentController>.Instance.GetValentineListForLeaderBoard();
    }

    /// <summary>
    /// A failed data fetch closes the screen.
    /// </summary>
    private void ValentineTournamentController_OnTournamentDataFetched(bool obj)
    {
        if (!obj)
        {
            GameController.instance.DespawnUIScreen(true);
        }
    }

    /// <summary>
    /// Started by name, so the coroutine can also be addressed by that string.
    /// </summary>
    private void ValentineTournamentController_OnTournamentUserListFetched()
    {
        StartCoroutine("FillData");
    }

    /// <summary>
    /// The rank saved here becomes oldRank the next time the screen opens, so the next animation
    /// starts from the controller's UserRank.
    /// </summary>
    private void OnDisable()
    {
        ValentineTournamentController.ValentineTournamentUserListFetched -= ValentineTournamentController_OnTournamentUserListFetched;
        ValentineTournamentController.ValentineTournamentDataFetched -= ValentineTournamentController_OnTournamentDataFetched;
        // When the reward flag is set, closing this screen leads to the tournament-complete
        // screen.
        if (Singleton<ValentineTournamentController>.Instance.doShowValentineRewardScreen)
        {
            EpisodeScreenManager.instance.ShowValentineTournamentCompleteScreen();
        }
        PlayerPrefs.SetInt("ValentineTournamentUserRank", Singleton<ValentineTournamentController>.Instance.UserRank);
    }

    /// <summary>
    /// Locks scrolling, turns off the row's visibility animation and hides the bottom panel, then
    /// runs the step-by-step rank animation.
    /// </summary>
    public void Function()
    {
        scrollRect.enabled = false;
        PlayerContainer.GetComponent<Tournament_PlayerContent>().doAnimation = false;
        BottomPanel.SetActive(false);
        StartCoroutine(Waitting());
    }

    /// <summary>
    /// Moves the user's row one place per step from selectedChildNumber to finalChildNumber. At
    /// each step it swaps anchored positions with the neighbouring row, updates the badge, plays a
    /// step sound and scrolls to follow. At the end it settles the final badges and re-enables
    /// scrolling.
    /// </summary>
    IEnumerator Waitting()
    {
        // Runs first for its DragContent sizing. The lines after it undo the bottom panel and
        // visibility tracking it may switch on, so they stay off while the row moves.
        CheckForBottomPanel();
        PlayerContainer.GetComponent<Tournament_PlayerContent>().StopCoroutine("CheckVisibility");
        PlayerContainer.GetComponent<Tournament_PlayerContent>().doAnimation = false;
        BottomPanel.SetActive(false);
        // Moves of four places or fewer pulse every step and wait an extra 0.1 s per step. Longer
        // moves keep the row stretched until the last step.
        int rankDiff = Mathf.Abs(oldRank - ownRank);
        yield return new WaitForSeconds(delay);
        // A sorting override draws the moving row above the rows it passes. It relies on a sorting
        // layer named "UI layer" and is removed after the loop.
        PlayerContainer.gameObject.AddComponent<Canvas>();
        PlayerContainer.GetComponent<Canvas>().overrideSorting = true;
        PlayerContainer.GetComponent<Canvas>().sortingLayerName = "UI layer";
        PlayerContainer.GetComponent<Canvas>().sortingOrder = 1;
        // A larger start index than end index means the user moved up the board.
        if (selectedChildNumber > finalChildNumber)
        {
            for (int i = selectedChildNumber; i > finalChildNumber; i--)
            {

                // trans_1 is the user's row at index i, and trans_2 is the row just above it that
                // it trades places with.
                RectTransform trans_1 = mainContainer.GetChild(i).GetComponent<RectTransform>();
                RectTransform trans_2 = mainContainer.GetChild(i - 1).GetComponent<RectTransform>();
                Vector2 pos_1 = trans_1.anchoredPosition;
                Vector2 pos_2 = trans_2.anchoredPosition;
                // Shows the rank being entered. Moving from index 9 to index 8 shows rank 9.
                UpdateUserData(trans_1, i);
                // Stretches the row on the first step, and on every step of a short move. Short
                // moves shrink back after each step, while long moves shrink back only on the last
                // step, at finalChildNumber + 1.
                if (i == selectedChildNumber || rankDiff <= 4)
                {
                    trans_1.DOScale(new Vector3(1.05f, 1.15f, 1), effectTime / 2).OnComplete(() =>
                    {
                        if (rankDiff <= 4)
                            trans_1.DOScale(Vector3.one, effectTime / 2).SetDelay(effectTime / 2);
                    });
                }
                else if (i == finalChildNumber + 1)
                    trans_1.DOScale(Vector3.one, effectTime / 2).SetDelay(effectTime / 2);
                // Scrolls to centre the row being passed, clamped to the range 0 to totalHeight as
                // in FillData.
                if (-(trans_2.anchoredPosition.y) - height > 0 && -(trans_2.anchoredPosition.y) - height < totalHeight)
                    mainContainer.DOAnchorPosY((-trans_2.anchoredPosition.y - height), effectTime).SetEase(Ease.InQuad);
                else if (-(trans_2.anchoredPosition.y) - height < 0)
                    mainContainer.DOAnchorPosY(0, effectTime).SetEase(Ease.InQuad);
                else if (-(trans_2.anchoredPosition.y) + height > totalHeight)
                    mainContainer.DOAnchorPosY(totalHeight, effectTime).SetEase(Ease.InQuad);

                mainContainer.GetComponent<VerticalLayoutGroup>().enabled = false;
                PlaySound(a_stepup);
                // The callbacks run after the loop has moved on, so the step's index is copied
                // into idx rather than reading i.
                int idx = i;
                trans_1.GetComponent<RectTransform>().DOAnchorPos(pos_2, effectTime).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    trans_1.SetSiblingIndex(idx - 1);
                });
                trans_2.GetComponent<RectTransform>().DOAnchorPos(pos_1, effectTime).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    trans_2.SetSiblingIndex(idx);
                });
                mainContainer.GetComponent<VerticalLayoutGroup>().enabled = true;
                // Waiting about one tween length lets the sibling swap finish before the next step
                // looks up children by index.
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
            // The user moved down the board. Here trans_2 is the row just below, and each step
            // moves the row one place lower.
            for (int i = selectedChildNumber; i < finalChildNumber; i++)
            {
                RectTransform trans_1 = mainContainer.GetChild(i).GetComponent<RectTransform>();
                RectTransform trans_2 = mainContainer.GetChild(i + 1).GetComponent<RectTransform>();
                Vector2 pos_1 = trans_1.anchoredPosition;
                Vector2 pos_2 = trans_2.anchoredPosition;
                // Moving from index i to index i + 1 means rank i + 2. For example, index 3 to
                // index 4 shows rank 5.
                UpdateUserData(trans_1, i + 2);
                if (i == selectedChildNumber || rankDiff <= 4)
                {
                    trans_1.DOScale(new Vector3(1.05f, 1.15f, 1), effectTime / 2).OnComplete(() =>
                        {
                            if (rankDiff <= 4)
                                trans_1.DOScale(Vector3.one, effectTime / 2).SetDelay(effectTime / 2);
                        });
                }
                else if (i == finalChildNumber - 1)
                    trans_1.DOScale(Vector3.one, effectTime / 2).SetDelay(effectTime / 2);
                if (-(trans_2.anchoredPosition.y) - height > 0 && -(trans_2.anchoredPosition.y) - height < totalHeight)
                    mainContainer.DOAnchorPosY((-(trans_2.anchoredPosition.y) - height), effectTime).SetEase(Ease.InQuad);
                else if (-(trans_2.anchoredPosition.y) - height < 0)
                    mainContainer.DOAnchorPosY(0, effectTime).SetEase(Ease.InQuad);
                else if (-(trans_2.anchoredPosition.y) + height > totalHeight)
                    mainContainer.DOAnchorPosY(totalHeight, effectTime).SetEase(Ease.InQuad);
                mainContainer.GetComponent<VerticalLayoutGroup>().enabled = false;
                PlaySound(a_stepup);
                int idx = i;
                trans_1.GetComponent<RectTransform>().DOAnchorPos(pos_2, effectTime).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    trans_1.SetSiblingIndex(idx + 1);
                });
                trans_2.GetComponent<RectTransform>().DOAnchorPos(pos_1, effectTime).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    trans_2.SetSiblingIndex(idx);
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
        // After the last step, the sorting override is removed, both the row and the details panel
        // show the final rank, and the Shine highlight is turned on.
        Destroy(PlayerContainer.GetComponent<Canvas>());
        UpdateUserData(PlayerContainer, ownRank);

        UpdateUserData(PlayerDetails, ownRank);
        PlayerContainer.Find("Shine").gameObject.SetActive(true);

        // The win sound and confetti play, after half a second, only when the user climbed and
        // finished in the top three.
        if (selectedChildNumber > finalChildNumber && ownRank < 4)
        {
            yield return new WaitForSeconds(0.5f);

            PlaySound(a_win);
            confetti.SetActive(true);
        }
        // Saves the rank here as well as in OnDisable, so the next opening starts from it.
        PlayerPrefs.SetInt("ValentineTournamentUserRank", Singleton<ValentineTournamentController>.Instance.UserRank);
        scrollRect.enabled = true;
        CheckForBottomPanel();
    }

    /// <summary>
    /// Checks the user's position in the shared list. If the user is not found, nothing changes.
    /// </summary>
    void CheckForBottomPanel()
    {
        int index = Singleton<ValentineTournamentController>.Instance.ValentineTournamentPlayersDetails.FindIndex(f => f.Unique_Id == UserProfile.uniqueId);
        if (index > -1)
        {
            // For the first five positions, the bottom panel stays hidden and the scroll content
            // height is set to 540. Further down, the panel is shown and the row's visibility
            // check starts.
            if (index < 5)
            {
                BottomPanel.SetActive(false);
                Vector2 sz = DragContent.sizeDelta;
                DragContent.sizeDelta = new Vector2(sz.x, 540);
                PlayerContainer.GetComponent<Tournament_PlayerContent>().doAnimation = false;
            }
            else
            {
                BottomPanel.SetActive(true);
                PlayerContainer.GetComponent<Tournament_PlayerContent>().doAnimation = true;
                // Started by name, which is what lets Waitting stop it with
                // StopCoroutine("CheckVisibility").
                PlayerContainer.GetComponent<Tournament_PlayerContent>().StartCoroutine("CheckVisibility");
            }
        }
    }

    /// <summary>
    /// Plays the clip as a one-shot only when sound is enabled in AudioManager.
    /// </summary>
    private void PlaySound(AudioClip clip)
    {
        if (AudioManager.isSoundEnabled)
        {
            thisAudio.PlayOneShot(clip);
        }
    }
}
