/*
 * Builds the friends leaderboard for the current level from FacebookManager's friend and score
 * lists, or shows a connect prompt when the player is offline or logged out. OnEnable clears old
 * rows and subscribes to the login, friends-list and score events. It then sets which containers
 * are visible through UpdateFacebookData, and either calls CheckFriendsData or shows the player's
 * own level score. CheckFriendsData decides whether to render now or first request scores from
 * DataBaseManager, whose callback leads back into it, and FillFriendsData instantiates rows from
 * the template. Life and invite buttons carry an index in their object name, which the delayed
 * click handlers parse to pick the target friend.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using LannoLin.Controllers;
using UnityEngine.UI;

public class FacebookPanel : MonoBehaviour {

	public GameObject FacebookConnectContainer;
	public GameObject FacebookFriendsListContainer;
	/// <summary>
	/// Parent of the leaderboard rows and content of its parent ScrollRect; on each refresh only
	/// its active children are destroyed, so inactive ones are kept.
	/// </summary>
	public Transform FacebookFriendsPanel;
	public Transform FacebookFriendsPanelTemplate;
	public GameObject BtnInvite;

	/// <summary>
	/// Row button captured by SendLifeButtonClicked and read after the delay by SendMessages; it is
	/// cleared only after a send succeeds.
	/// </summary>
	private Transform lifeButton;
	/// <summary>
	/// Invite row button captured by OnSmallInviteButtonClick for OnSmallInviteClick; it is cleared
	/// only when the request reports success.
	/// </summary>
	private Transform inviteButton;
	/// <summary>
	/// Shows the player's own score for the current level when not logged in; it reads "0" when
	/// there is no level data or the score is not positive.
	/// </summary>
	public Text txtScore;

	/// <summary>
	/// 
	/// PlayerPrefs Used 
	/// isFacebookLoginSucessfully - login data
	/// 
	/// </summary>


	//***************Initialization*****************

	private void AddFriendDetails()
	{
		if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData.Count < 2)
		{
			for (int i = 0; i < 15; i++)
			{
				PlayingFriendsData playingFriendsData = new PlayingFriendsData("123" + i.ToString(), "abc" + i.ToString(), 15);

				Singleton<FacebookManager>.Instance.lstPlayingFriendsData.Add(playingFriendsData);

				for (int j = 0; j < 15; j++)
				{
					Singleton<FacebookManager>.Instance.lstFriendsLevelData.Add(new FriendsLevelData("123" + i.ToString(), j + 1, UnityEngine.Random.Range(2500, 15824), "123" + i.ToString()));
				}
			}
		}
	}

	private void OnEnable()
	{

		// The label on the invite/connect button depends on whether the stored login flag is 1.
		if (PlayerPrefs.GetInt("isFacebookLoginSucessfully") == 1)
		{
			transform.Find("FriendList-Panel/btn-Invitefnd/txt-PlayWithFnds").GetComponent<Text>().setTextWithID("txt_fbprogress");
		}
		else
		{
			transform.Find("FriendList-Panel/btn-Invitefnd/txt-PlayWithFnds").GetComponent<Text>().setTextWithID("txt_FBLeaderboardTitle");
		}

		if (Constants.isFacebookAvaiable)
		{

			// The panel is used only when no special theme is running; otherwise it hides itself,
			// as it also does when Facebook is unavailable.
			if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
			{
				//Delete Older Prefabs
				foreach (Transform child in FacebookFriendsPanel)
				{
					if (child.gameObject.activeSelf)
						GameObject.Destroy(child.gameObject);
				}

				//Register for events
				DataBaseManager.OnFriendsLevelScoreCompleted += OnFriendsScoreFetched;
				DataBaseManager.OnUserChanged += OnUserChanged;
				FacebookManager.OnLoginCompleted += OnLoginCompleted;
				FacebookManager.OnPlayingFriendsListReceived += OnPlayingFriendsListReceivedEvent;

				//*** Connet Button / Friend List Display code **
				UpdateFacebookData();

				// Logged in: render or fetch friend scores. Logged out: show only the local score
				// for the current level.
				if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
				{
					CheckFriendsData();
				}
				else
				{
					LevelData levelData = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel);
					txtScore.text = "0";
					if (levelData != null && levelData.LevelScore > 0)
					{
						txtScore.text = levelData.LevelScore.ToString();
					}
				}

				// After 0.3 s the list is reset to the top and rebound as the ScrollRect content.
				Invoke("DisplayFacebookPanel", 0.3f);
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}

	private void DisplayFacebookPanel()
	{
		FacebookFriendsPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		FacebookFriendsPanel.parent.GetComponent<ScrollRect>().content = FacebookFriendsPanel.GetComponent<RectTransform>();
	}

	private void OnUserChanged(bool isChange)
	{
		if (isChange)
		{
		}		

	}		

	private void OnDisable()
	{
		//Delete Older Prefabs
		foreach (Transform child in FacebookFriendsPanel)
		{
			if (child.gameObject.activeSelf)
				GameObject.Destroy(child.gameObject);
		}
		// Returns the list to the top so the next enable starts from the first row.
		FacebookFriendsPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero; //default newly added for pagenation

		//Unregister events
		if (Singleton<FacebookManager>.Instance != null && Constants.isFacebookAvaiable)
		{
			FacebookManager.OnLoginCompleted -= OnLoginCompleted;
			FacebookManager.OnPlayingFriendsListReceived -= OnPlayingFriendsListReceivedEvent;
			DataBaseManager.OnFriendsLevelScoreCompleted -= OnFriendsScoreFetched;
			DataBaseManager.OnUserChanged -= OnUserChanged; 
		}
	}

	private void Start()
	{
	}
	//****************************************
	//***************BUTTONS******************

	#region Buttons
	public void OnConnectButtonPressed(Button clickedButton)
	{
		if (InputController.canInput)
		{
			// The action below runs 0.5 s later, matching the input-block window.
			InputController.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_Circle);
			Invoke("OnConnectButton", 0.5f);
		}
	}

	private void OnConnectButton()
	{
		if (!UserProfile.instance.isInternetAvailable())
		{
			// This flag is read by LoginToFacebook.Start, which then shows the failure state
			// instead of attempting a login.
			PlayerPrefs.SetInt("FBConnectionError", 1);
		}
		
		GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
	}
	#endregion

	//*****************************************
	//***************CALLBACKS*****************

	private void OnLoginCompleted(bool isSuccess)
	{
		UpdateFacebookData();
	}

	// AWS Steps

	private void OnPlayingFriendsListReceivedEvent(List<PlayingFriendsData> InvitableFriendsList)
	{
		// With AWS sync, scores for the current level are requested and the result returns through
		// OnFriendsScoreFetched; otherwise the lists already held in memory are rendered directly.
		if (Constants.AWSSync)
		{
			Singleton<DataBaseManager>.Instance.GetUserFriendsLevelsScore(UserProfile.CurrentLevel);
		}
		else
		{
			CheckFriendsData();
		}
	}

	private void OnFriendsScoreFetched(bool result)
	{
		// A successful fetch is passed as doFillData, which forces FillFriendsData even when no
		// other friend has a score for this level.
		CheckFriendsData(result);
	}

	#region Facebook Data display Update Functions

	//Update Existing Prefabs With New values
	private void UpdateFacebookData(bool doFillData = false)
	{
		// When doFillData is true the container toggling is skipped and only the rows are cleared.
		if (!doFillData)
		{
			if (!UserProfile.instance.isInternetAvailable())
			{
				// Offline: show the connect prompt and its button, and hide both the list and the
				// invite button.
				FacebookConnectContainer.SetActive(true);
				FacebookConnectContainer.transform.parent.Find("btn-Invitefnd").gameObject.SetActive(true);
				FacebookFriendsListContainer.SetActive(false);
				BtnInvite.SetActive(false);
			}
			else
			{
				//***Connet Button / Friend List Display code ** 
				bool isUserLogin = Singleton<FacebookManager>.Instance.isUserLoggedIn();

				//Connect Button And Panel
				FacebookConnectContainer.SetActive(!isUserLogin);
				FacebookConnectContainer.transform.parent.Find("btn-Invitefnd").gameObject.SetActive(!isUserLogin);
				
				//Facebook Friends Panel
				FacebookFriendsListContainer.SetActive(isUserLogin);
				// The invite button shows only when the user is logged in and inviting is enabled
				// on the manager.
				if (Singleton<FacebookManager>.Instance.isInviteFriendAvaiable)
				{
					BtnInvite.SetActive(isUserLogin);
				}
				else
				{
					BtnInvite.SetActive(false);
				}

				
			}
		}


		// The list is left empty until CheckFriendsData or FillFriendsData rebuilds it.
		foreach (Transform child in FacebookFriendsPanel)
		{
			if (child.gameObject.activeSelf)
				GameObject.Destroy(child.gameObject);
		}		

	}

	/// <summary>
	/// Data Get saved from db - come here in the call back of db
	/// </summary>
	private void CheckFriendsData(bool doFillData = false)
	{
		//Update Existing Prefabs With New values
		foreach (Transform child in FacebookFriendsPanel)
		{
			if (child.gameObject.activeSelf)
				GameObject.Destroy(child.gameObject);
		}
		// Counts only other players' scores for the current level, leaving out the player's own id
		// and DefaultId. Example: if only the player's own score exists, the count is 0 and the
		// fetch branch below is taken.
		List<FriendsLevelData> filterData = Singleton<FacebookManager>.Instance.lstFriendsLevelData.FindAll(f => f.FB_Id != Singleton<FacebookManager>.Instance.MeId
			&& f.FB_Id != Singleton<FacebookManager>.Instance.DefaultId && f.LevelNo == UserProfile.CurrentLevel);

		if (doFillData || filterData.Count > 0)
		{
			FillFriendsData();
		}
		else
		{
			// A level found in lstFetchedLevelNo is rendered as is; a level not found is requested
			// from DataBaseManager when AWS sync is on, and rendered directly otherwise.
			int index = Singleton<FacebookManager>.Instance.lstFetchedLevelNo.FindIndex(f => f == UserProfile.CurrentLevel);
			if (index < 0)
			{
				if (Constants.AWSSync)
				{
					Singleton<DataBaseManager>.Instance.GetUserFriendsLevelsScore(UserProfile.CurrentLevel);
				}
				else
				{
					FillFriendsData();
				}
					
			}
			else
			{
				FillFriendsData();
			}
		}
		

	}
	#endregion

	#region Facebook Data Display
	//*****************************************
	//********* Fill in Facebook Data *********

#region Facebook Friends Display 
	//*****************************************
	//********* Fill in Facebook Data *********

	private void FillFriendsData()
	{
		// Rows are built only while the list container is active, which UpdateFacebookData turns
		// on only when the user is online and logged in.
		if (FacebookFriendsListContainer.gameObject.activeSelf)
		{
			int rank = 1;
			// All scores for the current level, the player's own included, highest first; the rank
			// numbers follow this order.
			var sortedData = Singleton<FacebookManager>.Instance.lstFriendsLevelData.FindAll(f => f.LevelNo == UserProfile.CurrentLevel).OrderByDescending(data => data.LevelScore).ToList();

			
			// More than one entry builds a ranked list; one or zero entries fall through to a
			// single row followed by invite rows.
			if (sortedData.Count > 1)
			{
				//There is score for more then 1 person (me atleast)
				foreach (var data in sortedData)
				{
					Transform FacebookFriendsPanelClone = UnityEngine.Object.Instantiate<Transform>(FacebookFriendsPanelTemplate);
					FacebookFriendsPanelClone.SetParent(FacebookFriendsPanel, false);
					FacebookFriendsPanelClone.localScale = Vector3.one;
					FacebookFriendsPanelClone.gameObject.SetActive(true);

					//Set The Score DEtails

					//FB_Name - Get From Facebook Controller
					//FB_Image - Get From Facebook Controller
					//FB_Score - Get From DB

					int i = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == data.FB_Id && f.name.Length > 1);
					if (i > -1) //Check If this id is in FB Friend list else dont pass
					{
						string customName = string.Empty;
						// A friend's row uses the downloaded sprite, or hands the id to a
						// FacebookImageUpdator added to the image when no sprite has been
						// downloaded yet.
						if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].id != Singleton<FacebookManager>.Instance.MeId)
						{
							//Set Person Image
							if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].isImageDownloaded)
							{
								FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].sprite;
							}
							else
							{
								FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].id;
							}
						}
						else
						{
							//Set Your User Image
							if (UserProfile.instance.GetUserName() != "You")
							{
								customName = UserProfile.instance.GetUserName();
							}
							FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").GetComponent<Image>().sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == UserProfile.avatarId).avatarImage;



							// Unless OverwriteUserImage is nonzero, the player's Facebook picture
							// replaces the avatar just set.
							if (PlayerPrefs.GetInt("OverwriteUserImage", 0) == 0)
							{
								if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].isImageDownloaded)
								{									
									FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].sprite;
								}
								else
								{
									FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].id;
								}
							}
						}

						//Set Name
						string lName = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].name.Split(' ')[0];
											
						if (customName != string.Empty)
						{
							lName = customName;
						}

						if (lName.Length > 6)
						{
							lName = lName.Substring(0, 6) + "...";
						}

						FacebookFriendsPanelClone.Find("Text-name").GetComponent<Text>().text = lName;



						//Set Life
						if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].canSendLife && data.FB_Id != Singleton<FacebookManager>.Instance.MeId)
						{
							FacebookFriendsPanelClone.Find("Image-Life").gameObject.SetActive(false);
							FacebookFriendsPanelClone.Find("Image-Life").name = "LifeButton_" + i;
						}
						else if (data.FB_Id != Singleton<FacebookManager>.Instance.MeId)
						{
							FacebookFriendsPanelClone.Find("Image-Life-Disable").gameObject.SetActive(false);
						}

						//Set Score
						if (data.LevelScore > 0)
						{
							FacebookFriendsPanelClone.Find("Text-score").GetComponent<Text>().text = data.LevelScore.ToString();
						}
						else
						{
							FacebookFriendsPanelClone.Find("Text-score").GetComponent<Text>().text = "0";
						}

						//Show Crown
						FacebookFriendsPanelClone.Find("Image-Crown").gameObject.SetActive(false);

						// Only the first rendered row gets the crown, and rank counts rendered
						// rows only. Example: scores 900, 700 (not a friend) and 500 give ranks 1
						// and 2.
						if (rank == 1)
						{
							FacebookFriendsPanelClone.Find("Image-Crown").gameObject.SetActive(true);
						}

						FacebookFriendsPanelClone.Find("Text-rank").gameObject.SetActive(true);
						FacebookFriendsPanelClone.Find("Text-rank").GetComponent<Text>().text = rank.ToString();
						rank += 1;
						
					}
					else
					{
						GameObject.Destroy(FacebookFriendsPanelClone.gameObject); //Destroy clone if the id is not in the friend list
					}
				}
			}
			else
			{
				//This Code Runs When There is no Score for other People - Only My Score

				Transform FacebookFriendsPanelClone = UnityEngine.Object.Instantiate<Transform>(FacebookFriendsPanelTemplate);
				FacebookFriendsPanelClone.SetParent(FacebookFriendsPanel, false);
				FacebookFriendsPanelClone.localScale = Vector3.one;
				FacebookFriendsPanelClone.gameObject.SetActive(true);

				if (sortedData.Count > 0)
				{
					//Set Image
					int i = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == sortedData[0].FB_Id);
					if (i > -1)
					{
						if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].id != Singleton<FacebookManager>.Instance.MeId)
						{
							if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].isImageDownloaded)
							{
								FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].sprite;
							}
							else
							{
								FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].id;
							}
						}
						else
						{
							//Set Your User Image
							FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").GetComponent<Image>().sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == UserProfile.avatarId).avatarImage;



							if (PlayerPrefs.GetInt("OverwriteUserImage", 0) == 0)
							{
								if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].isImageDownloaded)
								{
									FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].sprite;
								}
								else
								{
									FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].id;
								}
							}
						}
						FacebookFriendsPanelClone.Find("Friend-image" + "/" + "Image-Profilepic").gameObject.SetActive(true);

						//Set Name

						string lName = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[i].name.Split(' ')[0];

						if (lName.Length > 6)
						{
							lName = lName.Substring(0, 6) + "...";
						}

						FacebookFriendsPanelClone.Find("Text-name").GetComponent<Text>().text = lName;

						//Set Score
						if (sortedData.Count > 0 && sortedData[0].LevelScore > 0)
						{
							FacebookFriendsPanelClone.Find("Text-score").GetComponent<Text>().text = sortedData[0].LevelScore.ToString();
						}
						else
						{
							FacebookFriendsPanelClone.Find("Text-score").GetComponent<Text>().text = "0";
						}
					}
				}
				else
				{
					// With no score entry at all, the row shows the localized "txtYou" text and
					// the local level score, or "0" when there is no level data.
					FacebookFriendsPanelClone.Find("Text-name").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txtYou");
					LevelData levelData = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel);
					FacebookFriendsPanelClone.Find("Text-score").GetComponent<Text>().text = levelData != null ? levelData.LevelScore.ToString() : "0";
				}

				FacebookFriendsPanelClone.Find("Image-Life").gameObject.SetActive(false);


				FacebookFriendsPanelClone.Find("Text-rank").gameObject.SetActive(true);
				// rank is still 1 on this path.
				FacebookFriendsPanelClone.Find("Text-rank").GetComponent<Text>().text = rank.ToString();


				//Show Invite UI

				if (Singleton<FacebookManager>.Instance.isInviteFriendAvaiable)
				{
					if (Singleton<FacebookManager>.Instance.lstInvitableFriendsData.Count > 0)
					{
						foreach (var data in Singleton<FacebookManager>.Instance.lstInvitableFriendsData)
						{
							Transform FacebookFriendsPanelCloneInvite = UnityEngine.Object.Instantiate<Transform>(FacebookFriendsPanelTemplate);
							FacebookFriendsPanelCloneInvite.SetParent(FacebookFriendsPanel, false);
							FacebookFriendsPanelCloneInvite.localScale = Vector3.one;
							FacebookFriendsPanelCloneInvite.gameObject.SetActive(true);

							//Set Name

							string lName = data.name.Split(' ')[0];

							if (lName.Length > 6)
							{
								lName = lName.Substring(0, 6) + "...";
							}

							FacebookFriendsPanelCloneInvite.Find("Text-Invite-name").GetComponent<Text>().text = lName;

							FacebookFriendsPanelCloneInvite.Find("Text-Invite-name").gameObject.SetActive(true);
							FacebookFriendsPanelCloneInvite.Find("invite-Friend-image").gameObject.SetActive(true);

							//Set Image
							int i = Singleton<FacebookManager>.Instance.lstInvitableFriendsData.FindIndex(f => f.id == data.id);
							if (i > -1)
							{
								if (data.isImageDownloaded)
								{
									FacebookFriendsPanelCloneInvite.Find("invite-Friend-image" + "/" + "Image-Profilepic").GetComponent<Image>().sprite = data.sprite;
								}
								else
								{
									FacebookFriendsPanelCloneInvite.Find("invite-Friend-image" + "/" + "Image-Profilepic").gameObject.AddComponent<FacebookImageUpdator>().Fb_Id = data.id;
								}
							}

							//Set Invite Button 
							FacebookFriendsPanelCloneInvite.Find("Image-Invite").gameObject.SetActive(true);
							FacebookFriendsPanelCloneInvite.Find("Image-Invite").name = "Invite_" + i;

							//OFF - Original Data
							FacebookFriendsPanelCloneInvite.Find("Image-Life").gameObject.SetActive(false);
							FacebookFriendsPanelCloneInvite.Find("Friend-image").gameObject.SetActive(false);
							FacebookFriendsPanelCloneInvite.Find("Text-name").gameObject.SetActive(false);
							FacebookFriendsPanelCloneInvite.Find("Text-score").gameObject.SetActive(false);
							FacebookFriendsPanelCloneInvite.Find("Image-Pink-icon").gameObject.SetActive(false);
							FacebookFriendsPanelCloneInvite.Find("Text-rank").gameObject.SetActive(false);
							FacebookFriendsPanelCloneInvite.Find("Image-Crown").gameObject.SetActive(false);
						}
					}
				}



			}
		}


		// Both panel and container are repositioned after every call, the container to a fixed y
		// of -2.
		FacebookFriendsPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		FacebookFriendsListContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -2);
	}

#endregion

#region Invitable Fiend Display

	public void OnInviteButtonPressed(Transform clickedButton)
	{
		if (InputController.canInput)
		{
			InputController.Instance.DisableInputForDelay(0.5f);
			Invoke("OnInviteClick", 0.5f);
		}
	}

	private void OnInviteClick()
	{
		// Only the offline case is handled: the error flag is set and the connection screen is
		// opened.
		if (!UserProfile.instance.isInternetAvailable())
		{
			PlayerPrefs.SetInt("FBConnectionError", 1);
			GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
		}
	}
	public void OnSmallInviteButtonClick(Transform clickedButton)
	{
		if (InputController.canInput)
		{
			InputController.Instance.DisableInputForDelay(0.5f);
			// Stored so the handler invoked after the delay knows which row was tapped.
			inviteButton = clickedButton;
			Invoke("OnSmallInviteClick", 0.5f);
		}
	}
	private void OnSmallInviteClick()
	{

		if (inviteButton != null)
		{
			if (!UserProfile.instance.isInternetAvailable())
			{			
				PlayerPrefs.SetInt("FBConnectionError", 1);
			
				GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
			}
			else
			{
				// The number after the underscore selects the recipient in
				// lstInvitableFriendsData. Example: "Invite_3" gives 3.
				int invitableFriendIndex = int.Parse(inviteButton.name.Split('_')[1]);

				string titile = "Invite Friends!";
				// Uses the first word of the player's Facebook name.
				string msg = Singleton<FacebookManager>.Instance.MeName.Split(' ')[0] + " has invited you to play " + Constants.GameName + "!";

				Singleton<FacebookManager>.Instance.SendAppRequest(titile, msg, "invite", Singleton<FacebookManager>.Instance.lstInvitableFriendsData[invitableFriendIndex].id
					, OnSuccessfulInvite);
			}
		}
	}


	private void OnSuccessfulInvite(bool isRequestSent, List<object> lstFriendIds)
	{
		if (isRequestSent)
		{
			// Cleared only on success; after a failed request the button reference stays set.
			inviteButton = null;
		}
	}
#endregion

#region Send Life Button Stuffs
	public void SendLifeButtonClicked(Transform clickedButton)
	{
		if (InputController.canInput)
		{
			InputController.Instance.DisableInputForDelay(0.5f);
			lifeButton = clickedButton;
			Invoke("OnSendLifeClick", 0.5f);
		}
	}

	private void OnSendLifeClick()
	{
		if (!UserProfile.instance.isInternetAvailable())
		{
			PlayerPrefs.SetInt("FBConnectionError", 1);
			GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
		}
		else
		{
			SendMessages();
		}
	}

	private void SendMessages()
	{
		if (lifeButton != null)
		{
			// The name suffix indexes lstPlayingFriendsData. Example: "LifeButton_4" gives 4.
			int index = int.Parse(lifeButton.name.Split('_')[1]);

			string fbId = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[index].id;


			string title = "Send Life!";
			// Uses the first word of the player's Facebook name, as the invite message does.
			string message = Singleton<FacebookManager>.Instance.MeName.Split(' ')[0] + " Sent You A Life In " + Constants.GameName + "!";



			Singleton<FacebookManager>.Instance.SendAppRequest(title, message, "send_life", fbId,
				OnSuccessfulMessageSent);
		}
	}

	private void OnSuccessfulMessageSent(bool isMessageSent, List<object> lstFriendIds)
	{
		if (isMessageSent)
		{
			// Hides the life button and its sibling Image-Life-Disable, so the row shows neither
			// after a send, then drops the reference.
			lifeButton.gameObject.SetActive(false);
			lifeButton.parent.Find("Image-Life-Disable").gameObject.SetActive(false);


			lifeButton = null;


		}
	}
	#endregion
#endregion
	//*****************************************
}
