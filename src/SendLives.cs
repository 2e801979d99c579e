/*
 * Lets the player pick Facebook friends and send them lives as app requests, in batches. On enable
 * it subscribes to FacebookManager's friend-list events and then asks for both lists. Each handler
 * builds one UI row per friend and a parallel FriendsData entry whose position equals the number
 * appended to the row's name. Toggle handlers write each row's selection into the Status of the
 * entry for the active tab, and currentActiveTab decides which list Accept reads. Accept gathers
 * the ticked entries, and SendLifeRequest sends them up to 50 at a time, rescheduling itself after
 * each callback until the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LannoLin.Controllers;
using Facebook.Unity;

public class SendLives : MonoBehaviour
{
    [SerializeField]
    private GameObject AllFriend;
    [SerializeField]
    private GameObject GameFriend;
    [SerializeField]
    private GameObject AllfriendPanel;
    [SerializeField]
    private GameObject GameFriendPanel;
    /// <summary>
    /// Row parents and row templates. Each template is cloned under its panel, and the clone needs
    /// a "Text-name" child with a Text and a "Friend-image/Image-Profilepic" child with an Image.
    /// </summary>
    [SerializeField]
    private Transform AllFriendsDataPanel, AllFriendDataPanelTemplate, PlayingFriendsDataPanel, PlayingFriendDataPanelTemplate;
    [SerializeField]
    private Button BtnAccept;
    /// <summary>
    /// Master toggle. Code sets it when every row is ticked or one is unticked, and turns it on
    /// after the last batch is sent.
    /// </summary>
    public Toggle ToggleSelectAll;

    /// <summary>
    /// Selection state for the all-friends tab, one entry per row in AllFriendsDataPanel, rebuilt
    /// by OnInvitableFriendsListReceivedEvent.
    /// </summary>
    List<FriendsData> lstAllFriendsData = new List<FriendsData>();
    /// <summary>
    /// Selection state for the playing-friends tab, rebuilt by OnPlayingFriendsListReceivedEvent.
    /// </summary>
    List<FriendsData> lstPlayingFriendsData = new List<FriendsData>();
    /// <summary>
    /// Queue of entries still to be sent; SendLifeRequest removes each batch from its front.
    /// </summary>
    List<FriendsData> lstSendFriendData = new List<FriendsData>();

    /// <summary>
    /// Re-entry guards between the row toggles and the select-all toggle, since setting a Toggle's
    /// isOn from code raises its value-changed event.
    /// </summary>
    bool isFriendSelectCalled, isSelectAllCalled;
    Transform currentActiveTab;

    private void OnEnable()
    {
        // The playing-friends tab is the default each time the screen is enabled.
        currentActiveTab = PlayingFriendsDataPanel;
        // Handlers are attached before the lists are requested below, so a quick reply still
        // reaches this screen. OnDisable detaches them so repeated enables do not stack handlers.
        FacebookManager.OnInvitableFriendsListReceived += OnInvitableFriendsListReceivedEvent;
        FacebookManager.OnPlayingFriendsListReceived += OnPlayingFriendsListReceivedEvent;
        // Invoke with zero delay defers the requests rather than running them during OnEnable
        // itself.
        Invoke("UpdateFriendsdata", 0f);
    }


    private void OnDisable()
    {
        // Clears GameController's last-screen record when this screen closes.
        GameController.instance.LastScreen_Object = string.Empty;
        FacebookManager.OnInvitableFriendsListReceived -= OnInvitableFriendsListReceivedEvent;
        FacebookManager.OnPlayingFriendsListReceived -= OnPlayingFriendsListReceivedEvent;
    }

    /// <summary>
    /// Handles one row toggle. The row's list index is the number after the underscore in its name,
    /// so a row named "Row_4" updates entry 4 of the active tab's list.
    /// </summary>
    public void OnFriendSelectStateChanged(Toggle selectedToggle)
    {

        if (InputController.canInput)
        {
            // Tap feedback is skipped while OnSelectAllButtonPressed is driving the rows, so
            // select-all plays one tap instead of one per row.
            if (!isSelectAllCalled)
            {
                GameUIController.instance.OnButtonTap(transform, GameUIController.ButtonType.close_button, true);
            }
            isFriendSelectCalled = false;
            int index = int.Parse(selectedToggle.transform.name.Split(new char[] { '_' })[1]);

            if (currentActiveTab == AllFriendsDataPanel)
            {
                lstAllFriendsData[index].Status = (selectedToggle.isOn ? 1 : 0);
            }
            else
            {
                lstPlayingFriendsData[index].Status = (selectedToggle.isOn ? 1 : 0);
            }


            // Unticking any row clears select-all. The flag is raised first so that
            // OnSelectAllButtonPressed, if it receives that change, leaves the other rows alone.
            if (!selectedToggle.isOn)
            {
                isFriendSelectCalled = true;
                ToggleSelectAll.isOn = false;
            }
            else
            {

                // When a row is ticked, select-all is switched on only if all toggles found in the
                // current tab are on. GetComponentsInChildren without includeInactive skips
                // inactive rows.
                bool isAllToggleOn = true;

                foreach (Toggle toggle in currentActiveTab.GetComponentsInChildren<Toggle>())
                {
                    if (!toggle.isOn)
                        isAllToggleOn = false;
                }

                if (isAllToggleOn)
                {
                    isFriendSelectCalled = true;
                    ToggleSelectAll.isOn = true;
                }
            }
            // The guard is lowered again once any select-all change has been raised.
            isFriendSelectCalled = false;
        }

    }

    /// <summary>
    /// Sets every row toggle in the active tab to the select-all state and mirrors it into the
    /// matching Status. It does nothing while a row handler is updating select-all.
    /// </summary>
    public void OnSelectAllButtonPressed(bool state)
    {
        if (InputController.canInput && !isFriendSelectCalled)
        {
            // While this flag is up, row handlers triggered by the isOn changes below skip their
            // tap feedback.
            isSelectAllCalled = true;
            GameUIController.instance.OnButtonTap(transform, GameUIController.ButtonType.close_button, true);
            foreach (Toggle toggle in currentActiveTab.GetComponentsInChildren<Toggle>())
            {
                toggle.isOn = state;
                int index = int.Parse(toggle.transform.name.Split(new char[] { '_' })[1]);

                if (currentActiveTab == AllFriendsDataPanel)
                {
                    lstAllFriendsData[index].Status = (toggle.isOn ? 1 : 0);
                }
                else
                {
                    lstPlayingFriendsData[index].Status = (toggle.isOn ? 1 : 0);
                }
            }
        }
        // Both guards are cleared on every call, including when input was blocked.
        isSelectAllCalled = false;
        isFriendSelectCalled = false;
    }

    /// <summary>
    /// Rebuilds the all-friends tab. Playing friends from FacebookManager's own list come first,
    /// then the received invitable friends. Both share one running index, so row names and
    /// lstAllFriendsData positions line up. For example, with three playing friends of whom one is
    /// the local player, those rows get 0 and 1 and the first invitable friend gets 2.
    /// </summary>
    private void OnInvitableFriendsListReceivedEvent(List<InvitableFriendsData> InvitableFriendsList)
    {
        lstAllFriendsData.Clear();
        int index = 0;

        foreach (PlayingFriendsData playingFriendsData in Singleton<FacebookManager>.Instance.lstPlayingFriendsData)
        {
            if (PlayingFriendDataPanelTemplate != null)
            {
                // The local player is left out, and index only advances for rows actually created.
                if (playingFriendsData.id != Singleton<FacebookManager>.Instance.MeId)
                {
                    Transform friend_template = Instantiate(PlayingFriendDataPanelTemplate);
                    friend_template.SetParent(AllFriendsDataPanel, false);
                    friend_template.localScale = Vector3.one;
                    friend_template.Find("Text-name").GetComponent<Text>().text = playingFriendsData.name;
                    friend_template.name = (friend_template.name + "_" + index).Replace("(Clone)", string.Empty);
                    // Looks the friend up again to reuse a sprite already downloaded; otherwise a
                    // FacebookImageUpdator is added to the image object and given the friend's id.
                    int ix = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == playingFriendsData.id);
                    if (ix > -1)
                    {
                        if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[ix].isImageDownloaded)
                        {
                            friend_template.Find("Friend-image/Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[ix].sprite;
                        }
                        else
                        {
                            friend_template.Find("Friend-image/Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = playingFriendsData.id;
                        }
                    }

                    friend_template.gameObject.SetActive(true);
                    // New entries start with Status 1, so every friend begins selected.
                    FriendsData newFriend = new FriendsData(1, index, playingFriendsData.id, playingFriendsData.name);
                    lstAllFriendsData.Add(newFriend);
                    index++;
                }
            }
        }

        foreach (InvitableFriendsData invitableFriendsData in InvitableFriendsList)
        {
            // Invitable rows use their own template; if it is missing, no row or entry is added
            // for them.
            if (AllFriendDataPanelTemplate != null)
            {
                Transform friend_template = Instantiate(AllFriendDataPanelTemplate);
                friend_template.SetParent(AllFriendsDataPanel, false);
                friend_template.localScale = Vector3.one;
                friend_template.name = (friend_template.name + "_" + index).Replace("(Clone)", string.Empty);
                friend_template.Find("Text-name").GetComponent<Text>().text = invitableFriendsData.name;
                friend_template.gameObject.SetActive(true);
                int ix = Singleton<FacebookManager>.Instance.lstInvitableFriendsData.FindIndex(f => f.id == invitableFriendsData.id);
                if (ix > -1)
                {
                    if (Singleton<FacebookManager>.Instance.lstInvitableFriendsData[ix].isImageDownloaded)
                    {
                        friend_template.Find("Friend-image/Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstInvitableFriendsData[ix].sprite;
                    }
                    else
                    {
                        friend_template.Find("Friend-image/Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = Singleton<FacebookManager>.Instance.lstInvitableFriendsData[ix].id;
                    }
                }
                
                FriendsData newFriend = new FriendsData(1, index, invitableFriendsData.id, invitableFriendsData.name);
                lstAllFriendsData.Add(newFriend);
                index++;
            }
        }
    }

    /// <summary>
    /// Rebuilds the playing-friends tab from the received list, leaving out the local player.
    /// Indices count only the rows added, so a list of four with the local player second yields
    /// rows 0 to 2.
    /// </summary>
    private void OnPlayingFriendsListReceivedEvent(List<PlayingFriendsData> playingFriendsList)
    {
        lstPlayingFriendsData.Clear();
        int index = 0;
        foreach (PlayingFriendsData playingFriendsData in playingFriendsList)
        {
            if (PlayingFriendDataPanelTemplate != null)
            {
                if (playingFriendsData.id != Singleton<FacebookManager>.Instance.MeId)
                {
                    Transform friend_template = Instantiate(PlayingFriendDataPanelTemplate);
                    friend_template.SetParent(PlayingFriendsDataPanel, false);
                    friend_template.localScale = Vector3.one;
                    friend_template.Find("Text-name").GetComponent<Text>().text = playingFriendsData.name;
                    friend_template.name = (friend_template.name + "_" + index).Replace("(Clone)", string.Empty);
                    // The sprite lookup goes through FacebookManager's list rather than the
                    // received one, so a friend absent from it gets no picture set here.
                    int ix = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == playingFriendsData.id);
                    if (ix > -1)
                    {
                        if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[ix].isImageDownloaded)
                        {
                            friend_template.Find("Friend-image/Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[ix].sprite;
                        }
                        else
                        {
                            friend_template.Find("Friend-image/Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = playingFriendsData.id;
                        }
                    }
                    friend_template.gameObject.SetActive(true);
                    FriendsData newFriend = new FriendsData(1, index, playingFriendsData.id, playingFriendsData.name);
                    lstPlayingFriendsData.Add(newFriend);
                    index++;
                }
            }
        }
    }


    /// <summary>
    /// Blocks input briefly, plays tap feedback, and despawns the screen through OnClose 0.3 s
    /// later.
    /// </summary>
    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle, true);
            Invoke("OnClose", 0.3f);
        }
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    /// <summary>
    /// Sends lives to the ticked friends of the visible tab. It acts only when input is allowed, a
    /// connection is available and at least one friend is ticked.
    /// </summary>
    public void OnAcceptButtonPressed(Button clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            if (UserProfile.instance.isInternetAvailable())
            {
                lstSendFriendData.Clear();

                if (currentActiveTab == AllFriendsDataPanel)
                {
                    // FindAll returns a new list. The queue holds the same FriendsData objects,
                    // but removals from it do not touch the tab's list.
                    lstSendFriendData = lstAllFriendsData.FindAll(f => f.Status == 1);
                }
                else
                {
                    lstSendFriendData = lstPlayingFriendsData.FindAll(f => f.Status == 1);
                }
                if (lstSendFriendData.Count > 0)
                {
                    SendLifeRequest();
                }
            }
        }
    }

    /// <summary>
    /// Sends one batch of at most 50 ids and reschedules itself through the callback. For example,
    /// 120 queued friends go out as 50, 50 and 20. The call after the last batch finds the queue
    /// empty and switches select-all on.
    /// </summary>
    void SendLifeRequest()
    {
        if (lstSendFriendData.Count > 0)
        {
            int counter = lstSendFriendData.Count;
            if (counter > 50)
                counter = 50;
            // Entries are filtered on Status again because they are shared with the tab list.
            // RemoveRange below still drops the first counter entries of the queue either way.
            IEnumerable<FriendsData> friendsIdList = lstSendFriendData.FindAll(f => f.Status == 1).Take(counter);
            List<string> lstSendFriendsId = new List<string>();
            lstSendFriendsId.Clear();
            foreach (FriendsData data in friendsIdList)
            {
                lstSendFriendsId.Add(data.friendUid);
            }
            if (lstSendFriendsId.Count > 0)
            {
                lstSendFriendData.RemoveRange(0, counter);
                Fb_InviteFriend(lstSendFriendsId);
            }
            else
            {
                // A batch with no ticked ids is handled like a failed send, which empties the
                // queue.
                OnSuccessfulSent(false);
            }
        }
        else
        {
            ToggleSelectAll.isOn = true;
        }
    }

    /// <summary>
    /// Builds the request text from the first space-separated word of the player's name and the
    /// game name. It passes the ids as one comma-separated string together with "send_life", with
    /// OnSuccessfulSent as the callback.
    /// </summary>
    void Fb_InviteFriend(List<string> friendId)
    {
        string title = "Send Life!";
        string messageText = Singleton<FacebookManager>.Instance.MeName.Split(new char[] { ' ' })[0] + " Sent You A Life In " + Constants.GameName + "!";
        Singleton<FacebookManager>.Instance.SendAppRequest(title, messageText, "send_life", string.Join(",", friendId.ToArray()), OnSuccessfulSent);
    }

    /// <summary>
    /// Callback for each batch. On failure the queue is cleared, so the rescheduled SendLifeRequest
    /// ends the run; on success the next batch follows 0.5 s later.
    /// </summary>
    void OnSuccessfulSent(bool isRequestSent, List<object> lstFriendIds = null)
    {
        if (isRequestSent)
        {
        }
        else
        {
            lstSendFriendData.Clear();
        }
        Invoke("SendLifeRequest", 0.5f);
    }

    /// <summary>
    /// Per-row selection record: Status is 1 when ticked and 0 when not, and Index is the row's
    /// position in its list.
    /// </summary>
    private class FriendsData
    {
        public int Status;
        public int Index;

        public string friendUid;
        public string friendName;
        public FriendsData(int status, int index, string uid, string fname)
        {
            Status = status;
            Index = index;
            friendUid = uid;
            friendName = fname;
        }
    }

    /// <summary>
    /// Only gives tap feedback; sending starts from OnAcceptButtonPressed.
    /// </summary>
    public void OnSendLivesButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1, true);
        }
    }

    /// <summary>
    /// Switches to the playing-friends tab. currentActiveTab changes which list the toggles and
    /// Accept use, the panels are swapped, and this button is hidden in favour of its sibling
    /// "btn-allfriends".
    /// </summary>
    public void OnGameFriendsButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_type_1, true);
            currentActiveTab = PlayingFriendsDataPanel;
            GameFriend.SetActive(true);
            AllFriend.SetActive(false);
            GameFriendPanel.SetActive(true);
            AllfriendPanel.SetActive(false);
            button.transform.parent.Find("btn-allfriends").gameObject.SetActive(true);
            button.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Mirrors OnGameFriendsButtonPressed for the all-friends tab and relies on a sibling named
    /// "btn-playingfriends".
    /// </summary>
    public void OnAllFriendsButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_type_1, true);
            currentActiveTab = AllFriendsDataPanel;
            AllFriend.SetActive(true);
            GameFriend.SetActive(false);
            GameFriendPanel.SetActive(false);
            AllfriendPanel.SetActive(true);
            button.transform.parent.Find("btn-playingfriends").gameObject.SetActive(true);
            button.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Asks FacebookManager for both lists; results come back through the handlers subscribed in
    /// OnEnable.
    /// </summary>
    void UpdateFriendsdata()
    {
        Singleton<FacebookManager>.Instance.GetPlayingFriendsList();
        Singleton<FacebookManager>.Instance.GetInvitableFriendsList();
    }
}
