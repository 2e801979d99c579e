/*
 * Counts a subscription reward countdown down once per second and broadcasts the remaining time as
 * an hh:mm:ss string. When the count reaches zero it marks the reward as available in
 * SubscriptionController, and depending on the screen on top of GameController's stack it also
 * starts a reward animation or enables a claim button. When the app regains focus or resumes from
 * pause while the countdown is running, the countdown is cancelled and SubscriptionController is
 * asked to start its week timer again, instead of the count being adjusted here.
 */
using System;
using UnityEngine;

public class SubscriptionRewardTimer : Singleton<SubscriptionRewardTimer> {
	public static event Action<string> OnSubscriptionTimerUpdateEvent;
	public double RemainingTime;
	float pauseTime, resumeTime;

	private bool isPauseCalled;

	public void StartTimer() {
		// Cancelling first keeps a second InvokeRepeating from stacking another one-second tick.
		// The zero delay makes the first decrement happen immediately.
		if (IsInvoking("CalculateTimer")) {
			CancelInvoke("CalculateTimer");
			InvokeRepeating("CalculateTimer", 0f, 1f);
		}
		else {
			InvokeRepeating("CalculateTimer", 0f, 1f);
		}
	}

	void CalculateTimer() {

		RemainingTime--;
		UpdateTimer();

		if (RemainingTime <= 0) {
			RemainingTime = 0;
			CancelInvoke("CalculateTimer");

			if (GameController.instance.PeekScreen()!=null) {
			}
			// If there is subscriber event registered, fire timer updated message
			if(OnSubscriptionTimerUpdateEvent != null)
				OnSubscriptionTimerUpdateEvent("00:00:00");
			
			if (GameController.instance.PeekScreen() != null && SubscriptionController.Instance.isSubscriptionAvailable) {
				GameObject CurrentGameObject = GameController.instance.PeekScreen ();
				if (CurrentGameObject.name == "EpisodeScreen") {
					SubscriptionController.Instance.isRewardAvailable = true;
					SubscriptionController.Instance.startRewardAnimation ();
				} else if (CurrentGameObject.name == "VipGiftPack") {
					SubscriptionController.Instance.isRewardAvailable = true;
					CurrentGameObject.transform.GetComponent<VIPGiftPack> ().EnableClaimButton (true);
				} else {
					SubscriptionController.Instance.isRewardAvailable = true;
				}
			}
		}	
	}

	void UpdateTimer() {
		// If there is subscriber event registered, fire timer updated message
		if(OnSubscriptionTimerUpdateEvent != null)
			OnSubscriptionTimerUpdateEvent(((int)RemainingTime/3600).ToString("00") + ":" + ((int)(RemainingTime%3600)/60).ToString("00") + ":" + ((int)(RemainingTime%3600)%60).ToString("00"));
	}

	public void resetTimer() {
		if (IsInvoking ("CalculateTimer")) {
			CancelInvoke ("CalculateTimer");
			SubscriptionController.Instance.startWeekTimer (true);
		}
	}

	private void OnApplicationFocus (bool focus)
	{
		if (focus) {
			resetTimer ();
		}

	}

	private void OnApplicationPause (bool ispaused)
	{
		if (!ispaused) {
			resetTimer ();
		}
	}

	void CallFromPause (bool IsPaused)
	{ 
		if (!IsPaused) {
			resumeTime = Mathf.Floor (Time.realtimeSinceStartup);
			RemainingTime -= resumeTime - pauseTime;

		} else {
			pauseTime = Mathf.Floor (Time.realtimeSinceStartup);
		}
	}
}
