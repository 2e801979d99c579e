/*
 * Shows the rewards of a repeated level tournament. Start rebuilds the reward list from a
 * comma-separated PlayerPrefs string, shows the matching PowerContainer entries in list order and
 * scales the row by count. As a completion popup it also credits the rewards and starts the coin
 * and life animations. As a rewards-display popup the OK button only locks input. Otherwise OK
 * restarts the tournament, and disabling the plain popup asks the episode screen to check for
 * further tournament popups.
 */
using System.Collections.Generic;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class LevelTournament_Rematch : MonoBehaviour
{
	public GameObject Title_txt;

	public bool IsCompletePopup;

	public bool IsRewardsDisplayPopup;

	private GameObject TW_Share;

	private GameObject FB_Share;

	private bool isLoginClick;

	private bool isOtherShare;

	public Transform coinPaticle;

	public Transform rewardsContainer;

	private TournamentTypes CurrentActiveType;

	private List<RewardDetails> rewards = new List<RewardDetails>();

	public AudioClip TournamentCompleteSound;

	public AudioClip CoinCollectSound;

	public AudioClip LifeCollectSound;

	public Sprite img_Coin;

	public Sprite img_Gems;

	public List<GameObject> PowerContainer = new List<GameObject>();

	public Transform LifeAnim;

	/// <summary>
	/// CoinsToAdd and totalCoins hold the coin reward and the balance before it; Start sets them
	/// only for a completion popup.
	/// </summary>
	private int CoinsToAdd;

	private int totalCoins;

	private void Start()
	{
		if (PlayerPrefs.HasKey("RepeatTournament_LevelTournamentRewardsDetails"))
		{
			string @string = PlayerPrefs.GetString("RepeatTournament_LevelTournamentRewardsDetails", string.Empty);
			rewards = Singleton<DataBaseManager>.Instance.GetRewardsList(@string.Split(','));
			Invoke("SetTitle", 0.3f);
			// More than 6 rewards shrink the row to 0.7 and 5 or 6 rewards to 0.78; 4 or fewer
			// keep the existing scale.
			if (rewards.Count > 6)
			{
				rewardsContainer.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			}
			else if (rewards.Count > 4)
			{
				rewardsContainer.transform.localScale = new Vector3(0.78f, 0.78f, 0.78f);
			}
			for (int i = 0; i < rewards.Count; i++)
			{
				// Coin rewards are shown only with an internet connection; every other type is
				// always shown.
				if ((rewards[i].Id == GameRewardType.Coin && UserProfile.instance.isInternetAvailable()) || rewards[i].Id != GameRewardType.Coin)
				{
					// Entries are matched by a GameObject name equal to the reward Id's enum name,
					// and SetAsLastSibling leaves the shown entries in list order.
					int rewardIndex = PowerContainer.FindIndex((GameObject f) => f.name == rewards[i].Id.ToString());
					if (rewardIndex > -1)
					{
						PowerContainer[rewardIndex].SetActive(true);
						if (PowerContainer[rewardIndex].name == "InfiniteLife")
						{
							PowerContainer[rewardIndex].transform.Find("Image/Text").GetComponent<Text>().text = rewards[i].Value + " hr";
						}
						else
						{
							PowerContainer[rewardIndex].transform.Find("Image/Text").gameObject.SetActive(true);
							PowerContainer[rewardIndex].transform.Find("Image/Text").GetComponent<Text>().text = rewards[i].Value.ToString();
						}
						PowerContainer[rewardIndex].transform.SetAsLastSibling();
					}
					if (IsCompletePopup)
					{
						if (rewards[i].Id == GameRewardType.Coin)
						{
							totalCoins = UserProfile.CoinBalance;
							CoinsToAdd = rewards[i].Value;
							StartCoroutine("StartCoinAnimation", PowerContainer[rewardIndex]);
						}
						if (rewards[i].Id == GameRewardType.InfiniteLife)
						{
							StartCoroutine("StartLifeAnimation", PowerContainer[rewardIndex]);
						}
						// Every reward except InfiniteLife is credited here through
						// UpdateCollectedRewards.
						if (rewards[i].Id != GameRewardType.InfiniteLife)
						{
							UserProfile.instance.UpdateCollectedRewards(rewards[i].Id, rewards[i].Value, false);
						}
					}
				}
			}
			List<GameObject> activeRewards = new List<GameObject>();
			// InfiniteLife is moved to the end, then the last active child hides its Image-plus.
			// With three active rewards, only the first two keep that child visible.
			if (rewardsContainer.Find("InfiniteLife") != null && rewardsContainer.Find("InfiniteLife").gameObject.activeSelf)
			{
				rewardsContainer.Find("InfiniteLife").SetAsLastSibling();
			}
			foreach (Transform item in rewardsContainer)
			{
				if (item.gameObject.activeSelf)
				{
					activeRewards.Add(item.gameObject);
				}
			}
			GameObject lastActiveReward = (activeRewards.Count > 0) ? activeRewards[activeRewards.Count - 1] : null;
			if (lastActiveReward != null && lastActiveReward.transform.Find("Image-plus") != null)
			{
				lastActiveReward.transform.Find("Image-plus").gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Level_5 in RepeatTournamentType picks the txtEvent5_title text id and anything else picks
	/// txtEvent_title. The title is activated only after its id is set, 0.3 s after Start.
	/// </summary>
	private void SetTitle()
	{
		if (PlayerPrefs.GetString("RepeatTournamentType").Equals("Level_5"))
		{
			Title_txt.GetComponent<LocaleText_uGUI>().txtID = "txtEvent5_title";
		}
		else
		{
			Title_txt.GetComponent<LocaleText_uGUI>().txtID = "txtEvent_title";
		}
		Title_txt.SetActive(true);
	}

	public void OnRematchPopupClose(Transform button)
	{
		GameController.instance.DespawnUIScreen(true);
		GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_type_1, true);
	}

	public void OnOkPressed(Transform clickedButton)
	{
		if (!InputController.canInput)
		{
			return;
		}
		Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
		if (IsRewardsDisplayPopup)
		{
			return;
		}
		StartTournament();
		GameUIController.instance.ShowLoadingScreen(1f, false);
	}

	/// <summary>
	/// Starts the tournament levels, then restarts the episode screen's StateManager coroutine, so
	/// an episode screen instance must exist.
	/// </summary>
	private void StartTournament()
	{
		Singleton<LevelTournamentManager>.Instance.StartTournamentLevels();
		EpisodeScreenManager.instance.StartCoroutine("StateManager");
	}

	public void OnClosePressed(Transform clickedButton)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			Invoke("OnClose", 0.3f);
		}
	}

	private void OnLoginCompleted(bool isSuccess)
	{
		if (isLoginClick && isSuccess)
		{
			Invoke("ShareDialogCalled", 1f);
		}
		isLoginClick = false;
	}

	private void OnDisable()
	{
		if (!IsCompletePopup && !IsRewardsDisplayPopup)
		{
			EpisodeScreenManager.instance.CheckForTournamentPopup();
		}
	}
}
