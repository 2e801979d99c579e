/*
 * Shows a power boost popup in one of two modes: an offer to watch a rewarded video, or a
 * thank-you view shown afterwards that marks the power as granted. It works against the boost
 * screen held in ObjBoostScreen. It uses that screen's LevelTournament_Boost component while a
 * special theme is running and its Boost component otherwise. OnClose despawns this popup and then
 * tells that component to queue its data and start the game.
 */
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
using DG.Tweening;

public class BoostScreen_WatchVideo : MonoBehaviour
{
    #region PUBLIC_MEMBER_VARIABLES
    public Transform PowerContainer;
    public Text Title;
    public int Power_Id;
	/// <summary>
	/// True shows the watch-video offer; false shows the thank-you view and grants the power. Start
	/// reads it once, so it must be set before Start runs.
	/// </summary>
	[HideInInspector] public bool isWatchVideoScreen = true;
    /// <summary>
    /// The boost screen that Start, OnClose and OnBackButton all reach through its Boost or
    /// LevelTournament_Boost component.
    /// </summary>
    [HideInInspector] public Transform ObjBoostScreen;
    #endregion
    #region PRIVATE_MEMBER_VARIABLES
    private bool isWatchButtonPress;
    #endregion
    #region Monobehaviour_Methods
    private void OnEnable()
    {

    }

    private void Start()
    {
        // A Power_Id of 0 leaves the popup with no power image, no title change and neither button
        // shown.
        if (Power_Id != 0)
        {
            GameObject Obj_Container = null;
            // The enabled content child is kept because the thank-you branch walks up two parents
            // from it to reach the description text.
            switch (Power_Id)
            {
                case (int)PowerID.RainbowBomb:
                    PowerContainer.Find("Content_06").gameObject.SetActive(true);
                    Obj_Container = PowerContainer.Find("Content_06").gameObject;
                    break;
                case (int)PowerID.FireBomb:
                    PowerContainer.Find("Content_08").gameObject.SetActive(true);
                    Obj_Container = PowerContainer.Find("Content_08").gameObject;
                    break;
                case (int)PowerID.SpecialColorBubble:
                    PowerContainer.Find("Content_09").gameObject.SetActive(true);
                    Obj_Container = PowerContainer.Find("Content_09").gameObject;
                    break;
                case (int)PowerID.PipeBombBoost:
                    PowerContainer.Find("Content_10").gameObject.SetActive(true);
                    Obj_Container = PowerContainer.Find("Content_10").gameObject;
                    break;
            }

            if (isWatchVideoScreen)
            {
                Title.setTextWithID("txtWatchVideo");
                transform.Find("Main-Content/Bottom-Panel/btn-WatchVideo").gameObject.SetActive(true);
            }
            else
            {
                PowerDetails GetPowerInfo;
                // An empty theme name means normal play, which uses the Boost component; any other
                // value selects LevelTournament_Boost.
                if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
                {
                    // PowerDetails is a class, so the object returned by Find is the list's own
                    // entry, and the field changes below update the boost screen's data directly.
                    GetPowerInfo = ObjBoostScreen.GetComponent<LevelTournament_Boost>().powerDetails.Find(o => o.power_id == Power_Id);
                    GetPowerInfo.isUsed = true;
                    ObjBoostScreen.GetComponent<LevelTournament_Boost>().SetPowerData(Power_Id);
                }
                else
                {
                    GetPowerInfo = ObjBoostScreen.GetComponent<Boost>().powerDetails.Find(o => o.power_id == Power_Id);
                    GetPowerInfo.isUsed = true;
                    ObjBoostScreen.GetComponent<Boost>().SetPowerData(Power_Id);
                }

                GetPowerInfo.isGetFreePower = true;
                // The count is incremented rather than set, so it grows by one each time the
                // thank-you view grants this power.
                GetPowerInfo.GetFreePowerCount += 1;
                Title.setTextWithID("txtThanksWatch");
                transform.Find("Main-Content/Bottom-Panel/btn-great").gameObject.SetActive(true);
                if (Power_Id == 6)
                    ((Text)Obj_Container.transform.parent.parent.Find("txt-desc").GetComponent<Text>()).setTextWithID("RainbowBoostDesc");
                else if (Power_Id == 8)
                    ((Text)Obj_Container.transform.parent.parent.Find("txt-desc").GetComponent<Text>()).setTextWithID("OnfireBoostDesc");
                else if (Power_Id == 9)
                    ((Text)Obj_Container.transform.parent.parent.Find("txt-desc").GetComponent<Text>()).setTextWithID("SpecialBubbleBoostDesc");
                else if (Power_Id == 10)
                    ((Text)Obj_Container.transform.parent.parent.Find("txt-desc").GetComponent<Text>()).setTextWithID("StandHitBoostDesc");
            }
        }
    }
    #endregion
    #region Button_Events
    public void OnWatchVideoButtonClick(Button clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.7f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button);
            // Without a connection, the tap only plays its effect and no video is requested.
            if (UserProfile.instance.isInternetAvailable())
            {
                Invoke("WatchVideo", 0.5f);
            }
        }
    }

    private void WatchVideo()
    {
        isWatchButtonPress = true;
        // Closing first despawns this popup and hands control back to the boost screen before the
        // rewarded video is shown.
        OnClose();
        Singleton<AdMobController>.Instance.ShowRewardedVideo(AdMobController.AdPlacement.BoostScreen);
    }

    public void OnGreatClick(Button clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Orange_type_1);
            Invoke("OnClose", 0.3f);
        }

    }
    public void OnCloseClick(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Orange_type_1);
            Invoke("OnClose", 0.3f);
        }
    }
    #endregion
    #region Core_Methods
    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
        // This uses the same component choice as Start. AddDataToSeqList runs before
        // WatchVideo_StartGame on whichever component is picked.
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            ((Boost)ObjBoostScreen.GetComponent<Boost>()).AddDataToSeqList();
            ((Boost)ObjBoostScreen.GetComponent<Boost>()).WatchVideo_StartGame();
        }
        else
        {
            ((LevelTournament_Boost)ObjBoostScreen.GetComponent<LevelTournament_Boost>()).AddDataToSeqList();
            ((LevelTournament_Boost)ObjBoostScreen.GetComponent<LevelTournament_Boost>()).WatchVideo_StartGame();
        }
    }

    /// <summary>
    /// Always returns true. On the thank-you view it starts the game without the AddDataToSeqList
    /// step that OnClose performs; on the offer view it does nothing else.
    /// </summary>
    public bool OnBackButton()
    {
        if (!isWatchVideoScreen)
        {
            if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
            {
                ((LevelTournament_Boost)ObjBoostScreen.GetComponent<LevelTournament_Boost>()).WatchVideo_StartGame();
            }
            else
            {
                ((Boost)ObjBoostScreen.GetComponent<Boost>()).WatchVideo_StartGame();
            }
        }
        return true;
    }
    #endregion
    #region Helper_Methods
    #endregion
}
