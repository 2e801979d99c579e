/*
 * Builds the invite-friends list and sends Facebook invitations to the checked friends. On enable
 * it subscribes to FacebookManager's invitable-friend and playing-friend events and requests the
 * invitable list. Each invitable reply replaces the rows and lstAllFriendsData, whose entries line
 * up with the numeric suffix in each row's name. Toggle handlers keep each entry's Status in step
 * with its row. The accept button collects the Status 1 entries and sends them in batches of at
 * most 50, with each batch's callback scheduling the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using LannoLin.Controllers;

public class FacebookInviteFriends : MonoBehaviour
{
	/// <summary>
	/// Status is 1 when the row is checked and 0 when it is not. Index is the row's position,
	/// matching the suffix in the row's name.
	/// </summary>
	public class FriendsData
	{
		public int Status;
		public int Index;
		public string friendUid;
		public string friendName;

		public FriendsData (int status, int index, string uid,string fname)
		{
			Status = status;
			Index = index;
			friendUid = uid;
			friendName = fname;
		}
	}

	public Transform FriendsDataPanel;
	public Transform FriendDataPanelTemplate;
	public Button BtnAccept;
	public Toggle ToggleSelectAll;

	/// <summary>
	/// Friends still waiting to be invited. SendInvitation removes each batch from the front.
	/// </summary>
	List<FriendsData> lstSendFriendData = new List<FriendsData> ();
	bool isFriendSelectCalled = false;
	/// <summary>
	/// One entry per invitable-friend row, indexed by the row's name suffix.
	/// </summary>
	List<FriendsData> lstAllFriendsData = new List<FriendsData> ();

	void OnEnable ()
	{
		FacebookManager.OnInvitableFriendsListReceived += OnInvitableFriendsListReceivedEvent;
		FacebookManager.OnPlayingFriendsListReceived += 	OnPlayingFriendsListReceivedEvent;
		Invoke ("UpdateFrindsdata", 0f);
	}

	IEnumerator Start ()
	{
		yield return new WaitForSeconds (1f);
	}

	void OnDisable ()
	{
		FacebookManager.OnInvitableFriendsListReceived -= OnInvitableFriendsListReceivedEvent;
		FacebookManager.OnPlayingFriendsListReceived -= OnPlayingFriendsListReceivedEvent;
	}

	public void OnFriendSelectStateChanged (Toggle selectedToggle)
	{
		if (InputController.canInput) {
			isFriendSelectCalled = false;

			// Row names end in "_<index>", so the suffix locates the FriendsData entry to update.
			int index = Int32.Parse (selectedToggle.transform.name.Split ('_') [1]);

			lstAllFriendsData [index].Status = (selectedToggle.isOn) ? 1 : 0;
			if (!selectedToggle.isOn) {
				isFriendSelectCalled = true;
				ToggleSelectAll.isOn = false;
			} else {			
				bool isAllChecked = true;
				foreach (Toggle toggle in FriendsDataPanel.GetComponentsInChildren<Toggle> ()) {
					if (!toggle.isOn) {
						isAllChecked = false;
						break;
					}
				}

				if (isAllChecked) {
					isFriendSelectCalled = true;
					ToggleSelectAll.isOn = true;
				}
			} 
			isFriendSelectCalled = false;
		}
	}

	public void OnSelectAllButtonPressed (bool state)
	{
		// Sets every row to state and copies it into each entry's Status. This is skipped while
		// OnFriendSelectStateChanged is changing ToggleSelectAll itself.
		if (InputController.canInput && !isFriendSelectCalled) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);

			foreach (Toggle toggle in FriendsDataPanel.GetComponentsInChildren<Toggle> ()) {
				toggle.isOn = state;

				int index = Int32.Parse (toggle.transform.name.Split ('_') [1]);

				lstAllFriendsData [index].Status = (toggle.isOn) ? 1 : 0;
			}

		}
		isFriendSelectCalled = false;
	}

	void OnInvitableFriendsListReceivedEvent (List<InvitableFriendsData> InvitableFriendsList)
	{
		// Replaces the whole list. Earlier clones, recognized by the template name plus "_", are
		// deactivated before Destroy, so GetComponentsInChildren, which skips inactive objects by
		// default, stops seeing them in this frame.
		lstAllFriendsData.Clear ();
		if (FriendDataPanelTemplate != null) {
			foreach (Transform child in FriendsDataPanel) {
				if (child != FriendDataPanelTemplate && child.name.StartsWith (FriendDataPanelTemplate.name + "_")) {
					child.gameObject.SetActive (false);
					Destroy (child.gameObject);
				}
			}
		}
		int index = 0;
		foreach (InvitableFriendsData data in InvitableFriendsList) {			
			if (FriendDataPanelTemplate != null) {
				Transform temp = (Transform)Instantiate (FriendDataPanelTemplate);

				temp.SetParent (FriendsDataPanel, false);
				temp.localScale = Vector3.one;
				// index counts only rows actually created, so row "<template>_3" pairs with
				// lstAllFriendsData[3].
				temp.name = (temp.name + "_" + index).Replace ("(Clone)", string.Empty);


				temp.Find ("Text-name").GetComponent<Text> ().text = data.name;


				int fIndex = Singleton<FacebookManager>.Instance.lstInvitableFriendsData.FindIndex (f => f.id == data.id);
				if (fIndex > -1) {
					if (Singleton<FacebookManager>.Instance.lstInvitableFriendsData [fIndex].isImageDownloaded) {
						temp.Find ("Friend-image/Image-Profilepic").GetComponent<Image> ().sprite = Singleton<FacebookManager>.Instance.lstInvitableFriendsData [fIndex].sprite;
					} else {
						temp.Find ("Friend-image/Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator> ().Fb_Id = Singleton<FacebookManager>.Instance.lstInvitableFriendsData [fIndex].id;
					}
				}


				// Each friend starts selected, with Status 1.
				lstAllFriendsData.Add (new FriendsData (1, index, data.id,data.name));
				index++;
				temp.gameObject.SetActive (true);
			}
		}


	}

	/// <summary>
	/// Playing friends get rows that show only the name. These rows keep the clone name and get no
	/// FriendsData entry.
	/// </summary>
	void OnPlayingFriendsListReceivedEvent (List<PlayingFriendsData> playingFriendsList)
	{
		foreach (PlayingFriendsData data in playingFriendsList) {
			if (FriendDataPanelTemplate != null) {
				Transform temp = (Transform)Instantiate (FriendDataPanelTemplate);

				temp.SetParent (FriendsDataPanel, false);
				temp.localScale = Vector3.one;

				temp.Find ("Text-name").GetComponent<Text> ().text = data.name;
				temp.gameObject.SetActive (true);
			}
		}
	}



	#region BUTTON PRESSED
	public void OnCloseButtonPressed (Button clickedButton)
	{		

		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.Blue_Circle);
			OnClose ();

		}
	}

	void OnClose ()
	{
		GameController.instance.DespawnUIScreen (true);
	}

	public void OnAcceptButtonPressed (Button clickedButton)
	{
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.Blue_Circle);

			Invoke ("OnAcceptButtonClick", 0.5f);

		}
	}

	void OnAcceptButtonClick ()
	{
		if (UserProfile.instance.isInternetAvailable ()) {
			// A snapshot of the checked friends is taken at accept time, and nothing is sent when
			// none are checked.
			lstSendFriendData = lstAllFriendsData.FindAll (f => f.Status == 1);

			if (lstSendFriendData.Count > 0) {
				SendInvitation ();
			}
		} else {
			PlayerPrefs.SetInt ("FBConnectionError", 1);
			GameController.instance.SpawnUIScreen ("FacebookConnection", false, 1.75f);
		}
	}


	/// <summary>
	/// Sends the next batch of at most 50 friends and removes it from the front of
	/// lstSendFriendData. For example, 120 checked friends go out as 50, 50 and 20 across three
	/// callbacks. Once the list is empty, the call does nothing.
	/// </summary>
	void SendInvitation ()
	{
		if (lstSendFriendData.Count > 0) {
			int count = lstSendFriendData.Count;
			if (count > 50) {
				count = 50;
			}

			IEnumerable<FriendsData> lstInviteFriendData = lstSendFriendData.FindAll (f => f.Status == 1).Take (count);
		
			List<string> lstInviteFriendIds = new List<string> ();
			lstInviteFriendIds.Clear ();
			foreach (FriendsData data in lstInviteFriendData) {	
				lstInviteFriendIds.Add (data.friendUid);
			}
			lstSendFriendData.RemoveRange (0, count);

			Fb_InviteFriend (lstInviteFriendIds);
		}
	}

	/// <summary>
	/// Sends one "invite" app request to all the ids joined by commas, with the first word of the
	/// player's name in the message.
	/// </summary>
	void Fb_InviteFriend (List<string> friendId)
	{
		string title = "Invite Friends!";
		string message = Singleton<FacebookManager>.Instance.MeName.Split (' ') [0] + " has invited you to play Ice Cream Paradise!";
		Singleton<FacebookManager>.Instance.SendAppRequest (title, message,"invite", string.Join(",",friendId.ToArray()), OnSuccessfulSent);
	}

	/// <summary>
	/// After a successful batch that emptied the queue, all rows are checked again. A failed batch
	/// clears the queue, so the scheduled SendInvitation finds nothing to send. The next call is
	/// always scheduled 0.5 s later.
	/// </summary>
	void OnSuccessfulSent (bool isRequestSent,List<object> lstFriendIds)
	{
		if (isRequestSent) {
			if (lstSendFriendData.Count == 0) {
				OnSelectAllButtonPressed (true);
			}
		} else {
			lstSendFriendData.Clear ();
		}
		Invoke ("SendInvitation", 0.5f);
	}

	/// <summary>
	/// Requests the invitable list only when logged in. The reply arrives through
	/// OnInvitableFriendsListReceivedEvent.
	/// </summary>
	void UpdateFrindsdata ()
	{
		if (Singleton<FacebookManager>.Instance.isUserLoggedIn ()) {
			Singleton<FacebookManager>.Instance.GetInvitableFriendsList ();
		}
	}
	#endregion




}
