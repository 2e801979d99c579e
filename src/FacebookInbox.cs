/*
 * Drives the Facebook inbox panel, which shows one of three dialogs: a login prompt, a
 * send-lives/invite prompt when there are no requests, or a list of incoming life requests. On
 * enable it subscribes to FacebookManager.OnApprequestListReceived and asks FacebookManager for
 * the requests. Each reply is merged into lstAppRequestData, and CreateMessageContainer rebuilds
 * the rows from it. Each row is named with its position in lstAppRequestData, and AcceptButton
 * reads that suffix back to grant lives for gifts and to return lives for asks. Button handlers
 * disable input briefly and run their work through delayed Invoke calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

public class FacebookInbox : MonoBehaviour
{
	public GameObject LoginDialog;
	public GameObject InboxDialog;
	public GameObject SendLivesDialog;
	public Transform MessagesPanel;
	public Transform MessagesDataPanelTemplate;
	public Button BtnAccept;
	public Toggle ToggleSelectAll;

	/// <summary>
	/// Set while OnFriendSelectStateChanged changes ToggleSelectAll itself. If that toggle's change
	/// event reaches OnSelectAllButtonPressed, the flag stops it from reapplying the state to every
	/// row.
	/// </summary>
	bool isFriendSelectCalled = false;
	/// <summary>
	/// Set during a select-all pass, so the per-row handler skips its own tap feedback for each row
	/// the pass changes.
	/// </summary>
	bool isSelectAllCalled = false;
	/// <summary>
	/// Tracks whether all rows are currently checked. OnSelectAllButtonPressed flips this value
	/// instead of using its argument.
	/// </summary>
	bool isAllSelectCheck = true;
	public Sprite image_life;
	public GameObject btnInvite;
	public GameObject btnSendLives;
	/// <summary>
	/// Set once any request is accepted or answered. OnDisable then fetches the request list again.
	/// </summary>
	bool isInboxChanges;
	/// <summary>
	/// Rows shown in the inbox, in display order. Each row's name suffix is an index into this
	/// list, so the list must not be reordered between building the rows and reading their toggles.
	/// </summary>
	List<AppRequestsData> lstAppRequestData = new List<AppRequestsData>();

	void OnEnable()
	{
		// Subscribing before the fetch lets the reply reach OnApprequestListReceivedEvent.
		// OnDisable removes the handler.
		FacebookManager.OnApprequestListReceived += OnApprequestListReceivedEvent;
		UpdateFriendsdata ();
	}

	void TestingData(){
		if (Singleton<FacebookManager>.Instance.lstAppRequestsData.Count < 1) {
			AppRequestsData temp = new AppRequestsData ("13456789", "1000000000000000", "send", "Samplefriend", "Send", "122");
			Singleton<FacebookManager>.Instance.lstAppRequestsData.Add (temp);
			lstAppRequestData.Add (temp);

			temp = new AppRequestsData ("12345678", "1000000000000000", "send", "Samplefriend", "Send", "122");
			Singleton<FacebookManager>.Instance.lstAppRequestsData.Add (temp);
			lstAppRequestData.Add (temp);

			temp = new AppRequestsData ("12345679", "1000000000000000", "ask", "Samplefriend", "Send", "122");
			Singleton<FacebookManager>.Instance.lstAppRequestsData.Add (temp);
			lstAppRequestData.Add (temp);

			temp = new AppRequestsData ("12345689", "1000000000000000", "send", "Samplefriend", "Send", "122");
			Singleton<FacebookManager>.Instance.lstAppRequestsData.Add (temp);
			lstAppRequestData.Add (temp);

			temp = new AppRequestsData ("12345679", "1000000000000000", "ask", "Samplefriend", "Send", "122");
			Singleton<FacebookManager>.Instance.lstAppRequestsData.Add (temp);
			lstAppRequestData.Add (temp);
		}
	}

	/// <summary>
	/// Chooses the visible dialog from FacebookManager's shared request list. Online and logged in
	/// with no requests shows the send-lives dialog, with either the invite button or the
	/// send-lives button. Online and logged in with requests shows the inbox. Anything else shows
	/// the login dialog.
	/// </summary>
	void Start ()
	{
		if (UserProfile.instance.isInternetAvailable () && Singleton<FacebookManager>.Instance.isUserLoggedIn ()) {
			if (Singleton<FacebookManager>.Instance.lstAppRequestsData.Count < 1) {
				LoginDialog.SetActive (false);
				InboxDialog.SetActive (false);
				SendLivesDialog.SetActive (true);
				btnSendLives.SetActive (false);
				btnInvite.SetActive (false);
				if (Singleton<FacebookManager>.Instance.isInviteFriendAvaiable) {
					btnInvite.SetActive (true);
				}
				else {
					btnSendLives.SetActive (true);
				}
			}
			else {
				LoginDialog.SetActive (false);
				InboxDialog.SetActive (true);
				SendLivesDialog.SetActive (false);
			}


		} else {
			LoginDialog.SetActive (true);
			InboxDialog.SetActive (false);
			SendLivesDialog.SetActive (false);
		}

		// For the login dialog, non-English locales use the localized free-coins text and English
		// uses the free-coins object. Once PlayerPrefs records a past successful login, both are
		// replaced by the play-with-friends text.
		if (LoginDialog.activeSelf) {
			LoginDialog.transform.Find ("MainContent/Text-playwithfrined").gameObject.SetActive (false);
			if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale != "EN") {
				LoginDialog.transform.Find ("MainContent/free-coins").gameObject.SetActive (false);
				LoginDialog.transform.Find ("MainContent/Text-coinsFree-other").gameObject.SetActive (true);
				if (PlayerPrefs.GetInt ("isFacebookLoginSucessfully", 0) == 1) {
					LoginDialog.transform.Find ("MainContent/Text-coinsFree-other").gameObject.SetActive (false);
					LoginDialog.transform.Find ("MainContent/Text-playwithfrined").gameObject.SetActive (true);
				} else {
					Text tempLbl = LoginDialog.transform.Find ("MainContent/Text-coinsFree-other").GetComponent<Text> ();
					string text = tempLbl.text;
					// Each "15" in the localized label becomes a red, size-50 "+15" rich-text run.
					text = text.Replace ("15", "<color=#FF0505FF><size=50>+15</size></color>");
					tempLbl.text = text;
				}


			} else {

				if (PlayerPrefs.GetInt ("isFacebookLoginSucessfully", 0) == 1) {
					LoginDialog.transform.Find ("MainContent/free-coins").gameObject.SetActive (false);
					LoginDialog.transform.Find ("MainContent/Text-coinsFree-other").gameObject.SetActive (false);
					LoginDialog.transform.Find ("MainContent/Text-playwithfrined").gameObject.SetActive (true);

				} else {
					LoginDialog.transform.Find ("MainContent/Text-playwithfrined").gameObject.SetActive (false);
					LoginDialog.transform.Find ("MainContent/Text-coinsFree-other").gameObject.SetActive (false);
					LoginDialog.transform.Find ("MainContent/free-coins").gameObject.SetActive (true);
				}
			}
		}

	}

	void OnDisable ()
	{
		// The fetch runs only when this panel changed requests, so FacebookManager's shared list
		// is reloaded after acceptances. Because the handler is removed right after, this instance
		// does not handle that reply.
		if (isInboxChanges) {
			UpdateFriendsdata (); 
		}
		FacebookManager.OnApprequestListReceived -= OnApprequestListReceivedEvent;

	}

	/// <summary>
	/// Fetches only when online and logged in. Otherwise nothing is requested and the dialogs set
	/// in Start stay as they are.
	/// </summary>
	void UpdateFriendsdata ()
	{
		if (UserProfile.instance.isInternetAvailable () && Singleton<FacebookManager>.Instance.isUserLoggedIn ()) {
			Singleton<FacebookManager>.Instance.GetAppRequestData ();
		}
	}

	/// <summary>
	/// Handles a fetched request list. Any non-empty reply switches to the inbox, and new requests
	/// are appended by request_id so repeated replies add no duplicate rows. An empty reply with no
	/// stored rows ends in the send-lives dialog through CreateMessageContainer.
	/// </summary>
	void OnApprequestListReceivedEvent (List<AppRequestsData> AppRequestsList)
	{
		if (AppRequestsList.Count > 0) {
			LoginDialog.SetActive (false);
			InboxDialog.SetActive (true);
			SendLivesDialog.SetActive (false);
		}

		foreach (AppRequestsData data in AppRequestsList) {			
			// Nothing is merged when no row template is assigned.
			if (MessagesDataPanelTemplate != null) {

				int index = lstAppRequestData.FindIndex (f => f.request_id == data.request_id);

				if (index < 0) {
					lstAppRequestData.Add (data);
				}
			}
		}

		CreateMessageContainer (true);
	}

	void CreateMessageContainer (bool iscallEvent = false)
	{
		// Only active children are destroyed, so inactive children under the panel are kept.
		foreach (Transform child in MessagesPanel) {
			if (child.gameObject.activeInHierarchy) {
				Destroy (child.gameObject);
			}
		}


		if (lstAppRequestData.Count > 0) {
			foreach (AppRequestsData data in lstAppRequestData) {
				Transform temp = (Transform)Instantiate (MessagesDataPanelTemplate);

				temp.SetParent (MessagesPanel, false);
				temp.localScale = Vector3.one;

				// The request's data string picks the row content. "send" shows the life icon and
				// the accept text, and "ask" shows the send text. In both cases the sender name
				// replaces "###" in the localized string.
				if (data.data.Contains ("send")) {
					temp.Find ("Image-message").GetComponent<Image> ().sprite = image_life;
					temp.Find ("Image-message").GetComponent<Image> ().SetNativeSize ();
					temp.Find ("Text-messgae").GetComponent<Text> ().setFormattedTextWithID ("txt_fbmsglifeaccept", new TextFormation ("###", data.senderName));
				} else if (data.data.Contains ("ask")) {
					temp.Find ("Text-messgae").GetComponent<Text> ().setFormattedTextWithID ("txt_fbmsglifesend", new TextFormation ("###", data.senderName));
				}


				// The profile picture comes from the playing-friends list. A downloaded sprite is
				// used directly; otherwise a FacebookImageUpdator is attached with the friend's
				// id. Senders missing from that list keep the template picture.
				int fIndex = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex (f => f.id == data.sender_uid);
				if (fIndex > -1) {
					if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData [fIndex].isImageDownloaded) {
						temp.Find ("Friend-image/Image-Profilepic").GetComponent<Image> ().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData [fIndex].sprite;
					} else {
						temp.Find ("Friend-image/Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator> ().Fb_Id = Singleton<FacebookManager>.Instance.lstPlayingFriendsData [fIndex].id;
					}
				}


				temp.gameObject.SetActive (true);


				// The name becomes the template name plus "_" plus the list index, with "(Clone)"
				// removed; for example, index 2 gives "<template>_2". AcceptButton parses the text
				// after the first underscore, so the template name must contain no underscore.
				fIndex = lstAppRequestData.IndexOf (data);
				temp.name = (temp.name + "_" + fIndex).Replace ("(Clone)", string.Empty);
			}
			// Rows start checked.
			ToggleSelectAll.isOn = true;
		} else {
			// With no rows, the send-lives dialog is shown. It carries the invite button when
			// FacebookManager allows invites, and the send-lives button otherwise.
			LoginDialog.SetActive (false);
			InboxDialog.SetActive (false);
			SendLivesDialog.SetActive (true);
			btnSendLives.SetActive (false);
			btnInvite.SetActive (false);
			if (Singleton<FacebookManager>.Instance.isInviteFriendAvaiable) {
				btnInvite.SetActive (true);
			}
			else {
				btnSendLives.SetActive (true);
			}
		}

			

	}


	#region BUTTON PRESSED
	//callback event
	public void OnFriendSelectStateChanged (Toggle selectedToggle)
	{
		// Per-row toggle handler. Unchecking any row clears the select-all toggle, and checking a
		// row sets it again only when every row in the panel is checked. isFriendSelectCalled is
		// held true while ToggleSelectAll changes here and is cleared at the end.
		if (InputController.canInput) {
			isFriendSelectCalled = false;
			if (!isSelectAllCalled) {
				GameUIController.instance.OnButtonTap (this.transform, GameUIController.ButtonType.close_button);
			}

			if (!selectedToggle.isOn) {
				isAllSelectCheck = false;
				isFriendSelectCalled = true;
				ToggleSelectAll.isOn = false;
			} else {			
				bool isAllChecked = true;
				foreach (Toggle toggle in MessagesPanel.GetComponentsInChildren<Toggle> ()) {
					if (!toggle.isOn) {						
						isAllSelectCheck = false;
						isAllChecked = false;
						break;
					}
				}

				if (isAllChecked) {
					isAllSelectCheck = true;
					isFriendSelectCalled = true;
					ToggleSelectAll.isOn = true;
				}
			} 
			isFriendSelectCalled = false;
		}
	}

	/// <summary>
	/// Ignores state and flips isAllSelectCheck, then applies the new value to every row; for
	/// example, with all rows checked, a press unchecks them all. The pass is skipped when the call
	/// comes from OnFriendSelectStateChanged changing ToggleSelectAll. Both guard flags are cleared
	/// on every exit.
	/// </summary>
	public void OnSelectAllButtonPressed (bool state)
	{
		if (InputController.canInput) {
			

			if (!isFriendSelectCalled) {
				// Suppresses the per-row tap feedback while each row toggle changes below.
				isSelectAllCalled = true;
				GameUIController.instance.OnButtonTap (this.transform, GameUIController.ButtonType.close_button);
				bool select = !isAllSelectCheck;
				isAllSelectCheck = select;
				foreach (Toggle toggle in MessagesPanel.GetComponentsInChildren<Toggle> ()) {
					toggle.isOn = select;
				}
			}

		}
		isSelectAllCalled = false;
		isFriendSelectCalled = false;
	}

	public void OnCloseButtonPressed (Transform clickedButton)
	{		

		if (InputController.canInput) {
			// Input stays disabled for 0.5 s, longer than the 0.3 s delay before OnClose runs.
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.close_button);			
			Invoke ("OnClose", 0.3f);

		}
	}

	void OnClose ()
	{
		// Closing is handled by the RightSide_Panel, which must be on this object's parent.
		transform.parent.GetComponent<RightSide_Panel> ().onClosePresses (false);
	}

	public void OnInviteButtonPressed (Transform clickedButton)
	{				
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.close_button);

			Invoke ("OnInviteClick", 0.5f);

		}
	}

	void OnInviteClick ()
	{
		// The parent panel closes first. Offline, FBConnectionError is set and the connection
		// screen is spawned; online, the invite-friends screen is spawned.
		transform.parent.GetComponent<RightSide_Panel> ().Close_Restart ();
		if (!UserProfile.instance.isInternetAvailable ()) {			
			PlayerPrefs.SetInt ("FBConnectionError", 1);
			GameController.instance.SpawnUIScreenWithDealy ("FacebookConnection", 1.00f,0.2f);
		} else {
			GameController.instance.SpawnUIScreenWithDealy ("InviteFriends", 1.0f,0.2f);
		}
	}



	public void OnSendLivesButtonPressed (Transform clickedButton)
	{				
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (1f);
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.close_button);


			Invoke ("OnSendLives", 0.3f);

		}
	}

	void OnSendLives ()
	{
		transform.parent.GetComponent<RightSide_Panel> ().Close_Restart ();

		// Offline, this shows the connection screen with FBConnectionError set. Online, it shows
		// the send-lives screen.
		if (!UserProfile.instance.isInternetAvailable ()) {			
			PlayerPrefs.SetInt ("FBConnectionError", 1);
			GameController.instance.SpawnUIScreenWithDealy ("FacebookConnection", 1.00f,0.2f);
		} else {
			GameController.instance.LastScreen_Object = "1";
			GameController.instance.SpawnUIScreenWithDealy ("Facebook-SendLives", 1.0f,0.1f);
		}
	}



	public void OnAcceptButtonPressed (Button clickedButton)
	{
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (this.transform, GameUIController.ButtonType.close_button);

			Invoke ("AcceptButton", 0.5f);
		}
	}

	/// <summary>
	/// Processes the checked rows. Each row's name suffix indexes lstAppRequestData: "send_life"
	/// rows are accepted for a life, and "ask_life" rows collect sender ids to answer. Nothing
	/// happens if no checked row matches either kind. Offline closes the panel and shows the
	/// connection screen, and with no requests at all the send-lives dialog is shown.
	/// </summary>
	void AcceptButton ()
	{
		if (lstAppRequestData.Count > 0) {
			if (UserProfile.instance.isInternetAvailable ()) {
				List<string> lstToIds = new List<string> ();
				List<AppRequestsData> acceptFBIds = new List<AppRequestsData> ();
				foreach (Toggle toggle in MessagesPanel.GetComponentsInChildren<Toggle> ()) {
					if (toggle.isOn) {
						int index = Int32.Parse (toggle.transform.name.Split ('_') [1]);

						if (lstAppRequestData [index].data.Contains ("send_life")) {
							acceptFBIds.Add (lstAppRequestData [index]);

						} else if (lstAppRequestData [index].data.Contains ("ask_life")) {
							lstToIds.Add (lstAppRequestData [index].sender_uid);
						}

					}
				}
				if (acceptFBIds.Count > 0 || lstToIds.Count > 0) {
					// Each accepted request grants one life, refreshes the life timer and deletes
					// the request on Facebook. It then removes the first send_life entry from the
					// same sender in both the shared and local lists. Removal matches on sender
					// rather than request_id, so two gifts from one sender accepted together
					// remove two entries from that sender.
					for (int i = 0; i < acceptFBIds.Count; i++) {
						isInboxChanges = true;
						Singleton<LifeController>.Instance.AddLife (1, false);
						Singleton<LifeController>.Instance.RefreshTimerData ();
						Singleton<FacebookManager>.Instance.DeleteAppRequests (acceptFBIds [i].request_id);

						int index = Singleton<FacebookManager>.Instance.lstAppRequestsData.FindIndex (f => f.sender_uid == acceptFBIds [i].sender_uid && f.data.Contains("send_life"));

						if (index > -1) {
							Singleton<FacebookManager>.Instance.lstAppRequestsData.RemoveAt (index);
						}

						index = lstAppRequestData.FindIndex (f => f.sender_uid == acceptFBIds [i].sender_uid && f.data.Contains("send_life") );

						if (index > -1) {
							lstAppRequestData.RemoveAt (index);
						}
					}

					// When lives are to be returned, the rows are rebuilt in the send callback
					// instead of here.
					if (lstToIds.Count > 0) {						
						SendMessages (lstToIds);
					} else {
						CreateMessageContainer ();
					}
					acceptFBIds.Clear ();
					lstToIds.Clear ();
				}
			} else {
				OnClose ();
				PlayerPrefs.SetInt ("FBConnectionError", 1);
				GameController.instance.SpawnUIScreenWithDealy ("FacebookConnection", 1.00f,0.2f);
			}
		} else {
			LoginDialog.SetActive (false);
			InboxDialog.SetActive (false);
			SendLivesDialog.SetActive (true);
			btnSendLives.SetActive (false);
			btnInvite.SetActive (false);
			if (Singleton<FacebookManager>.Instance.isInviteFriendAvaiable) {
				btnInvite.SetActive (true);
			}
			else {
				btnSendLives.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Sends one "send_life" app request to every collected sender, with their ids joined by commas
	/// (ids a and b give "a,b"). The message uses only the first word of the player's Facebook
	/// name. PlayerPrefs records that a life was sent from the inbox.
	/// </summary>
	void SendMessages (List<string> toId)
	{
		PlayerPrefs.SetInt ("LifeSentFromMessage", 1);
		string title = "Send Life!";
		string message = Singleton<FacebookManager>.Instance.MeName.Split (' ') [0] + " Sent You A Life In " + Constants.GameName + "!";
		Singleton<FacebookManager>.Instance.SendAppRequest (title, message, "send_life", string.Join(",",toId.ToArray()), OnSuccessfulMessageSent);
	}

	void OnSuccessfulMessageSent1 (bool isMessageSent, List<string> lstFriendIds)
	{
		if (isMessageSent) {
			for (int i = 0; i < lstFriendIds.Count; i++) {
				isInboxChanges = true;
				int fIndex = Singleton<FacebookManager>.Instance.lstAppRequestsData.FindIndex (f => (f.sender_uid == lstFriendIds [i].ToString ()) && f.data.Contains ("ask_life"));

				if (fIndex > -1) {
					Singleton<FacebookManager>.Instance.lstAppRequestsData.RemoveAt (fIndex);
				}

				fIndex = lstAppRequestData.FindIndex (f => (f.sender_uid == lstFriendIds [i].ToString ()) && f.data.Contains ("ask_life"));
				if (fIndex > -1) {
					lstAppRequestData.RemoveAt (fIndex);
				}
			}
		}
		CreateMessageContainer ();
	}

	/// <summary>
	/// Send callback. For each returned friend id, it deletes that friend's first ask_life request
	/// on Facebook and drops it from the shared and local lists. The rows are rebuilt whether or
	/// not the send succeeded.
	/// </summary>
	void OnSuccessfulMessageSent (bool isMessageSent, List<object> lstFriendIds)
	{
		if (isMessageSent) {
			for (int i = 0; i < lstFriendIds.Count; i++) {				
				isInboxChanges = true;
				int fIndex = Singleton<FacebookManager>.Instance.lstAppRequestsData.FindIndex (f => (f.sender_uid == lstFriendIds [i].ToString ()) && f.data.Contains ("ask_life"));

				if (fIndex > -1) {
					Singleton<FacebookManager>.Instance.DeleteAppRequests (Singleton<FacebookManager>.Instance.lstAppRequestsData [fIndex].request_id);
					Singleton<FacebookManager>.Instance.lstAppRequestsData.RemoveAt (fIndex);
				}

				fIndex = lstAppRequestData.FindIndex (f => (f.sender_uid == lstFriendIds [i].ToString ()) && f.data.Contains ("ask_life"));
				if (fIndex > -1) {
					lstAppRequestData.RemoveAt (fIndex);
				}
			}
		}
		CreateMessageContainer ();
	}

	public void OnLoginButtonPressed (Transform clickedButton)
	{		

		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (1f);
			GameUIController.instance.OnButtonTap (this.transform, GameUIController.ButtonType.close_button);

			Invoke ("LoginButton", 0.3f);
		}
	}

	/// <summary>
	/// The connection screen is spawned in both cases; offline also sets FBConnectionError first.
	/// </summary>
	void LoginButton ()
	{
		transform.parent.GetComponent<RightSide_Panel> ().Close_Restart ();

		if (!UserProfile.instance.isInternetAvailable ()) {
			PlayerPrefs.SetInt ("FBConnectionError", 1);
		}
		GameController.instance.SpawnUIScreenWithDealy ("FacebookConnection", 1.00f, 0.2f);
	}
	#endregion


}
