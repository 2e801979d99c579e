/*
 * Counts a tournament's remaining seconds down once per second, sending the remaining time as an
 * "hh:mm:ss" string to subscribers of a static event and to an optional Text label. When it
 * reaches zero, it stops ticking and calls TournamentController.Instance.CallAfterTimerStop(). The
 * focus and pause handlers share pauseTime and resumeTime, and subtract the real time spent away.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TournamentTimerController : Singleton<TournamentTimerController>
{
	public static event Action<string> OnTournamentTimerUpdateEvent;

	public double TournamentRemainingTime;
	float pauseTime;
	float resumeTime;
	bool wasTicking = false;

	public Text txtTimer;

	/// <summary>
	/// Cancelling first leaves only one repeating tick. The zero delay makes the first tick
	/// subtract a second right away.
	/// </summary>
	public void StartTimer()
	{
		if (IsInvoking("CalculateTimer"))
		{
			CancelInvoke("CalculateTimer");
			InvokeRepeating("CalculateTimer", 0, 1f);
		}
		else
		{
			InvokeRepeating("CalculateTimer", 0, 1f);
		}
	}

	void CalculateTimer()
	{
		TournamentRemainingTime = Math.Max(0, TournamentRemainingTime - 1);
		UpdateTimer();
		if (TournamentRemainingTime <= 0)
		{
			TournamentRemainingTime = 0;
			CancelInvoke("CalculateTimer");
			TournamentController.Instance.CallAfterTimerStop();
		}
	}

	void UpdateTimer()
	{
		if (OnTournamentTimerUpdateEvent != null)
		{
			// For example, 3725 seconds gives 01:02:05. Hours are not wrapped at 24.
			OnTournamentTimerUpdateEvent(((int)TournamentRemainingTime / 3600).ToString("00") + ":" + ((int)(TournamentRemainingTime % 3600) / 60).ToString("00") + ":" + ((int)(TournamentRemainingTime % 3600) % 60).ToString("00"));
		}
		if (txtTimer != null)
		{
			txtTimer.text = ((int)TournamentRemainingTime / 3600).ToString("00") + ":" + ((int)(TournamentRemainingTime % 3600) / 60).ToString("00") + ":" + ((int)(TournamentRemainingTime % 3600) % 60).ToString("00");

		}
	}
	void OnApplicationFocus(bool isFocus)
	{
		if (!isFocus)
		{
			pauseTime = Mathf.Floor(Time.realtimeSinceStartup);
			wasTicking |= IsInvoking("CalculateTimer");
			CancelInvoke("CalculateTimer");
		}
		else
		{
			resumeTime = Mathf.Floor(Time.realtimeSinceStartup);
			// Subtracts the whole seconds that passed while the app was unfocused.
			TournamentRemainingTime -= (resumeTime - pauseTime);
			pauseTime = resumeTime;
			if (wasTicking)
			{
				wasTicking = false;
				InvokeRepeating("CalculateTimer", 1, 1f);
			}
		}
	}

	void OnApplicationPause(bool isPause)
	{
		if (isPause)
		{
			pauseTime = Mathf.Floor(Time.realtimeSinceStartup);
			wasTicking |= IsInvoking("CalculateTimer");
			CancelInvoke("CalculateTimer");
		}
		else
		{
			resumeTime = Mathf.Floor(Time.realtimeSinceStartup);
			TournamentRemainingTime -= (resumeTime - pauseTime);
			pauseTime = resumeTime;
			if (wasTicking)
			{
				wasTicking = false;
				InvokeRepeating("CalculateTimer", 1, 1f);
			}
		}
	}
}
