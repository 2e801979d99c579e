/*
 * Runs the Facebook connection popup: it shows a loading state, starts a login through
 * FacebookManager and switches to a success or failure state when OnLoginCompleted fires. An error
 * flag that FacebookPanel stores in PlayerPrefs makes Start skip the login and show failure at
 * once. On disable it clears the popup marker, unsubscribes and may reset the current level.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;

public class LoginToFacebook : MonoBehaviour
{
	public static LoginToFacebook instance = null;

	public GameObject ConnectionLoading;
	public GameObject ConnectionSuccess;
	public GameObject ConnectionFail;
	public Button btnClose;
	public Button btnOK;
	private bool isConnectionCalled = true;

	/// <summary>
	/// Keeps the first instance in the static field; any later copy destroys its own GameObject.
	/// </summary>
	public void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}
	}

	private void OnEnable()
	{
		FirebaseController.analytics.LogScreenName(ScreenName.facebook_connect.ToString());
		FacebookManager.OnLoginCompleted += OnLoginCompleted;
		GameController.instance.PopUpScreen = "1";
	}

	private void Start()
	{
		isConnectionCalled = true;
		// The flag is read once and reset to 0, so it affects only this opening.
		if (PlayerPrefs.GetInt("FBConnectionError", 0) == 1)
		{
			isConnectionCalled = false;
		}
		PlayerPrefs.SetInt("FBConnectionError", 0);

		btnOK.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 70);
		if (isConnectionCalled)
		{
			ConnectionSuccess.SetActive(false);
			ConnectionFail.SetActive(false);

			ConnectionLoading.SetActive(true);

			Invoke("ConnectingToFacebook", 0.3f);
		}
		else
		{
			OnFacebookConnectionFail();
		}
	}

	private void OnDisable()
	{
		GameController.instance.PopUpScreen = string.Empty;
		FacebookManager.OnLoginCompleted -= OnLoginCompleted;

		// Closing from the ConnectToFacebook screen also calls the episode screen's free-coins
		// popup close handler.
		if (GameController.instance.LastScreen_Object == "ConnectToFacebook")
		{
			EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
		}

		if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
		{
			if ((GameController.instance.PeekScreen() != null) && (GameController.instance.PeekScreen().name.Equals("EpisodeScreen")))
			{
				// When logged in and the top screen is EpisodeScreen, the current level becomes
				// one below LastUnlokedLevel.
				UserProfile.SetCurrentLevel(UserProfile.LastUnlokedLevel - 1);
			}
		}
	}



	private void OnLoginCompleted(bool isSuccess)
	{
		if (isSuccess)
		{
			OnFacebookConnectionDone();
		}
		else
		{
			OnFacebookConnectionFail();
		}

		// Input is re-enabled as soon as a result arrives, ending the 15 s block early.
		InputController.Instance.EnableInput();
	}

	public void ConnectingToFacebook()
	{
		
		// Not logged in: call Login after 1 s, block input for 15 s and reveal the close button
		// after 15 s; already logged in: show success directly.
		if (!Singleton<FacebookManager>.Instance.isUserLoggedIn())
		{
			ConnectionSuccess.SetActive(false);
			ConnectionFail.SetActive(false);
			ConnectionLoading.SetActive(true);
			Invoke("LoginCalled", 1f);

			InputController.Instance.DisableInputForDelay(15f);
			Invoke("EnableCloseButton", 15f);
		}
		else
		{
			OnFacebookConnectionDone();
		}
		
	}


	private void LoginCalled()
	{
		Singleton<FacebookManager>.Instance.Login();
	}

	private void OnFacebookConnectionDone()
	{
		// Cancels the pending close-button reveal so it does not appear over the success state.
		CancelInvoke("EnableCloseButton");

		ConnectionLoading.SetActive(false);
		ConnectionFail.SetActive(false);
		ConnectionSuccess.SetActive(true);

		btnOK.gameObject.SetActive(true);
		btnClose.gameObject.SetActive(false);
		btnOK.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 40);
		
	}

	private void OnFacebookConnectionFail()
	{
		ConnectionSuccess.SetActive(false);
		ConnectionLoading.SetActive(false);
		ConnectionFail.SetActive(true);
		btnOK.gameObject.SetActive(true);
		btnClose.gameObject.SetActive(false);
		btnOK.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 40);
	}

	private void EnableCloseButton()
	{
		btnClose.gameObject.SetActive(true);
	}

	private IEnumerator FillImage(Image img)
	{
		float f = 0;
		while (f <= 1)
		{
			img.fillAmount = f;
			yield return 0;

			f = f + .05f;
		}

		img.fillAmount = 1;
	}

	public void OnCloseButtonPressed(Button clickedButton)
	{
		if (InputController.canInput)
		{
			InputController.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_Circle);
			// Unlike the panel's buttons, the close runs immediately rather than after the 0.5 s
			// block.
			OnCloseClick();
		}
	}

	private void OnCloseClick()
	{
		GameController.instance.DespawnUIScreen();


	}
}
