/*
 * Sets up the gift event closing screen from the comma-separated GiftEventLevels string, one item
 * per gift. An item of "0" shows that gift opened: open sprite, enabled Animator, rays, check
 * mark, a per-gift size and a parent scaled to 2. Any other value shows the closed box and a
 * localized level label. After setup, the screen tells the gift controller the timer is complete.
 * When it is disabled, it may chain into the tournament closed screen.
 */
using UnityEngine;
using LannoLin.Controllers;
using UnityEngine.UI;

public class LevelGiftEventClose : MonoBehaviour
{
    public Sprite Gift_1_Open;
    public Sprite Gift_2_Open;
    public Sprite Gift_3_Open;
    public Image LevelGift_1;
    public Image LevelGift_2;
    public Image LevelGift_3;

    void OnEnable()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.gift_tournament_closed.ToString());
        // Indexes 0 to 2 are read, so a string with fewer than three items throws
        // IndexOutOfRangeException.
        string[] winLevels = Singleton<LevelGiftEventController>.Instance.GiftEventLevels.Split(',');

        // This is an exact string comparison, so values such as " 0" or "00" take the closed
        // branch.
        if (winLevels[0] == "0")
        {
            LevelGift_1.sprite = Gift_1_Open;
            LevelGift_1.GetComponent<Animator>().enabled = true;
            LevelGift_1.transform.Find("treasure_box_open").gameObject.SetActive(true);
            LevelGift_1.transform.Find("Image-rays").gameObject.SetActive(true);
            // Each opened gift gets its own fixed size: 133×106 here, 140×125 for gift 2 and
            // 166×144 for gift 3.
            LevelGift_1.GetComponent<RectTransform>().sizeDelta = new Vector2(133, 106);
            LevelGift_1.transform.parent.localScale = new Vector3(2, 2, 2);
            LevelGift_1.transform.parent.Find("Image-Check").gameObject.SetActive(true);
        }
        else
        {
            LevelGift_1.transform.Find("treasure_box_close").gameObject.SetActive(true);
            // The "###" placeholder in the localized txt_level text receives the stored value plus
            // one. For example, "0,14,29" opens gift 1 and labels gifts 2 and 3 as 15 and 30.
            LevelGift_1.transform.parent.Find("Text-level").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_level").Replace("###", (winLevels[0].TryParseInt() + 1).ToString());
        }

        if (winLevels[1] == "0")
        {
            LevelGift_2.sprite = Gift_2_Open;
            LevelGift_2.GetComponent<Animator>().enabled = true;
            LevelGift_2.transform.Find("treasure_box_open").gameObject.SetActive(true);
            LevelGift_2.transform.Find("Image-rays").gameObject.SetActive(true);
            LevelGift_2.GetComponent<RectTransform>().sizeDelta = new Vector2(140, 125);
            LevelGift_2.transform.parent.localScale = new Vector3(2, 2, 2);
            LevelGift_2.transform.parent.Find("Image-Check").gameObject.SetActive(true);
        }
        else
        {
            LevelGift_2.transform.Find("treasure_box_close").gameObject.SetActive(true);
            LevelGift_2.transform.parent.Find("Text-level").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_level").Replace("###", (winLevels[1].TryParseInt() + 1).ToString());
        }

        if (winLevels[2] == "0")
        {
            LevelGift_3.sprite = Gift_3_Open;
            LevelGift_3.GetComponent<Animator>().enabled = true;
            LevelGift_3.transform.Find("treasure_box_open").gameObject.SetActive(true);
            LevelGift_3.transform.Find("Image-rays").gameObject.SetActive(true);
            LevelGift_3.GetComponent<RectTransform>().sizeDelta = new Vector2(166, 144);
            LevelGift_3.transform.parent.localScale = new Vector3(2, 2, 2);
            LevelGift_3.transform.parent.Find("Image-Check").gameObject.SetActive(true);
        }
        else
        {
            LevelGift_3.transform.Find("treasure_box_close").gameObject.SetActive(true);
            LevelGift_3.transform.parent.Find("Text-level").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_level").Replace("###", (winLevels[2].TryParseInt() + 1).ToString());
        }

        // This runs on every enable, after all three gifts have been set up.
        Singleton<LevelGiftEventController>.Instance.CallOnGiftTimerComplete();

    }

    public void OnOkPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1);
            OnClose();
        }
    }
    void OnClose()
    {
        GameController.instance.DespawnUIScreen();
    }
    private void OnDisable()
    {
        // The reward popup flag is reset to false each time this path spawns
        // TournamentClosedScreen.
        if (Singleton<TournamentController>.Instance.doShowCloseScreen)
        {
            Singleton<TournamentController>.Instance.isRewardpopupViewed = false;
            GameController.instance.SpawnUIScreen("TournamentClosedScreen",false,1.75f);
        }
    }
}
