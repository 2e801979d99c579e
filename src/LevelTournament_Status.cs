/*
 * Runs one tournament popup in three modes: start screen, rewards display, or completion screen.
 * OnEnable switches on completion mode by object name, shows the coin balance and hides
 * unavailable share buttons. Start then fills reward slots from the manager's current tournament
 * details. In completion mode it also grants rewards, flies icon copies into the slots and starts
 * coin and life animations counted in IsAnimationRunningCount; input comes back only when that
 * count is zero. OnDisable sends a finished player back to the episode screen, and the Facebook
 * and Twitter shares share isOtherShare so the second successful share closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class LevelTournament_Status : MonoBehaviour
{
	/// <summary>
	/// Played only on the start screen, never in completion or rewards display mode.
	/// </summary>
	[SerializeField]
	public AudioClip a_IntroSound;
	public Text Title_txt;
	/// <summary>
	/// OnEnable sets this to true for four known prefab names but never sets it back to false, so
	/// an inspector value of true also holds.
	/// </summary>
	public bool IsCompletePopup;
	public bool IsRewardsDisplayPopup;

	private bool isLoginClick;
	private bool isOtherShare;
	/// <summary>
	/// Start adds one for each coin or life animation it launches, and each animation removes one
	/// when it lands. Start waits for zero before it enables input again.
	/// </summary>
	private int IsAnimationRunningCount = 0;

	/// <summary>
	/// A slot is matched to a reward when the GameObject's name equals the reward's GameRewardType
	/// name, so renaming a slot hides that reward.
	/// </summary>
	public List<GameObject> PowerContainer = new List<GameObject> ();
	private List<RewardDetails> rewards = new List<RewardDetails> ();
	public Transform coinPaticle;

	public Transform rewardsContainer;
	private TournamentTypes CurrentActiveType;

	public AudioClip TournamentCompleteSound;
	public AudioClip CoinCollectSound;
	public AudioClip LifeCollectSound;

	public Sprite img_Coin;
	public Sprite img_Gems;
	public Transform LifeAnim;

	/// <summary>
	/// Both fields are set per coin reward in Start but read only after StartCoinAnimation's 2
	/// second delay, so they hold the values of the last coin reward in the list.
	/// </summary>
	private int CoinsToAdd;
	private int totalCoins;

	private IEnumerator Start ()
	{
		if(!IsCompletePopup){
			if(AudioManager.isSoundEnabled && !IsRewardsDisplayPopup)
				GameUIController.instance.GetComponent<AudioSource> ().PlayOneShot (a_IntroSound);
		}else{
			// Input stays off until every reward animation has finished, further down in this
			// method.
			Singleton<InputController>.Instance.DisableInput ();
			if(AudioManager.isSoundEnabled)
				GameUIController.instance.GetComponent<AudioSource> ().PlayOneShot (TournamentCompleteSound);

			if (IsCompletePopup) {
				PlayerPrefs.DeleteKey ("lastplayed_" + Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType);
			}
		}

		if (Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails != null) {
			rewards = Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.rewards;
			CurrentActiveType = Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType;

			// Shrinks the slots to fit: more than 6 rewards gives 0.7, 5 or 6 gives 0.78, and 4 or
			// fewer keep the current scale. The second loop picks the same values for the flying
			// copies.
			if (rewards.Count > 6) {
				rewardsContainer.transform.localScale = new Vector3 (0.7f,0.7f,0.7f);
			}
			else if (rewards.Count > 4) {
				rewardsContainer.transform.localScale = new Vector3 (0.78f,0.78f,0.78f);
			}

			for (int i = 0; i < rewards.Count; i++) {
				// Coin rewards are shown and granted only with internet; every other reward always
				// passes.
				if ((rewards [i].Id == GameRewardType.Coin && UserProfile.instance.isInternetAvailable ()) || rewards [i].Id != GameRewardType.Coin) {
					int index = PowerContainer.FindIndex (f => f.name == rewards [i].Id.ToString ());

					if (index > -1) {
						PowerContainer [index].SetActive (true);

						// Life rewards show localized text with "###" replaced by the value, for
						// example 3 gives txt_HoursLife with "3". Every other reward shows only
						// the number.
						if (PowerContainer [index].name == "InfiniteLife") {
							if (rewards [i].Value > 1) {
								PowerContainer [index].transform.Find ("Image/Text").GetComponent<Text> ().text = Singleton<LocaleManager>.Instance.GetTextFromID ("txt_HoursLife").Replace ("###", rewards [i].Value.ToString ());
							} else {
								PowerContainer [index].transform.Find ("Image/Text").GetComponent<Text> ().text = Singleton<LocaleManager>.Instance.GetTextFromID ("txt_2Hours").Replace ("###", rewards [i].Value.ToString ());
							}
						} else {
							PowerContainer [index].transform.Find ("Image/Text").gameObject.SetActive (true);
							PowerContainer [index].transform.Find ("Image/Text").GetComponent<Text> ().text = rewards [i].Value.ToString ();
						}

						// Moving each matched slot to the end orders the visible slots in reward
						// list order.
						PowerContainer [index].transform.SetAsLastSibling ();
					}

					if (IsCompletePopup) {
						if (rewards [i].Id == GameRewardType.Coin) {
							IsAnimationRunningCount++;
							totalCoins = UserProfile.CoinBalance;
							CoinsToAdd = rewards [i].Value;
							// The coroutine is started by name and waits 2 seconds itself, so the
							// coins fly after the icon copies below.
							StartCoroutine ("StartCoinAnimation", PowerContainer [index]);
						}

						if (rewards [i].Id == GameRewardType.InfiniteLife) {
							IsAnimationRunningCount++;
							StartCoroutine ("StartLifeAnimation", PowerContainer [index]);
						}

						// Infinite life is granted in StartLifeAnimation when its heart lands, not
						// here, so it isn't granted twice.
						if (rewards [i].Id != GameRewardType.InfiniteLife) {
							UserProfile.instance.UpdateCollectedRewards (rewards [i].Id, rewards [i].Value);
						}
					}
				}
			}

			List<GameObject> activeRewards = new List<GameObject> ();
			// Infinite life always goes last among the visible slots.
			if (rewardsContainer.Find ("InfiniteLife") != null && rewardsContainer.Find ("InfiniteLife").gameObject.activeSelf) {
				rewardsContainer.Find ("InfiniteLife").SetAsLastSibling ();
			}
			foreach (Transform item in rewardsContainer) {
				if (item.gameObject.activeSelf) {
					activeRewards.Add (item.gameObject);
				}
			}
			// Hides the "Image-plus" of the last active slot so nothing trails the final reward.
			if (activeRewards.Count > 0 && activeRewards [activeRewards.Count - 1] != null) {
				GameObject rewardOjb = activeRewards [activeRewards.Count - 1];
				if (rewardOjb != null && rewardOjb.transform.Find("Image-plus") != null) {
					rewardOjb.transform.Find("Image-plus").gameObject.SetActive(false);
				}
			}

			yield return new WaitForSeconds (0.5f);

			if (IsCompletePopup) {
				for (int i = 0; i < rewards.Count; i++) {
					int index = PowerContainer.FindIndex (f => f.name == rewards [i].Id.ToString ());

					if (index > -1) {
						Transform RewardObj = PowerContainer [index].transform;

						// A copy of the slot's image starts 0.5 units above the banner crown at
						// scale 0.6. Slerp_LevelTournament then moves it into the slot over 0.9
						// seconds, ending at the container's scale.
						GameObject Power = Instantiate (RewardObj.Find ("Image").gameObject);
						Power.transform.SetParent (rewardsContainer.transform.parent);
						Power.GetComponent<Image> ().enabled = true;
						Power.GetComponent<RectTransform> ().localScale = new Vector2 (0.6f, 0.6f);
						Power.GetComponent<RectTransform> ().position = new Vector2 (rewardsContainer.transform.parent.Find ("img-banner/crown").transform.position.x, rewardsContainer.transform.parent.Find ("img-banner/crown").transform.position.y + .5f);

						float RewardScale;

						if (rewards.Count > 6) {
							RewardScale = 0.7f;
						}
						else if (rewards.Count > 4) {
							RewardScale = 0.78f;
						} else {
							RewardScale = 1;
						}

						// The plus fades in after 1.1 seconds and the value text after 0.4
						// seconds, so both appear near the end of the 0.9 second flight.
						RewardObj.transform.Find ("Image-plus").GetComponent<Image> ().DOFade (1f, 0.1f).SetDelay (1.1f);
						RewardObj.transform.Find ("Image/Text").GetComponent<Text> ().DOFade (1f, 0.9f).SetDelay (0.4f);
						Power.gameObject.AddComponent<Slerp_LevelTournament> ().startAnimation (Power.transform.position, RewardObj.transform.Find ("Image").position, RewardObj.transform.Find ("Image").gameObject, 0.9f, RewardScale);

						// Spaces the flights 0.3 seconds apart, so 5 rewards take about 1.5
						// seconds to launch.
						yield return new WaitForSeconds (0.3f);
					}
				}

	            // Completion is stored and reported before the animations end, so closing early
	            // does not lose it.
	            PlayerPrefs.SetInt("LevelTournamentCompleted", 1);
	            Singleton<DataBaseManager>.Instance.UpdateLevelTournamentCompleteUser(PlayerPrefs.GetString("LevelTournamentId", "0"));
	            Singleton<LevelTournamentManager>.Instance.CheckForRepeatTournament();

				yield return new WaitForSeconds (.5f);

				// Wait Until Completion Of Animation
				yield return new WaitUntil (() => IsAnimationRunningCount == 0);

				Singleton<InputController>.Instance.EnableInput ();
			}
		}

		// Completion logs a user property and a completion screen; the start screen logs only a
		// start screen; the rewards display logs nothing.
		if (IsCompletePopup) {
			if (CurrentActiveType == TournamentTypes.Level_5) {
				FirebaseController.analytics.SetUserProperty (UserProperty.EventPlayers, UserPropertyType.Level_5.ToString ());
				FirebaseController.analytics.LogScreenName (ScreenName.level_5_complete.ToString ());
			} else if (CurrentActiveType == TournamentTypes.Level_10) {
				FirebaseController.analytics.SetUserProperty (UserProperty.EventPlayers, UserPropertyType.Level_10.ToString ());
				FirebaseController.analytics.LogScreenName (ScreenName.level_10_complete.ToString ());
			}
		} else {
			if (!IsRewardsDisplayPopup) {
				if (CurrentActiveType == TournamentTypes.Level_5) {
					FirebaseController.analytics.LogScreenName (ScreenName.level_5_start.ToString ());
				} else if (CurrentActiveType == TournamentTypes.Level_10) {
					FirebaseController.analytics.LogScreenName (ScreenName.level_10_start.ToString ());
				}
			}
		}
	}

	/// <summary>
	/// After 2 seconds, copies of the slot image fly 0.5 seconds each to the coin button, with 0.05
	/// seconds between launches. Each landing plays a particle and a sound and adds its own index
	/// to the label. For 250 coins, 10 coins fly and the label goes from totalCoins+1 to
	/// totalCoins+10, then jumps to the real balance.
	/// </summary>
	public IEnumerator StartCoinAnimation(GameObject coinObj) {

		yield return new WaitForSeconds(2.0f);

		if (coinObj != null) {

			Text cointxt = transform.Find ("btn-coins/Text-coins").GetComponent<Text>();

			// At most 10 coins fly whatever the amount: min(CoinsToAdd, 10).
			for (int i = 1; i <= ((CoinsToAdd > 10) ? 10 : CoinsToAdd); i++) {
				// Copied into a local so each OnComplete closure keeps its own count and not the
				// final loop value.
				int coinCount = i;
				GameObject coin = Instantiate (coinObj.transform.Find ("Image").gameObject);
				coin.GetComponent<Image> ().sprite = img_Coin;
				coin.transform.Find ("Text").gameObject.SetActive (false);

				coin.transform.SetParent (coinObj.transform.parent.parent);
				coin.transform.localScale = Vector3.one;
				coin.transform.position = coinObj.transform.Find ("Image").position;

				coin.transform.DOScale (new Vector3 (0.5f, 0.5f, 0.5f), 0.3f);
				coin.transform.DOMove (transform.transform.Find ("btn-coins/Image-coins").transform.position, 0.5f, false).OnComplete (() => {

					GameObject coinParticle = Instantiate (coinPaticle.gameObject);
					coinParticle.transform.SetParent (transform);
					coinParticle.transform.position = transform.transform.Find ("btn-coins/Image-coins").transform.position;
					coinParticle.gameObject.SetActive (true);

					// Keeps the label from ever passing the current balance.
					if (totalCoins + coinCount <= UserProfile.CoinBalance) {
						cointxt.text = (totalCoins + coinCount).ToString ();
					}

					if(AudioManager.isSoundEnabled)
						transform.transform.GetComponent<AudioSource> ().PlayOneShot (CoinCollectSound);

					Destroy (coin);

					// Every flight lasts the same time, so the coin launched last lands last and
					// closes this animation's count.
					if (coinCount == ((CoinsToAdd > 10) ? 10 : CoinsToAdd)) {
						IsAnimationRunningCount--;
					}
				});

				yield return new WaitForSeconds (0.05f);
			}

            // Waits for the last 0.5 second flight to land, then shows the real balance in place
            // of the partial count.
            yield return new WaitForSeconds (.5f);
            cointxt.text = UserProfile.CoinBalance.ToString();
		}
	}

	public void OnRematchPopupClose(){
	}

	/// <summary>
	/// After 2.15 seconds, a LifeAnim copy flies for 2 seconds from the reward text to the lives
	/// counter. On landing it shows "∞", grants the infinite life reward and removes one from the
	/// running count.
	/// </summary>
	private IEnumerator StartLifeAnimation(GameObject coinObj) {
		yield return new WaitForSeconds(2.15f);

		Text cointxt = transform.Find ("life-button-panel/btn-life/Image-heart/Text-LivesCount").GetComponent<Text>();

		GameObject coin = Instantiate (LifeAnim.gameObject);
		coin.transform.localScale = Vector3.one;
		coin.transform.position = coinObj.transform.Find ("Image/Text").position;
		coin.gameObject.SetActive (true);

		coin.transform.DOMove (cointxt.transform.position, 2f, false).SetEase(Ease.InOutSine).OnComplete (() => {

			GameObject coinParticle = Instantiate (coinPaticle.gameObject);
			coinParticle.transform.SetParent (transform);
			coinParticle.transform.position = cointxt.transform.position;
			coinParticle.gameObject.SetActive (true);

			cointxt.text = "∞";

			if(AudioManager.isSoundEnabled)
				transform.transform.GetComponent<AudioSource> ().PlayOneShot (LifeCollectSound);

			Destroy (coin);

			int index = rewards.FindIndex (o => o.Id == GameRewardType.InfiniteLife);
			if (index != -1) {
				UserProfile.instance.UpdateCollectedRewards (rewards [index].Id, rewards [index].Value);
			}

			IsAnimationRunningCount--;
		});
	}

	/// <summary>
	/// On the start screen this starts the tournament and shows loading; on the rewards display it
	/// only gives tap feedback.
	/// </summary>
	public void OnOkPressed(Transform clickedButton){
		if (InputController.canInput) {
			// Disabling Input
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);

			// Visual Feedback
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.Orange_type_1);

			if (!IsRewardsDisplayPopup) {
				StartTournament ();

				GameUIController.instance.ShowLoadingScreen (1f, false);
			}
		}
	}

	/// <summary>
	/// OnClose despawns the popup, which runs OnDisable. On the start screen OnDisable asks the
	/// episode screen to check for a tournament popup.
	/// </summary>
	private void StartTournament(){
        Singleton<LevelTournamentManager>.Instance.StartTournamentLevels();

        OnClose ();
		EpisodeScreenManager.instance.StartCoroutine ("StateManager");
	}

	/// <summary>
	/// Closing waits 0.3 seconds so the tap feedback can play.
	/// </summary>
	public void OnClosePressed(Transform clickedButton){
		if (InputController.canInput) {
			// Disabling Input
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);

			// Visual Feedback
			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.Orange_type_1);

			// Closing Popup
			Invoke ("OnClose", 0.3f);
		}
	}

	public void OnClose()
	{
        GameController.instance.DespawnUIScreen();
    }

	/// <summary>
	/// Unlike the other buttons, this one does not check InputController.canInput before closing.
	/// </summary>
	public void OnGreateButtonPress(Transform clickedButton){
		// Disabling Input
		Singleton<InputController>.Instance.DisableInputForDelay (0.5f);

		// Visual Feedback
		GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.Orange_type_1);

		// Closing Popup
		GameController.instance.DespawnUIScreen ();
	}

	/// <summary>
	/// Acts only on a login that this popup's share button started. It closes, then opens the share
	/// dialog after 1 second. The flag is cleared after every login result.
	/// </summary>
	private void OnLoginCompleted (bool isSuccess)
	{
		if (isLoginClick && isSuccess)
		{
			OnClose ();
			Invoke ("ShareDialogCalled", 1f);
		}

		isLoginClick = false;
	}

	public void OnshareButtonPressed(Button clickedButton){
		if (InputController.canInput) {

			GameUIController.instance.OnButtonTap (clickedButton, GameUIController.ButtonType.close_button);
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			Invoke ("OnshareButton", 0.5f);
		}
	}

	/// <summary>
	/// Without internet it shows the no-internet screen. A logged-in user shares right away;
	/// otherwise the flag is set so OnLoginCompleted can share after Facebook connects.
	/// </summary>
	private void OnshareButton()
	{
		if (!UserProfile.instance.isInternetAvailable()) {
			GameController.instance.SpawnUIScreen ("NoInternetAvailable", false, 1.75f);
		}
		else if(Singleton<FacebookManager>.Instance.isUserLoggedIn())
		ShareDialogCalled ();
		else {
			isLoginClick = true;
			GameController.instance.SpawnUIScreen ("FacebookConnection", false, 1.75f);
		}
	}
	private GameObject TW_Share;
	private GameObject FB_Share;
	private void OnEnable ()
	{
		if (transform.name == "LevelTournament_5_Complete(Clone)" || transform.name == "LevelTournament_5_Complete"
			|| transform.name == "LevelTournament_10_Complete" || transform.name == "LevelTournament_10_Complete(Clone)") {
			IsCompletePopup = true;
		}
		else {
			// Here rather than in Start, so the start screen shown again (a rematch in the same session) counts as shown.
			PlayerPrefs.SetInt ("LevelTournamentPopup", 1);
		}

		// Showing Coin Balance On Tournament Toolbar
		if (IsCompletePopup) {
			Text cointxt = transform.Find ("btn-coins/Text-coins").GetComponent<Text>();
            cointxt.text = UserProfile.CoinBalance.ToString();
        }

		// Subscribed here and removed in OnDisable, so a hidden popup gets no login events.
		FacebookManager.OnLoginCompleted += OnLoginCompleted;

		if(IsCompletePopup){
			TW_Share = transform.Find("Main-Content/Bottom-Panel/btn-TW-share").gameObject;
			FB_Share = transform.Find("Main-Content/Bottom-Panel/btn-share").gameObject;
			// Without Facebook both share buttons are hidden. With Facebook but no Twitter only
			// Twitter is hidden, and isOtherShare is set so one Facebook share closes the popup.
			if(Constants.isFacebookAvaiable)
			{ 
				if(!Singleton<FacebookManager>.Instance.isTwitterAvaiable)
				{
					TW_Share.SetActive(false);
					isOtherShare = true;
				}
			}else{
				TW_Share.SetActive(false);
				FB_Share.SetActive(false);
			}
		}
	}
		

	/// <summary>
	/// After completion this shows loading and resets the episode number to 0. It restarts the
	/// episode state machine, sets the current level to the last unlocked one and pops a Boost
	/// screen if one is on top.
	/// </summary>
	private void OnDisable ()
	{
        FacebookManager.OnLoginCompleted -= OnLoginCompleted;

        if (IsCompletePopup && EpisodeScreenManager.instance != null) {
			// Showing Loading Screen
			GameUIController.instance.ShowLoadingScreen (1.5f, false);

			EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber=0;
			EpisodeScreenManager.instance.StartCoroutine ("StateManager");
			UserProfile.SetCurrentLevel (UserProfile.LastUnlokedLevel);

            if (GameController.instance.PeekScreen() != null)
            {
                if (GameController.instance.PeekScreen().name == "LevelTournament_5_Boost" || GameController.instance.PeekScreen().name == "LevelTournament_10_Boost")
                {
					GameController.instance.PopScreeen();
				}
			}
		}

		if(!IsCompletePopup && !IsRewardsDisplayPopup){
			EpisodeScreenManager.instance.CheckForTournamentPopup ();
		}
	}

    /// <summary>
    /// Random.Range with ints leaves out the upper bound, so the banner number is 1 to 10. The
    /// title depends on the tournament type.
    /// </summary>
    void ShareDialogCalled()
    {
		if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
		{
			int rVal = Random.Range(1, 11);
			string imgPlath = (Singleton<FacebookManager> .Instance.FBBanner_Path + "banner_" + rVal + ".jpg");

			string shareText = CurrentActiveType == TournamentTypes.Level_5 ? "Puzzle Palace" : "Treasure Trail";

			Singleton<FacebookManager>.Instance.ShareMessage(shareText, "I got some awesome prizes for completing the latest special event in " + Constants.GameName + ". Want some rewards of your own? Come join me!", Singleton<FacebookManager>.Instance.FBStoreLink, imgPlath, OnShareCompleted);
		}
	}
	/// <summary>
	/// The first successful share hides the Facebook button and sets isOtherShare; a success after
	/// the other share has finished, or after Twitter was found missing, closes the popup.
	/// </summary>
	void OnShareCompleted(bool isDone)
	{
		if (isDone)
		{
			if (isOtherShare){
				OnClose();
			}

			isOtherShare = true;
			FB_Share.SetActive(false);
		}
	}

	public void OnTwShareClick(GameObject button)
	{
		if (InputController.canInput)
		{
			// Disabling Input
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button.transform, GameUIController.ButtonType.Orange_type_1);
			Invoke("TwShare", 0.5f);
		}
	}

	/// <summary>
	/// Twitter login needs internet; the post dialog opens only if the login succeeds.
	/// </summary>
	void TwShare()
	{
		if (UserProfile.instance.isInternetAvailable()){
			Singleton<FacebookManager>.Instance.twitterInstance.Login(onTwitterLoginSuccessfully);
		}
		else
			GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
	}

	void onTwitterLoginSuccessfully (bool isResult, TwitterKit.Unity.TwitterSession twsession)
	{
		if(isResult){
			OnSuccessfullyTwittwePost (twsession);
		}
	}

	/// <summary>
	/// Posts the localized event text plus the store link, with the same isOtherShare handling as
	/// the Facebook share.
	/// </summary>
	void OnSuccessfullyTwittwePost(TwitterKit.Unity.TwitterSession twSession)
	{
		string shareTxt = "txtTwEvent";
		string msg = Singleton<LocaleManager>.Instance.GetTextFromID (shareTxt) + string.Empty;
		Singleton<FacebookManager>.Instance.twitterInstance.PostDialog (msg + " "
			+ Singleton<FacebookManager>.Instance.TWStoreLink, twSession, isShare => {
				if (isShare)
				{
					if (isOtherShare){
						OnClose();
					}
					
					isOtherShare = true;
					TW_Share.SetActive(false);
				}
			});

	}
}
