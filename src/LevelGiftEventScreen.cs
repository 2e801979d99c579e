/*
 * Shows the contents of one gift. On start it labels the level, reports the gift button tap, then
 * looks up the gift for levelNo in LevelGiftEventController and reveals the matching box and
 * reward icons. It closes through GameController when the gift is missing, when OK is pressed, or
 * when the event timer stops while input is allowed.
 */
using LannoLin;
using LannoLin.Controllers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelGiftEventScreen : MonoBehaviour
{
    public GameObject Giftbox_1;
    public GameObject Giftbox_2;
    public GameObject Giftbox_3;

    public List<GameObject> PowerContainer = new List<GameObject>();

    /// <summary>
    /// The level whose gift is shown, displayed as levelNo + 1; left empty, it selects the
    /// controller's pending gift.
    /// </summary>
    public string levelNo;

    [SerializeField]
    private Text levelInfoText = null;

    private void OnEnable()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.gift_tournament_tap.ToString());
        LevelGiftEventController.OnLevelGiftTimerStopped += HandleOnLevelGiftTimerStopped;
    }

    private void HandleOnLevelGiftTimerStopped()
    {
        if (InputController.canInput)
        {
            OnClose();
        }
    }

    private void OnDisable()
    {
        LevelGiftEventController.OnLevelGiftTimerStopped -= HandleOnLevelGiftTimerStopped;
    }

    IEnumerator Start()
    {
        levelInfoText.setFormattedTextWithID("txtGiftEventScreen", new TextFormation("###", (levelNo.TryParseInt(0) + 1).ToString()));
        // Labelling happens first, then a 0.1 second wait, then the tap report and the gift
        // lookup.
        yield return new WaitForSeconds(0.1f);
        DataBaseManager.Instance.UpdateGiftButtonClick(PlayerPrefs.GetString("GiftEventId", "0"));
     
        LevelGiftEventRewards giftEventRewards = LevelGiftEventController.Instance.GetCompletedLevelRewardDetails(levelNo);
        if (giftEventRewards != null)
        {
            // Any type other than Wood or Silver shows the third box.
            if (giftEventRewards.GiftType == LevelGiftEventController.GiftboxType.Wood)
                Giftbox_1.SetActive(true);
            else if (giftEventRewards.GiftType == LevelGiftEventController.GiftboxType.Silver)
                Giftbox_2.SetActive(true);
            else
                Giftbox_3.SetActive(true);

            foreach (RewardDetails rewardsData in giftEventRewards.Rewards)
            {
                // Icons are matched by GameObject name against the GameRewardType name; rewards
                // without an icon are skipped.
                int index = PowerContainer.FindIndex(f => f.name == rewardsData.Id.ToString());
                if (index > -1)
                {
                    PowerContainer[index].SetActive(true);
                    if(PowerContainer[index].name == "InfiniteLife")
                    {
                        // Wood's InfiniteLife label is fixed at "30m"; other boxes show the count
                        // in hours.
                        if (giftEventRewards.GiftType == LevelGiftEventController.GiftboxType.Wood)
                        {
                            PowerContainer[index].transform.Find("Image/Text").GetComponent<Text>().text = "30m";
                        }
                        else
                        {
                            PowerContainer[index].transform.Find("Image/Text").GetComponent<Text>().text = rewardsData.Value + "h";
                        }

                    }
                    else
                        PowerContainer[index].transform.Find("Image/Text").GetComponent<Text>().text = rewardsData.Value.ToString();
                }
            }
        }
        else
        {
            OnClose();
        }
    }

    public void OnOkPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1);
            OnClose();            
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }
}
