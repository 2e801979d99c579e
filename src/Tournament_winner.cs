/*
 * Shows the tournament reward screen. On start it reads the player's rank and total score from
 * TournamentController and claims the reward from the server. Only a successful claim plays the
 * RewardScreenOpen animation and credits the rank's rewards. The rewards for each rank come from
 * the inspector-set Tournament_Reward list, matched by Rank. The screen also offers Facebook and
 * Twitter sharing, where isOtherShare records that one share route is done or hidden, so finishing
 * the remaining one closes the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
using DG.Tweening;

/// <summary>
/// Inspector-editable reward set for one rank, where each Rewards entry pairs a PowerId with a
/// Count; when several entries share a Rank, List.Find returns the first.
/// </summary>
[Serializable]
public class TournamentRewardDetails
{
	public int Rank = 0;
	[SerializeField]
	public List<Rewards> RewardList = new List<Rewards> ();

	public TournamentRewardDetails (int _Rank, List<Rewards> _RewardList)
	{
		Rank = _Rank;
		RewardList = _RewardList;
	}

	[Serializable]
	public class Rewards
	{
		public int PowerId = 0;
		public int Count = 0;
	}
}

public class Tournament_winner : MonoBehaviour
{
	/// <summary>
	/// A CurrentRank of 0 skips both the reward display and the granting, and blastCount is only
	/// ever shown as text.
	/// </summary>
	private int CurrentRank = 0, blastCount = 0;
	public Transform ObjectsContainer, Content;
	public GameObject loadingBar;
	private GameObject TW_Share, FB_Share;
	/// <summary>
	/// isLoginClick marks that a share tap started a Facebook login, and isOtherShare becomes true
	/// once one share route has finished or been hidden.
	/// </summary>
	bool isLoginClick, isOtherShare;

	[SerializeField]
	private Sprite Gold;
	[SerializeField]
	private Sprite Silver, Bronze;
	[SerializeField]
	private AudioClip MedalAppear, GiftBoxOpen, PowerSet;
	[SerializeField]
	public List<TournamentRewardDetails> Tournament_Reward = new List<TournamentRewardDetails> ();
	private IEnumerator Start ()
	{
		FirebaseController.analytics.LogScreenName (ScreenName.star_tournament_rewards.ToString ());

		Singleton<InputController>.Instance.DisableInputForDelay (1f);

		if (AudioManager.isSoundEnabled) {
			GetComponent<AudioSource> ().Play ();
		}

		CurrentRank = Singleton<TournamentController>.Instance.UserRank;

		blastCount = Singleton<TournamentController>.Instance.TournamentTotalScore;

    // Ranks 1 and 2 shrink the reward row to 0.7 and 0.8 scale, and every other rank keeps the
    // prefab scale.
    if (CurrentRank == 1) {
			ObjectsContainer.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
		} else if (CurrentRank == 2) {
			ObjectsContainer.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
		}

		// Claims as soon as the screen opens, without waiting for OnClaimPressed.
		OnClaim ();
		yield return new WaitForSeconds (1f);
	}

	/// <summary>
	/// Input stays off for the whole animation and comes back only after the final 0.9 s wait.
	/// Ranks 1–3 get the medal badge in gold, silver or bronze, while rank 4 and up get the badge-4
	/// banner instead.
	/// </summary>
	IEnumerator RewardScreenOpen ()
	{
		Singleton<InputController>.Instance.DisableInput ();
		yield return new WaitForSeconds (0f);
		if (CurrentRank != 0) {
			TournamentRewardDetails data = Tournament_Reward.Find (o => o.Rank == CurrentRank);
			if (data != null) {
				if (CurrentRank < 4) {
					Content.Find ("img-banner/badge").gameObject.SetActive (true);
					if (CurrentRank == 1) {
						Content.Find ("img-banner/badge/medal").GetComponent<Image> ().sprite = Gold;
						Content.Find ("img-banner/badge/Text").GetComponent<Text> ().text = "1";
					} else if (CurrentRank == 2) {
						Content.Find ("img-banner/badge/medal").GetComponent<Image> ().sprite = Silver;
						Content.Find ("img-banner/badge/Text").GetComponent<Text> ().text = "2";
					} else {
						Content.Find ("img-banner/badge/medal").GetComponent<Image> ().sprite = Bronze;
						Content.Find ("img-banner/badge/Text").GetComponent<Text> ().text = "3";
					}

				} else {
					Content.Find ("img-banner/badge-4").gameObject.SetActive (true);
				}
				if (CurrentRank == 1) {
					ObjectsContainer.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
				} else if (CurrentRank == 2) {
					ObjectsContainer.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
				}
				// Each slot named "Reward-" plus its PowerId must exist under ObjectsContainer,
				// and every slot is switched on before the sounds start.
				foreach (TournamentRewardDetails.Rewards rewardData in data.RewardList) {
					Transform RewardObj = ObjectsContainer.Find ("Reward-" + rewardData.PowerId);
					RewardObj.gameObject.SetActive (true);
				}

				// Medal ranks play the medal sound, then the power sound 0.7 s later (0.3 + 0.4).
				// Rank 4 and up play the gift box sound after 0.5 s and the power sound 2 s after
				// the start (1.6 + 0.4).
				if (CurrentRank < 4) {
					StartCoroutine (PlayAudio (MedalAppear));
					yield return new WaitForSeconds (0.3f);
					StartCoroutine (PlayAudio (PowerSet, 0.4f));
				} else {
					StartCoroutine (PlayAudio (GiftBoxOpen, 0.5f));
					yield return new WaitForSeconds (1.6f);
					StartCoroutine (PlayAudio (PowerSet, 0.4f));
				}


				foreach (TournamentRewardDetails.Rewards rewardData in data.RewardList) {
					Transform RewardObj = ObjectsContainer.Find ("Reward-" + rewardData.PowerId);

					// Each reward gets a clone of its slot's power image, parented next to
					// ObjectsContainer and placed 1 unit above the badge. The clone is shrunk to
					// half scale, drawn at 40% alpha behind its siblings, and then moved to the
					// slot over 0.9 s by Slerp_OnFireTournament.
					GameObject Power = Instantiate (RewardObj.transform.Find ("power_bg/img-power").gameObject);
					Power.transform.SetParent (ObjectsContainer.transform.parent);

					if (CurrentRank < 4) {
						Power.transform.position = new Vector2 (Content.Find ("img-banner/badge").transform.position.x, Content.Find ("img-banner/badge").transform.position.y + 1f);
					} else {
						Power.transform.position = new Vector2 (Content.Find ("img-banner/badge").transform.position.x, Content.Find ("img-banner/badge-4").transform.position.y + 1f);
					}
					Power.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
					Power.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 0.4f);
					Power.transform.SetAsFirstSibling ();


					RewardObj.gameObject.SetActive (true);

					// Power id 20 shows a duration that ignores Count for ranks 2–3 ("45m") and
					// 4–6 ("30m"). Other ranks show Count with "h", so Count 2 gives "2h", which
					// matches the timer lengths granted in OnClaim.
					if (rewardData.PowerId == 20) {
						if (CurrentRank >= 2 && CurrentRank <= 3) {
							RewardObj.Find ("power_bg/img-power/text").GetComponent<Text> ().text = "45" + "m";
						} else if (CurrentRank >= 4 && CurrentRank <= 6) {
							RewardObj.Find ("power_bg/img-power/text").GetComponent<Text> ().text = "30" + "m";
						} else {
							RewardObj.Find ("power_bg/img-power/text").GetComponent<Text> ().text = rewardData.Count + "h";
						}
					} else {
						RewardObj.Find ("icon/text").GetComponent<Text> ().text = rewardData.Count.ToString ();
					}

					Power.gameObject.SetActive (true);

					RewardObj.transform.Find ("power_bg").GetComponent<Image> ().DOFade (1, 0.9f).SetDelay (0.3f);

					Power.gameObject.AddComponent<Slerp_OnFireTournament> ().startAnimation (Power.transform.position, RewardObj.transform.position, RewardObj.transform.Find ("power_bg/img-power").gameObject, 0.9f, CurrentRank);

					// For rank 4 and up, the clone gets its own Canvas with sorting order 5 so it
					// draws above its surrounding UI.
					if (CurrentRank >= 4) {
						Power.AddComponent<Canvas> ();
						Power.GetComponent<Canvas> ().overrideSorting = true;
						Power.GetComponent<Canvas> ().sortingOrder = 5;
					}

					// Staggers the rewards 0.15 s apart, so three rewards take 0.45 s before the
					// final wait.
					yield return new WaitForSeconds (0.15f);
				}
			}
			Content.Find ("img-banner/reward-panel/txt-blastCount").GetComponent<Text> ().text = blastCount.ToString ();
		}
		yield return new WaitForSeconds (0.9f);
		Singleton<InputController>.Instance.EnableInput ();
	}

	#region Public Functions

	public void OnClosePressed (Transform clickedButton)
	{
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.close_button);
			OnClose ();
		}
	}

	public void OnClaimPressed (Button clickedButton)
	{
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.close_button);
			// The claim runs 0.5 s after the tap, the same length as the input lock.
			Invoke ("OnClaim", 0.5f);
		}
	}

	private void ShowLoading ()
	{
		// The loading bar is shown only if one is assigned, and a 15 s invoke hides it again if
		// the server callback never arrives.
		if (loadingBar != null) {
			Invoke ("FinishLoading", 15.0f);
			loadingBar.gameObject.SetActive (true);
		}
	}

	private void FinishLoading ()
	{
		if (loadingBar != null) {
			loadingBar.gameObject.SetActive (false);
			// Cancels the pending 15 s timeout so it does not fire after the callback has already
			// hidden the bar.
			CancelInvoke ("FinishLoading");
		}
	}

	#endregion

	#region Private Functions
	/// <summary>
	/// upload to database
	/// claim reward
	/// reward screen opens
	/// </summary>
	private void OnClaim ()
	{
		// When offline, nothing is claimed, and input is re-enabled so the NoInternetAvailable
		// screen can be used.
		if (!UserProfile.instance.isInternetAvailable ()) {			
			Singleton<InputController>.Instance.EnableInput ();
			GameController.instance.SpawnUIScreen ("NoInternetAvailable");
		} else {
			ShowLoading ();
			// The callback runs when the server answers and hides the loading bar whatever the
			// outcome.
			Singleton<TournamentController>.Instance.CallClaim (delegate ( DataBaseManager.RequestStatus obj) {
				FinishLoading ();
				if (obj == DataBaseManager.RequestStatus.Success) {
					// The animation starts before the rewards are credited. Any status other than
					// Success grants nothing and shows NoInternetAvailable instead.
					StartCoroutine ("RewardScreenOpen");
					if (CurrentRank != 0) {
						TournamentRewardDetails data = Tournament_Reward.Find (o => o.Rank == CurrentRank);
						if (data != null) {
							foreach (TournamentRewardDetails.Rewards rewardData in data.RewardList) {
								// PowerId 99 adds Count coins. PowerId 20 starts the infinite
								// timer with Count × 45 × 60 for ranks 2–3, Count × 30 × 60 for
								// ranks 4–6 and Count × 60 × 60 otherwise, so rank 5 with Count 2
								// passes 3600. Any other id adds Count to that power's stored
								// count.
								if (rewardData.PowerId != 20 && rewardData.PowerId != 99) {
									UserProfile.instance.SetPowerCount (rewardData.PowerId, UserProfile.instance.GetPowerCount (rewardData.PowerId) + rewardData.Count);
								} else if (rewardData.PowerId == 99) {   // add coins to Users account
									UserProfile.AddCoins (rewardData.Count, false, "Free");
								} else if (CurrentRank >= 4 & CurrentRank <= 6) {
									Singleton<LifeController>.Instance.StartInfiniteTimer (rewardData.Count * 30 * 60);
								} else if (CurrentRank >= 2 & CurrentRank <= 3) {
									Singleton<LifeController>.Instance.StartInfiniteTimer (rewardData.Count * 45 * 60);
								} else {
									Singleton<LifeController>.Instance.StartInfiniteTimer (rewardData.Count * 60 * 60);
								}
							}
						}
					}
				} else {
					GameController.instance.SpawnUIScreen ("NoInternetAvailable");
				}
			});
		}
	}


	/// <summary>
	/// The sound setting is checked after the delay, so the clip plays only if sound is still on
	/// when the wait ends.
	/// </summary>
	IEnumerator PlayAudio (AudioClip clip, float delay = 0f)
	{
		yield return new WaitForSeconds (delay);
		if (AudioManager.isSoundEnabled) {
			GameUIController.instance.GetComponent<AudioSource> ().PlayOneShot (clip);
		}
	}

	/// <summary>
	/// reward screen closed
	/// leaderboard opens
	/// </summary>
	private void OnClose ()
	{
		// When the screen from PeekScreen is FacebookConnection, it despawns once now and once
		// more 0.6 s later through OnCloseAgain, and otherwise only once.
		GameObject peekScreen = GameController.instance.PeekScreen ();
		if (peekScreen != null && peekScreen.name.Equals ("FacebookConnection")) {
			GameController.instance.DespawnUIScreen (true);
			this.Invoke ("OnCloseAgain", 0.6f);
		} else {
			GameController.instance.DespawnUIScreen (true);
		}
	}

	void OnCloseAgain ()
	{
		GameController.instance.DespawnUIScreen (true);

	}

	void OnEnable ()
	{
		// Subscribed here and removed in OnDisable, so a disabled screen never receives login
		// results.
		FacebookManager.OnLoginCompleted += OnLoginCompleted;

		TW_Share = transform.Find ("Main-Content/Bottom-Panel/btn-TW-share").gameObject;
		FB_Share = transform.Find ("Main-Content/Bottom-Panel/btn-share").gameObject;

		// Without Facebook, both share buttons are hidden. With Facebook but no Twitter, only
		// Twitter is hidden and isOtherShare starts true, so a single Facebook share closes the
		// screen.
		if (Constants.isFacebookAvaiable) {
			if (!Singleton<FacebookManager>.Instance.isTwitterAvaiable) {
				TW_Share.SetActive (false);
				isOtherShare = true;
			}
		} else {
			TW_Share.SetActive (false);
			FB_Share.SetActive (false);
		}
	}

	void OnDisable ()
	{
		FacebookManager.OnLoginCompleted -= OnLoginCompleted;

		if (EpisodeScreenManager.instance != null) {
			// Runs on every disable, including the despawn from OnClose, to let the episode screen
			// decide on its next tournament popup.
			EpisodeScreenManager.instance.CheckForTournamentPopup ();
		}
	}

	void OnLoginCompleted (bool isSuccess)
	{
		// Only a login started by OnshareButton opens the share dialog, 1 s later, and the flag is
		// cleared after any login result.
		if (isLoginClick && isSuccess) {
			Invoke ("ShareDialogCalled", 1f);
		}
		isLoginClick = false;
	}

	public void OnshareButtonPressed (Button clickedButton)
	{
		if (InputController.canInput) {

			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.close_button);
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			Invoke ("OnshareButton", 0.5f);
		}
	}

	void OnshareButton ()
	{		
		if (!UserProfile.instance.isInternetAvailable ()) {			
			GameController.instance.SpawnUIScreen ("NoInternetAvailable");
			return;
		}

		if (Singleton<FacebookManager>.Instance.isUserLoggedIn ()) {
			ShareDialogCalled ();
		} else {
			// Flags that this login came from the share button, so OnLoginCompleted continues to
			// the dialog once the connection screen succeeds.
			isLoginClick = true;
			GameController.instance.SpawnUIScreen ("FacebookConnection");
		}
	}

	void ShareDialogCalled ()
	{
		if (Singleton<FacebookManager>.Instance.isUserLoggedIn ()) {
			// Range with int bounds excludes the upper bound, so the index is 1–10, for example
			// "banner_7.jpg" appended to FBBanner_Path.
			int random = UnityEngine.Random.Range (1, 11);
			string link = Singleton<FacebookManager>.Instance.FBBanner_Path + "banner_" + random + ".jpg";
			string title = Singleton<LocaleManager>.Instance.GetTextFromID ("txtRewardFbTitle");
			string message = Singleton<LocaleManager>.Instance.GetTextFromID ("txtSTR_RewardFbMsg");

			Singleton<FacebookManager>.Instance.ShareMessage (title, message, Singleton<FacebookManager>.Instance.FBStoreLink, link, OnShareCompleted);
		}
	}

	void OnShareCompleted (bool isDone)
	{
		// The first completed share hides its button and sets isOtherShare, and a later completed
		// share on the other network closes the screen.
		if (isDone) {
			if (isOtherShare) {
				OnClose ();
			}
			isOtherShare = true;
			FB_Share.SetActive (false);
		}
	}

	public void OnTwShareClick (Transform button)
	{
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (button, GameUIController.ButtonType.close_button);
			Invoke ("TwShare", 0.5f);
		}
	}

	void TwShare ()
	{
		if (UserProfile.instance.isInternetAvailable ()) {
			// The post dialog opens only when the Twitter login callback reports success.
			Singleton<FacebookManager>.Instance.twitterInstance.Login (onTwitterLoginSuccessfully);
		} else {
			GameController.instance.SpawnUIScreen ("NoInternetAvailable");
		}
	}

	void onTwitterLoginSuccessfully (bool isResult, TwitterKit.Unity.TwitterSession twsession)
	{
		if (isResult) {
			OnSuccessfullyTwittwePost (twsession);
		}
	}

	void OnSuccessfullyTwittwePost (TwitterKit.Unity.TwitterSession twsession)
	{
		string twMessage = "txtSTR_RewardTwMsg";
		// The posted text is the localized message, a space, then TWStoreLink, and a completed
		// post is handled the same way as a Facebook share.
		var message = Singleton<LocaleManager>.Instance.GetTextFromID (twMessage) + string.Empty;
		Singleton<FacebookManager>.Instance.twitterInstance.PostDialog (message + " " + Singleton<FacebookManager>.Instance.TWStoreLink, twsession, delegate (bool isShare) {
			if (isShare) {
				if (isOtherShare) {
					OnClose ();
				}
				isOtherShare = true;
				TW_Share.SetActive (false);
			}
		});
	}
	#endregion
}
