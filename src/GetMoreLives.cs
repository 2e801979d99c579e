/*
 * Runs the lives popup. On enable it logs the screen, shows the current lives count and subscribes
 * to the life count and timer events, which keep that count and the countdown text current.
 * OnDisable removes both subscriptions and clears the last-screen marker. Each button plays a tap
 * effect, blocks input briefly and acts 0.3 seconds later through Invoke by method name.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class GetMoreLives : MonoBehaviour
{
	[SerializeField]
	private Text txt_timer;

	[SerializeField]
	private Text txt_full;

	[SerializeField]
	private Text Txt_header;

	[SerializeField]
	private Text txt_Lives;

	private void OnEnable()
	{
		FirebaseController.analytics.LogScreenName(ScreenName.morelife_screen.ToString());
		txt_Lives.text = Singleton<LifeController>.Instance.livesCount.ToString();
		LifeController.OnLifeCountUpdatedEvent += LifeController_OnLifeCountUpdatedEvent;
		GameController.instance.PopUpScreen = string.Empty;
		txt_full.transform.gameObject.SetActive(value: false);
		Txt_header.transform.gameObject.SetActive(value: true);
		txt_timer.transform.gameObject.SetActive(value: true);
		LifeController.OnLifeTimerUpdateEvent += LifeController_OnLifeTimerUpdateEvent;
	}

	private void LifeController_OnLifeTimerUpdateEvent(string time, bool isInfiniteLives)
	{
		// Each tick re-applies the same visibility as OnEnable before writing the time, so the
		// full label stays hidden while a countdown runs.
		txt_full.transform.gameObject.SetActive(value: false);
		Txt_header.transform.gameObject.SetActive(value: true);
		txt_timer.transform.gameObject.SetActive(value: true);
		txt_timer.text = time;
	}

	public void OnAskFriendButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay();
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_1);
			Invoke("OnAskfriend", 0.3f);
		}
	}

	private void LifeController_OnLifeCountUpdatedEvent(int livesCount, bool isInfiniteLives)
	{
		if (!isInfiniteLives)
		{
			txt_Lives.text = livesCount.ToString();
			// Compares the controller's own count, not the argument, against the maximum; when
			// they are equal, the number just written is replaced by the localized "txt_Full"
			// text.
			if (Singleton<LifeController>.Instance.livesCount == Singleton<LifeController>.Instance.maxLivesCount)
			{
				txt_Lives.setTextWithID("txt_Full");
			}
			txt_Lives.gameObject.SetActive(value: true);
		}
		else
		{
			txt_Lives.gameObject.SetActive(value: false);
		}
	}

	private void OnAskfriend()
	{
		// The checks run in order. An under-age user only closes the popup. Without a connection,
		// the error flag is stored and the connection screen opens. A logged-in user closes this
		// popup and gets the friend-lives screen. Anyone else gets the connection screen without
		// the flag.
		if (!Constants.isAgeAbove13)
		{
			OnClose();
		}
		else if (!UserProfile.instance.isInternetAvailable())
		{
			PlayerPrefs.SetInt("FBConnectionError", 1);
			GameController.instance.SpawnUIScreen("FacebookConnection");
		}
		else if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
		{
			OnClose();
			GameController.instance.LastScreen_Object = "1";
			GameController.instance.SpawnUIScreenWithDealy("Facebook-Lives");
		}
		else
		{
			GameController.instance.SpawnUIScreen("FacebookConnection");
		}
	}

	public void OnCloseButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay();
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
			Invoke("OnClose", 0.3f);
		}
	}

	private void OnClose()
	{
		GameController.instance.DespawnUIScreen();
	}

	private void OnDisable()
	{
		GameController.instance.LastScreen_Object = string.Empty;
		LifeController.OnLifeTimerUpdateEvent -= LifeController_OnLifeTimerUpdateEvent;
		LifeController.OnLifeCountUpdatedEvent -= LifeController_OnLifeCountUpdatedEvent;
	}
}
