/*
 * Runs a review prompt. Each button blocks input, plays the tap effect and acts 0.3 s later
 * through Invoke: it closes the prompt, opens the review page, or, when Constants.isAgeAbove13 is
 * set, follows the not-fun choice with a Feedback screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LannoLin.Controllers;
using UnityEngine.UI;

public class RateUs : MonoBehaviour {

	/// <summary>
	/// Set only by the not-fun and great-game buttons; OnDisable reads it to decide whether to
	/// clean up.
	/// </summary>
	bool IsRateButtonPressed;

	public void OnCloseButtonPressed(Button button)
	{
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_1, true);

            Invoke("OnClose", 0.3f);
        }
	}

    public void OnNotFunButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(1f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_1, true);

            IsRateButtonPressed = true;

            Invoke("OnNotFun", 0.3f);
        }
    }


    IEnumerator Start()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.review_screen.ToString());

        // Marks a popup as showing and turns input back on after one second.
        GameController.instance.PopUpScreen = "1";

        yield return new WaitForSeconds(1f);
        InputController.Instance.EnableInput();
    }

    void OnNotFun()
    {
        if(Constants.isAgeAbove13)
        {
            OnClose();
            GameController.instance.SpawnUIScreenWithDealy("Feedback");
        }
        else
        {
            OnClose();
        }
    }

    public void OnGreatGameButtonPressed(Button button)
	{
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_1, true);
            IsRateButtonPressed = true;

            Invoke("OnGreatGame", 0.3f);
        }
	}

	void OnGreatGame()
	{
        OnClose();

		UserProfile.instance.OpenApplicationReviewPage ();
	}

	void OnClose()
	{
		GameController.instance.DespawnUIScreen ();
	}

    void OnDisable()
    {
        // Only a plain close clears PopUpScreen and calls OnFreeCoinsPopupClose; both rating
        // choices skip this.
        if(!IsRateButtonPressed)
        {
            GameController.instance.PopUpScreen = string.Empty;
            EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
        }
    }
}
