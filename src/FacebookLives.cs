/*
 * Builds a friend picker for asking friends for lives. On enable it subscribes to
 * FacebookManager's friend-list events and requests both lists, and each event builds one row per
 * friend under the matching panel while recording a parallel FriendsData entry that starts
 * selected. Row toggles and the select-all toggle write back into those entries by the index
 * encoded in each row's name, and the tab buttons switch which panel and list currentActiveTab
 * points at. Accept copies the active tab's selected entries into a queue. SendLifeRequest then
 * sends them as app requests in batches of up to 50, rescheduling itself after each callback until
 * the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class FacebookLives : MonoBehaviour
{
    [SerializeField]
    private GameObject AllFriend;
    [SerializeField]
    private GameObject GameFriend;
    [SerializeField]
    private GameObject AllfriendPanel;
    [SerializeField]
    private GameObject GameFriendPanel;
    [SerializeField]
    private Transform AllFriendsDataPanel;
    [SerializeField]
    private Transform AllFriendDataPanelTemplate;
    [SerializeField]
    private Transform PlayingFriendsDataPanel;
    [SerializeField]
    private Transform PlayingFriendDataPanelTemplate;
    [SerializeField]
    private Button BtnAccept;
    public Toggle ToggleSelectAll;

    // Private members
    private bool isFriendSelectCalled = false;
    /// <summary>
    /// Set while OnSelectAllButtonPressed flips row toggles, so OnFriendSelectStateChanged skips
    /// its per-row tap feedback if it runs for those changes.
    /// </summary>
    private bool isSelectAllCalled = false;
    /// <summary>
    /// Holds either PlayingFriendsDataPanel or AllFriendsDataPanel and decides which list the
    /// toggle handlers and Accept read and write; it resets to the playing tab on every enable.
    /// </summary>
    private Transform currentActiveTab;
    /// <summary>
    /// One entry per row under AllFriendsDataPanel, in creation order, so an entry's position
    /// equals the number suffix in its row's name.
    /// </summary>
    private List<FriendsData> lstAllFriendsData = new List<FriendsData>();
    /// <summary>
    /// Same row-to-entry pairing for the rows under PlayingFriendsDataPanel.
    /// </summary>
    private List<FriendsData> lstPlayingFriendsData = new List<FriendsData>();
    /// <summary>
    /// Friends still waiting to be sent; SendLifeRequest removes each batch from the front.
    /// </summary>
    private List<FriendsData> lstSendFriendData = new List<FriendsData>();

    private void OnEnable()
    {
        currentActiveTab = PlayingFriendsDataPanel;
        // Subscribing before the lists are requested lets results raised by that request reach
        // these handlers.
        FacebookManager.OnInvitableFriendsListReceived += OnInvitableFriendsListReceivedEvent;
        FacebookManager.OnPlayingFriendsListReceived += OnPlayingFriendsListReceivedEvent;

        // A zero-delay Invoke runs UpdateFriendsdata through Unity's invoke scheduling rather than
        // inline here.
        Invoke("UpdateFriendsdata", 0);
    }

    private void OnDisable()
    {
        // Removing the handlers stops the static events from calling into this component while it
        // is disabled.
        FacebookManager.OnInvitableFriendsListReceived -= OnInvitableFriendsListReceivedEvent;
        FacebookManager.OnPlayingFriendsListReceived -= OnPlayingFriendsListReceivedEvent;
    }

    /// <summary>
    /// Maps a row toggle to a list index, stores its state as Status (1 on, 0 off) in the active
    /// tab's list, then keeps the select-all toggle consistent with the rows.
    /// </summary>
    public void OnFriendSelectStateChanged(Toggle selectedToggle)
    {
        if (InputController.canInput)
        {
            // The tap feedback is skipped when select-all changed the row, because select-all
            // already played it once.
            if(!isSelectAllCalled)
            GameUIController.instance.OnButtonTap(this.transform, GameUIController.ButtonType.close_button);

            isFriendSelectCalled = false;
            // Row names have the form "<template>_<n>"; for example "Row_3" gives index 3 into the
            // active list.
            int Index = int.Parse(selectedToggle.transform.name.Split('_')[1]);
            if (currentActiveTab == AllFriendsDataPanel)
            {
                lstAllFriendsData[Index].Status = selectedToggle.isOn == true ? 1 : 0;

            }
            else
            {
                lstPlayingFriendsData[Index].Status = selectedToggle.isOn == true ? 1 : 0;
            }



            if (!selectedToggle.isOn)
            {
                // Raised before select-all is changed so OnSelectAllButtonPressed, if it runs from
                // that assignment, leaves the other rows as they are.
                isFriendSelectCalled = true;

                ToggleSelectAll.isOn = false;
            }
            else
            {
                // Select-all is switched on only when every toggle under the active panel is on.
                bool isAllComplete = true;

                foreach (Toggle toggle in currentActiveTab.GetComponentsInChildren<Toggle>())
                {
                    if (!toggle.isOn)
                    {
                        isAllComplete = false;
                        break;
                    }
                }

                if (isAllComplete)
                {
                    isFriendSelectCalled = true;

                    ToggleSelectAll.isOn = true;
                }
            }
            isFriendSelectCalled = false;
        }

    }
    /// <summary>
    /// Applies state to every toggle under the active panel and mirrors it into Status. Nothing is
    /// applied when the call comes from OnFriendSelectStateChanged syncing the select-all toggle.
    /// </summary>
    public void OnSelectAllButtonPressed(bool state)
    {
        if (InputController.canInput)
        {
            if (!isFriendSelectCalled)
            {
                isSelectAllCalled = true;

                GameUIController.instance.OnButtonTap(this.transform, GameUIController.ButtonType.close_button);
                // GetComponentsInChildren without includeInactive returns only toggles on active
                // objects.
                foreach (Toggle toggle in currentActiveTab.GetComponentsInChildren<Toggle>())
                {
                    toggle.isOn = state;
                    int Index = int.Parse(toggle.transform.name.Split('_')[1]);
                    if (currentActiveTab == AllFriendsDataPanel)
                    {
                        lstAllFriendsData[Index].Status = toggle.isOn == true ? 1 : 0;

                    }
                    else
                    {
                        lstPlayingFriendsData[Index].Status = toggle.isOn == true ? 1 : 0;
                    }
                }
            }

        }

        // Both flags are cleared even when input is blocked, so a skipped call leaves no guard
        // set.
        isSelectAllCalled = false;
        isFriendSelectCalled = false;
    }

    /// <summary>
    /// Fills the all-friends panel with the playing friends held by FacebookManager, excluding the
    /// user's own id, followed by every invitable friend. Both loops share Count, so with 3 playing
    /// friends the invitable rows are numbered 3, 4, 5 and so on.
    /// </summary>
    private void OnInvitableFriendsListReceivedEvent(List<InvitableFriendsData> InvitableFriendsList)
    {
        lstAllFriendsData.Clear();


        int Count = 0;

        // Reads the manager's stored playing list; the event argument holds only invitable
        // friends.
        foreach (PlayingFriendsData data in Singleton<FacebookManager>.Instance.lstPlayingFriendsData)
        {
            if ((PlayingFriendDataPanelTemplate != null) && data.id != Singleton<FacebookManager>.Instance.MeId)
            {
                Transform friendPanel = GameObject.Instantiate<Transform>(PlayingFriendDataPanelTemplate);
                friendPanel.SetParent(AllFriendsDataPanel, false);
                friendPanel.localScale = Vector3.one;
                friendPanel.Find("Text-name").GetComponent<Text>().text = data.name;

                // Instantiate names the copy "<template>(Clone)". Appending "_" + Count and
                // removing "(Clone)" yields "<template>_0", "<template>_1", and so on, which the
                // toggle handlers parse back into indices.
                friendPanel.name = (friendPanel.name + "_" + Count).Replace("(Clone)", string.Empty);

                int tempIndex = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == data.id);

                // A downloaded picture is used directly as the sprite; otherwise a
                // FacebookImageUpdator is attached and given the friend's id.
                if (tempIndex > -1)
                {
                    if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[tempIndex].isImageDownloaded)
                    {
                        friendPanel.Find("Friend-image/Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[tempIndex].sprite;
                    }
                    else
                    {
                        friendPanel.Find("Friend-image/Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = data.id;
                    }
                }




                friendPanel.gameObject.SetActive(true);

                // Each entry starts selected (Status 1), with Index equal to its row number.
                lstAllFriendsData.Add(new FriendsData(1, Count, data.id, data.name));
                Count++;
            }
        }
        foreach (InvitableFriendsData data in InvitableFriendsList)
        {
            if (AllFriendDataPanelTemplate != null)
            {
                Transform friendPanel = GameObject.Instantiate<Transform>(AllFriendDataPanelTemplate);
                friendPanel.SetParent(AllFriendsDataPanel, false);
                friendPanel.localScale = Vector3.one;
                friendPanel.name = (friendPanel.name + "_" + Count).Replace("(Clone)", string.Empty);


                friendPanel.Find("Text-name").GetComponent<Text>().text = data.name;
                friendPanel.gameObject.SetActive(true);

                int tempIndex = Singleton<FacebookManager>.Instance.lstInvitableFriendsData.FindIndex(f => f.id == data.id);

                if (tempIndex > -1)
                {
                    if (Singleton<FacebookManager>.Instance.lstInvitableFriendsData[tempIndex].isImageDownloaded)
                    {
                        friendPanel.Find("Friend-image/Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstInvitableFriendsData[tempIndex].sprite;
                    }
                    else
                    {
                        friendPanel.Find("Friend-image/Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = Singleton<FacebookManager>.Instance.lstInvitableFriendsData[tempIndex].id;
                    }
                }



                lstAllFriendsData.Add(new FriendsData(1, Count, data.id, data.name));
                Count++;
            }
        }
    }

    /// <summary>
    /// Builds rows the same way as the playing part of the all-friends list, but from the event's
    /// list into PlayingFriendsDataPanel, with its own Count starting at 0.
    /// </summary>
    private void OnPlayingFriendsListReceivedEvent(List<PlayingFriendsData> playingFriendsList)
    {
        lstPlayingFriendsData.Clear();
        int Count = 0;


        foreach (PlayingFriendsData data in playingFriendsList)
        {
            if ((PlayingFriendDataPanelTemplate != null) && data.id != Singleton<FacebookManager>.Instance.MeId)
            {
                Transform friendPanel = GameObject.Instantiate<Transform>(PlayingFriendDataPanelTemplate);
                friendPanel.SetParent(PlayingFriendsDataPanel, false);
                friendPanel.localScale = Vector3.one;
                friendPanel.Find("Text-name").GetComponent<Text>().text = data.name;

                friendPanel.name = (friendPanel.name + "_" + Count).Replace("(Clone)", string.Empty);

                int tempIndex = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == data.id);

                if (tempIndex > -1)
                {
                    if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[tempIndex].isImageDownloaded)
                    {
                        friendPanel.Find("Friend-image/Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[tempIndex].sprite;
                    }
                    else
                    {
                        friendPanel.Find("Friend-image/Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = data.id;
                    }
                }




                friendPanel.gameObject.SetActive(true);

                lstPlayingFriendsData.Add(new FriendsData(1, Count, data.id, data.name));
                Count++;
            }
        }
    }
    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle);
            // The despawn is delayed 0.3 s after the tap feedback starts.
            Invoke("OnClose", 0.3f);
        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    /// <summary>
    /// Copies the active tab's selected entries into the send queue and starts sending; nothing
    /// happens offline or when no friend is selected.
    /// </summary>
    public void OnAcceptButtonPressed(Button clickedButton)
    {
        if (InputController.canInput)
        {

            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button);

            if (UserProfile.instance.isInternetAvailable())
            {

                lstSendFriendData.Clear();

                if (currentActiveTab == AllFriendsDataPanel)
                {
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
    /// Sends one batch of at most 50 ids. With 120 selected, the calls send 50, 50 and 20, each
    /// removed from the queue before its request. Each callback reschedules this method, and once
    /// the queue is empty the else branch turns select-all on.
    /// </summary>
    private void SendLifeRequest()
    {
        if (lstSendFriendData.Count > 0)
        {
            int Count = lstSendFriendData.Count;
            if (Count > 50) Count = 50;




            List<FriendsData> lstTemp = lstSendFriendData.FindAll(f => f.Status == 1);
            // Take(Count) keeps the first Count selected entries, which are the ones RemoveRange
            // drops below.
            IEnumerable<FriendsData> _temp = (lstTemp).Take(Count);
            List<string> lstTemp1 = new List<string>();
            lstTemp1.Clear();
            foreach (FriendsData _data in _temp)
            {
                lstTemp1.Add(_data.friendUid);
            }
            if (lstTemp1.Count > 0)
            {
                // Removing the batch makes the next call start at the following friend.
                lstSendFriendData.RemoveRange(0, Count);
                Fb_InviteFriend(lstTemp1);
            }
            else
            {
                // An empty id batch is treated like a failed send, which clears the queue.
                OnSuccessfulSent(false);
            }
        }
        else
        {
            ToggleSelectAll.isOn = true;
        }
    }
    private void Fb_InviteFriend(List<string> friendId)
    {
        string title = "Ask Life!";
        // Only the first space-separated word of the user's name goes into the message.
        string message = Singleton<FacebookManager>.Instance.MeName.Split(' ')[0] + " has asked you to send life. True friend always helps!";
        // Recipient ids are joined with commas into one request tagged "ask_life", and
        // OnSuccessfulSent receives the outcome.
        Singleton<FacebookManager>.Instance.SendAppRequest(title, message, "ask_life", string.Join(",", friendId.ToArray()), OnSuccessfulSent);
        title = null;
        message = null;
    }
    /// <summary>
    /// On success the queue is kept so the next batch goes out; on failure it is emptied so the
    /// next call ends the loop. Either way SendLifeRequest runs again after 0.5 s.
    /// </summary>
    private void OnSuccessfulSent(bool isRequestSent, List<object> lstFriendIds = null)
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
    public void OnSendLivesButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1);

        }
    }
    /// <summary>
    /// Switches to the playing tab: shows its objects, hides the all-friends ones, and swaps the
    /// pressed button for its sibling "btn-allfriends".
    /// </summary>
    public void OnGameFriendsButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_type_1);

            GameFriend.SetActive(true);
            AllFriend.SetActive(false);
            GameFriendPanel.SetActive(true);
            AllfriendPanel.SetActive(false);
            currentActiveTab = PlayingFriendsDataPanel;
            button.transform.parent.Find("btn-allfriends").gameObject.SetActive(true);
            button.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Mirror of OnGameFriendsButtonPressed for the all-friends tab, revealing the sibling
    /// "btn-playingfriends".
    /// </summary>
    public void OnAllFriendsButtonPressed(Button button)
    {
        if (InputController.canInput)
        {

            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_type_1);
            AllFriend.SetActive(true);
            GameFriend.SetActive(false);
            GameFriendPanel.SetActive(false);
            AllfriendPanel.SetActive(true);
            currentActiveTab = AllFriendsDataPanel;
            button.transform.parent.Find("btn-playingfriends").gameObject.SetActive(true);
            button.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Results arrive through the events subscribed in OnEnable, not as return values.
    /// </summary>
    private void UpdateFriendsdata()
    {
        Singleton<FacebookManager>.Instance.GetPlayingFriendsList();
        Singleton<FacebookManager>.Instance.GetInvitableFriendsList();
    }

    /// <summary>
    /// Selection record for one row: Status 1 means selected and 0 means not, Index is the row's
    /// position, and friendUid is the id sent in requests.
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
}
