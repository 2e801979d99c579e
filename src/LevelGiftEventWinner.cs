/*
 * Shows a level gift reward screen. OnEnable reads the completed-level reward details, reveals the
 * matching power icons, claims the gift, and starts RewardAnim. RewardAnim opens the gift box that
 * matches the gift type and flies a clone of each reward out to its icon. Each reward's value is
 * carried on its icon's tag from OnEnable to RewardAnim. The Facebook and Twitter share paths
 * share isOtherShare: the first share only hides its own button, and the second share closes the
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
using UnityEngine.Purchasing;

public class LevelGiftEventWinner : MonoBehaviour, INavigationController
{
	public List<GameObject> PowerContainer = new List<GameObject>();

	/// <summary>
	/// Icons picked for the current gift, in the order they were found. RewardAnim shuffles them
	/// before animating.
	/// </summary>
	List<GameObject> RewardPowers = new List<GameObject>();
	public GameObject Giftbox_1 ,Giftbox_2,Giftbox_3;
	bool isClaimed = false;
	[SerializeField]
	GameObject PowerMainObject;
	GameObject TW_Share;
	GameObject FB_Share;
	bool isLoginClick;
	bool isOtherShare;
	/// <summary>
	/// 1, 2 or 3 for Bronze, Silver or any other gift type. RewardAnim sets it, and it picks the
	/// Twitter message and the Infinite Life label.
	/// </summary>
	int levelGift = 1;
	private LevelGiftEventRewards levelGiftDetails;

	[SerializeField]
	AudioClip BoxVibrateSound;

	private void OnEnable()
	{
		// If the details are null there is nothing to show, and the else branch despawns the
		// screen.
		levelGiftDetails = Singleton<LevelGiftEventController>.Instance.GetCompletedLevelRewardDetails(string.Empty);
		if (levelGiftDetails != null)
		{
			foreach (var rewardsData in levelGiftDetails.Rewards)
			{
				// Icons are matched by GameObject name against the reward Id. A reward with no
				// icon of that name is skipped.
				int index = PowerContainer.FindIndex(f => f.name == rewardsData.Id.ToString());
				if (index > -1)
				{
					PowerContainer[index].SetActive(true);
					RewardPowers.Add(PowerContainer[index]);
					// The tag holds the reward amount as text, so RewardAnim can read it back when
					// it labels the flying clone.
					RewardPowers[RewardPowers.Count-1].tag = rewardsData.Value.ToString();
					if (PowerContainer[index].name == "InfiniteLife")
					{
						if(levelGiftDetails.GiftType == LevelGiftEventController.GiftboxType.Bronze)
						{
							// Bronze Infinite Life always reads "30m" whatever its value. Other
							// types show the value in hours, for example 2 gives "2h".
							PowerContainer[index].transform.Find("Image/Text").GetComponent<Text>().text = "30m";
						}
						else
						{
							PowerContainer[index].transform.Find("Image/Text").GetComponent<Text>().text = rewardsData.Value + "h";
						}
						// The icon's text and images are hidden here so the icon looks empty until
						// RewardAnim's clone arrives.
						PowerContainer[index].transform.Find("Image/Text").gameObject.SetActive(false);
						PowerContainer[index].transform.Find("Image/Img_Infinite").gameObject.SetActive(false);
						PowerContainer[index].transform.GetChild(0).GetComponent<Image>().enabled = false;
                    }
                    else
					{
						PowerContainer[index].transform.Find("Image/Text").GetComponent<Text>().text = rewardsData.Value.ToString();
						PowerContainer[index].transform.GetChild(0).GetComponent<Image>().enabled = false;
						PowerContainer[index].transform.GetChild(1).GetComponent<Image>().enabled = false;
					}
				}
			}

			// The gift is claimed as soon as the screen opens with valid details. From then on
			// OnBackButton returns true.
			isClaimed = true;
			Singleton<LevelGiftEventController>.Instance.ClaimLevelGift();
		}
		else
		{
			OnClose();
		}



		// OnDisable removes this handler, so the subscription only lasts while the screen is
		// enabled.
		FacebookManager.OnLoginCompleted += OnLoginCompleted;

		TW_Share = transform.Find("Main-Content/Bottom-Panel/btn-TW-share").gameObject;
		FB_Share = transform.Find("Main-Content/Bottom-Panel/btn-share").gameObject;

		if (Constants.isFacebookAvaiable)
		{
			if (TW_Share.transform.Find("container/img-coin") != null)
			{
				TW_Share.transform.Find("container/img-coin").gameObject.SetActive(false);
			}

			// With Facebook available but Twitter not, isOtherShare starts true. A single Facebook
			// share then closes the screen.
			if (!Singleton<FacebookManager>.Instance.isTwitterAvaiable)
			{
				TW_Share.SetActive(false);
				isOtherShare = true;
			}
		}
		else
		{
			TW_Share.SetActive(false);
			FB_Share.SetActive(false);
		}

		StartCoroutine(RewardAnim());
		FirebaseController.analytics.SetUserProperty(UserProperty.EventPlayers, UserPropertyType.Gift.ToString());
		FirebaseController.analytics.LogScreenName(ScreenName.gift_tournament_rewards.ToString());
	}

	IEnumerator RewardAnim()
	{
		if (levelGiftDetails != null)
		{
			// The delays of 1.5 s before the box and 1.75 s before the rewards give the box time
			// to appear and play its vibrate sound.
			yield return new WaitForSeconds(1.5f);
			if (levelGiftDetails.GiftType == LevelGiftEventController.GiftboxType.Bronze)
			{
				levelGift = 1;
				Giftbox_1.SetActive(true);
			}
			else if (levelGiftDetails.GiftType == LevelGiftEventController.GiftboxType.Silver)
			{
				levelGift = 2;
				Giftbox_2.SetActive(true);
			}
			else
			{
				levelGift = 3;
				Giftbox_3.SetActive(true);
			}
			if (AudioManager.isSoundEnabled)
				GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(BoxVibrateSound);

			yield return new WaitForSeconds(1.75f);

			ShuffleGenericList(RewardPowers);
			foreach (GameObject O in RewardPowers)
			{
				// Each clone is made from the icon, parented beside PowerMainObject, and started
				// at Giftbox_1's "particlse" child at half scale and 40% alpha. Slerp_GiftBoxAnim
				// then moves it to the original icon's position over 0.9 s.
				Transform Power = Instantiate(O.transform);
				Power.Find("Image").GetComponent<Image>().enabled = true;
				Power.gameObject.SetActive(false);
				Power.SetParent(PowerMainObject.transform.parent);
				Power.GetComponent<RectTransform>().position = Giftbox_1.transform.Find("particlse").position;
				Power.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				Power.Find("Image").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.4f);
				if (Power.name == "InfiniteLife")
				{
					if (levelGift == 1)
					{
						Power.transform.Find("Image/Text").GetComponent<Text>().text = "30m";
						
                    }
                    else 
					{ 
						Power.transform.Find("Image/Text").GetComponent<Text>().text = O.tag + "h";
					}
				}
				else
				{
					Power.transform.Find("Image/Text").GetComponent<Text>().text = O.tag + "";
				}
				Power.gameObject.SetActive(true);
				Power.gameObject.AddComponent<Slerp_GiftBoxAnim>();
				Power.gameObject.GetComponent<Slerp_GiftBoxAnim>().startAnimation(Power.position, O.transform.position, O, 0.9f, levelGift);
				// Clones start 0.1 s apart, so the rewards leave the box one after another.
				yield return new WaitForSeconds(0.1f);
			}
		}
	}

	/// <summary>
	/// Walks n from Count down to 1 and swaps slot n-1 with a random slot from n-1 to Count-1. For
	/// 3 items the first pass swaps slot 2 with itself, the next swaps slot 1 with slot 1 or 2, and
	/// the last swaps slot 0 with any slot. An empty list is left unchanged.
	/// </summary>
	void ShuffleGenericList<T>(List<T> list)
	{
		System.Random r = new System.Random();
		for (int n = list.Count; n >= 1; --n)
		{
			int k = r.Next(n - 1, list.Count);
			T temp = list[k];
			list[k] = list[n - 1];
			list[n - 1] = temp;
		}
	}

	public void OnClaimPressed(Transform clickedButton)
	{
		if(InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1,true);
			// The claim runs 0.3 s later so the button tap plays first. Input stays blocked for
			// 0.5 s against repeat taps.
			Invoke("OnClaim", 0.3f);
		}
	}

	public void OnClosePressed(Transform clickedButton)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button,true);
			OnClose();
		}
	}

	private void OnClaim()
	{
		isClaimed = true;
		Singleton<LevelGiftEventController>.Instance.ClaimLevelGift();
		OnClose();
	}

	private void OnClose()
	{
		GameController.instance.DespawnUIScreen(true);
	}

	void OnDisable()
	{
		FacebookManager.OnLoginCompleted -= OnLoginCompleted;
	}

	void OnLoginCompleted(bool isSuccess)
	{
		// Only a login started from this screen's share button goes on to share. The flag is
		// cleared on every login result, success or not.
		if (isLoginClick && isSuccess)
		{
			GameController.instance.DespawnUIScreen(true);
			Invoke("ShareDialogCalled", 1f);
		}
		isLoginClick = false;
	}

	public void OnShareButtonPressed(Button clickedButton)
	{
		if (InputController.canInput)
		{
			GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1,true);
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			Invoke("OnShareButton", 0.5f);
		}
	}

	void OnShareButton()
	{
		if (!UserProfile.instance.isInternetAvailable())
		{
			GameController.instance.SpawnUIScreen("NoInternetAvailable", false);
			return;
		}

		if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
		{
			ShareDialogCalled();
		}
		else
		{
			// Marks that the next Facebook login result belongs to this screen, so
			// OnLoginCompleted can continue the share.
			isLoginClick = true;
			GameController.instance.SpawnUIScreen("FacebookConnection", false);
		}
	}

	void ShareDialogCalled()
	{
		if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
		{
			// Range with int arguments excludes the upper bound, so the banner is banner_1.jpg to
			// banner_10.jpg.
			int ranBanner = UnityEngine.Random.Range(1, 11);
			string path = Singleton<FacebookManager>.Instance.FBBanner_Path + "banner_" + ranBanner + ".jpg";

			string title = Singleton<LocaleManager>.Instance.GetTextFromID("txtRewardFbTitle");
			string msg = Singleton<LocaleManager>.Instance.GetTextFromID("txtRewardFbMsgGift");
			Singleton<FacebookManager>.Instance.ShareMessage(title, msg, Singleton<FacebookManager>.Instance.FBStoreLink, path, OnShareCompleted);
		}
	}

	private void OnShareCompleted(bool isDone)
	{
		if (isDone)
		{
			// If the other share already happened, or Twitter was never offered, this share closes
			// the screen. Otherwise it only hides the Facebook button and records that one share
			// is done.
			if (isOtherShare)
			{
				OnClose();
			}
			isOtherShare = true;
			FB_Share.SetActive(false);
		}
	}

	public void OnTwShareClick(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1,true);
			Invoke("TwShare", 0.5f);
		}
	}

	void TwShare()
	{
		var isInternetAvailable = UserProfile.instance.isInternetAvailable();
		if (isInternetAvailable == true)
		{
			Singleton<FacebookManager>.Instance.twitterInstance.Login(onTwitterLoginSuccessfully);
		}
		else
		{
			GameController.instance.SpawnUIScreen("NoInternetAvailable", false);
		}
	}

	void onTwitterLoginSuccessfully(bool isResult, TwitterSession twsession)
	{
		if (isResult)
		{
			OnSuccessfullyTwittwePost(twsession);
		}
	}

	void OnSuccessfullyTwittwePost(TwitterSession twsession)
	{
		// The message id ends in levelGift. A Silver gift, for example, uses
		// "txtRewardTwMsgGift2".
		string messageTextId = "txtRewardTwMsgGift" + levelGift;
		string msg = Singleton<LocaleManager>.Instance.GetTextFromID(messageTextId) + string.Empty;
		Singleton<FacebookManager>.Instance.twitterInstance.PostDialog(msg + " " +  Singleton<FacebookManager>.Instance.TWStoreLink, twsession, (isShare) =>
		{
			if (isShare)
			{
				if (isOtherShare)
				{
					OnClose();
				}
				isOtherShare = true;
				TW_Share.SetActive(false);
			}
		});
	}

	/// <summary>
	/// Reports isClaimed, which OnEnable sets once a gift has been claimed.
	/// </summary>
	public bool OnBackButton()
	{
		return isClaimed;
	}
}
