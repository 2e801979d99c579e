/*
 * Builds the Valentine tournament results screen from the player list held by
 * ValentineTournamentController. OnEnable hides the bottom panel, blocks input briefly, subscribes
 * to the controller's events and calls FillData. FillData clones one row per other player from a
 * template and reuses a fixed row for the local user. It also ranks players so that tied scores
 * share a rank. OnDisable unsubscribes, resets the controller's data, requests a claim and asks
 * the episode screen to check for a tournament popup.
 */
using System.Collections.Generic;
using System.Linq;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class ValentineTournamentCloseScreen : MonoBehaviour
{
    public Transform PlayerContainer;
    public Transform PlayerDetails;
    public Transform UserContainer;
    public List<Sprite> BadgeImages;

    /// <summary>
    /// The first three sprites are indexed by rank 1 to 3; the last sprite is shared by ranks 4 to
    /// 10.
    /// </summary>
    public List<Sprite> GiftBoxImages;
    public GameObject BottomPanel, txtLoading;

    // Store object to delete
    List<GameObject> lstObjects = new List<GameObject>();
    public RectTransform DragContent;
    /// <summary>
    /// Records whether DragContent currently carries the extra 100 units of height, so repeated
    /// FillData calls add or remove it only once.
    /// </summary>
    private bool dragContentExtended;
    // populate all tournament data
    private void FillData()
    {
        // Stays 0 when the local user is absent from the list, which later counts as a top rank
        // and hides the bottom panel.
        int playerRank = 0;
        txtLoading.SetActive(false);
        foreach (var obj in lstObjects)
        {
            Destroy(obj);
        }
        lstObjects.Clear();

        if (ValentineTournamentController.Instance.ValentineTournamentPlayersDetails != null && ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.Count > 0)
        {
            int serialNo = 1;
            int checkRank = 0;
            if (ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.Count > 0)
            {
                // Distinct keeps the scores in first-seen order. The ranking below needs equal
                // scores to sit next to each other in the list.
                List<int> checkScore = ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.Select(f => f.Score).Distinct().ToList();

                for (int i = 0; i < ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.Count; i++)
                {
                    Transform parentObj = null;
                    ValentineTournamentPlayersDetails item = ValentineTournamentController.Instance.ValentineTournamentPlayersDetails[i];

                    // When the score changes, the rank jumps to the row's 1-based position, giving
                    // ranks like 1, 1, 3. For scores 50, 50, 40 the distinct list is [50, 40].
                    // Rows 0 and 1 match 50 and get rank 1. Row 2 differs, so checkRank becomes 1
                    // and serialNo becomes 3.
                    if (checkScore[checkRank] != ValentineTournamentController.Instance.ValentineTournamentPlayersDetails[i].Score)
                    {
                        checkRank++;
                        serialNo = (i + 1);
                    }

                    if (item.Unique_Id != UserProfile.uniqueId)
                    {
                        // Every other player gets a fresh clone of the template row, placed under
                        // the same parent and reset in scale and position.
                        parentObj = Instantiate(UserContainer.gameObject).transform;
                        lstObjects.Add(parentObj.gameObject);
                        parentObj.SetParent(UserContainer.parent);
                        parentObj.localScale = Vector3.one;
                        parentObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    }
                    else
                    {
                        parentObj = PlayerContainer;
                        // PlayerContainer and PlayerDetails persist between fills, so all four
                        // badges are hidden first. This stops an old rank's badge from staying
                        // visible.
                        for (int b = 1; b <= 4; b++)
                        {
                            PlayerDetails.Find("badge-" + b).gameObject.SetActive(false);
                            PlayerContainer.Find("badge-" + b).gameObject.SetActive(false);
                        }
                        PlayerDetails.Find("img-frame").gameObject.SetActive(true);
                        PlayerContainer.Find("img-frame").gameObject.SetActive(true);
                        // Ranks 1 to 3 each have their own badge; every later rank shares badge-4
                        // with the number written into it.
                        if (serialNo < 4)
                        {
                            PlayerDetails.Find("badge-" + serialNo).gameObject.SetActive(true);
                            PlayerDetails.Find("badge-" + serialNo + "/txt-badge").GetComponent<Text>().text = serialNo.ToString();
                        }
                        else
                        {
                            PlayerDetails.Find("badge-4").gameObject.SetActive(true);
                            PlayerDetails.Find("badge-4/txt-badge").GetComponent<Text>().text = serialNo.ToString();
                        }

                        playerRank = serialNo;

                        // Gift box sprite by rank: for 1 to 3 it is GiftBoxImages[rank - 1], for 4
                        // to 10 it is the last sprite, and from 11 on the frame is hidden.
                        if (serialNo < 4)
                        {
                            PlayerDetails.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[serialNo - 1];
                            PlayerDetails.Find("img-frame").GetComponent<Image>().SetNativeSize();
                        }
                        else if (serialNo < 11)
                        {
                            PlayerDetails.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[GiftBoxImages.Count - 1];
                            PlayerDetails.Find("img-frame").GetComponent<Image>().SetNativeSize();
                        }
                        else
                        {
                            PlayerDetails.Find("img-frame").gameObject.SetActive(false);
                        }

                        // The details panel shows the controller's total score, while the row
                        // below shows this entry's own score.
                        PlayerDetails.Find("reward-panel/txt-reward").GetComponent<Text>().text = ValentineTournamentController.Instance.ValentineTournamentTotalScore.ToString();

                        // Moves the local user's row to the end of its parent's children.
                        parentObj.SetAsLastSibling();
                    }

                    parentObj.gameObject.SetActive(true);

                    // Applies the same badge and gift box rules to the row being filled, whether
                    // it is a clone or the user's own row.
                    if (serialNo < 4)
                    {
                        parentObj.Find("badge-" + serialNo).gameObject.SetActive(true);
                        parentObj.Find("badge-" + serialNo + "/txt-badge").GetComponent<Text>().text = serialNo.ToString();

                        parentObj.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[serialNo - 1];
                        parentObj.Find("img-frame").GetComponent<Image>().SetNativeSize();
                    }
                    else
                    {
                        parentObj.Find("badge-4").gameObject.SetActive(true);
                        parentObj.Find("badge-4/txt-badge").GetComponent<Text>().text = serialNo.ToString();

                        if (serialNo < 11)
                        {
                            parentObj.Find("img-frame").GetComponent<Image>().sprite = GiftBoxImages[GiftBoxImages.Count - 1];
                            parentObj.Find("img-frame").GetComponent<Image>().SetNativeSize();
                        }
                        else
                        {
                            parentObj.Find("img-frame").gameObject.SetActive(false);
                        }
                    }

                    parentObj.Find("txt-name").GetComponent<Text>().text = item.Name;
                    parentObj.Find("reward-panel/txt-reward").GetComponent<Text>().text = item.Score.ToString();
                }

            }
        }
        // Ranks below 5 (including the absent-user 0) hide the bottom panel and make DragContent
        // 100 taller. Any other rank shows the panel and takes the 100 back.
        if (playerRank < 5)
        {
            BottomPanel.SetActive(false);
            if (!dragContentExtended)
            {
                Vector2 size = DragContent.sizeDelta;
                DragContent.sizeDelta = new Vector2(size.x, size.y + 100);
                dragContentExtended = true;
            }
        }
        else
        {
            BottomPanel.SetActive(true);
            if (dragContentExtended)
            {
                Vector2 size = DragContent.sizeDelta;
                DragContent.sizeDelta = new Vector2(size.x, size.y - 100);
                dragContentExtended = false;
            }
        }


        PlayerContainer.GetComponent<Tournament_PlayerContent>().doAnimation = true;
        // The coroutine is started by its string name on the Tournament_PlayerContent component,
        // after doAnimation is set.
        PlayerContainer.GetComponent<Tournament_PlayerContent>().StartCoroutine("CheckVisibility");
    }

    public void OnCloseButtonClick(Transform clickedButton)
    {
        // Input is blocked for half a second after an accepted tap, so a quick second tap does not
        // close the screen twice.
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            OnClose();
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    void OnEnable()
    {
        if (BottomPanel != null)
        {
            BottomPanel.SetActive(false);
        }
        // Blocks input for a second while the screen opens. The handlers are attached here and
        // removed in OnDisable so they do not pile up across openings.
        InputController.Instance.DisableInputForDelay(1.0f);
        ValentineTournamentController.ValentineTournamentUserListFetched += ValentineTournamentController_OnTournamentUserListFetched;
        ValentineTournamentController.ValentineTournamentDataFetched += ValentineTournamentController_OnTournamentDataFetched;
        // Fills from whatever data the controller already holds at the moment the screen is
        // enabled.
        FillData();
    }

    private void ValentineTournamentController_OnTournamentDataFetched(bool fetchSuccess)
    {
    }

    void ValentineTournamentController_OnTournamentUserListFetched()
    {
    }

    void OnDisable()
    {
        Debug.LogError("Close Screen Disable Calling...");
        // Unsubscribing mirrors OnEnable; the controller's events are static, so a missed removal
        // would keep this screen referenced.
        ValentineTournamentController.ValentineTournamentUserListFetched -= ValentineTournamentController_OnTournamentUserListFetched;
        ValentineTournamentController.ValentineTournamentDataFetched -= ValentineTournamentController_OnTournamentDataFetched;
        if (ValentineTournamentController.Instance != null)
        {
            // The controller's data is reset before the claim request is sent; the claim's
            // callback is given an empty body.
            ValentineTournamentController.Instance.ResetTournamentData();
            ValentineTournamentController.Instance.CallValentineClaim(refreshStatus => { });
        }

        if (EpisodeScreenManager.instance != null)
        {
            // After closing, the episode screen is asked to check for a tournament popup, if that
            // manager exists.
            EpisodeScreenManager.instance.CheckForTournamentPopup();
        }

    }
}
