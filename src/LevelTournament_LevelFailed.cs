/*
 * Drives the tournament level-failed popup. On enabling it freezes gameplay flags, records the
 * screen and a retry, and lays out a five-slot heart row from LifeController's lives count. It
 * then plays a lost-heart animation and, 0.1 s later, marks each level node on the map.
 * LevelFailMusic is captured in OnEnable and reused by OnDisable and the close handler, so those
 * rely on OnEnable having run first. The button handlers share one pattern: check and lock input,
 * play tap feedback, then run the real action 0.3 s later through Invoke.
 */
using System;
using System.Collections;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class LevelTournament_LevelFailed : MonoBehaviour
{
	[SerializeField]
	private Text DescText;

	/// <summary>
	/// Not serialized; OnEnable takes it from GameUIController's own AudioSource, so this popup and
	/// that controller share one source.
	/// </summary>
	private AudioSource LevelFailMusic;

	[SerializeField]
	private AudioClip HeartFail;

	public Transform LevelContainer;

	[SerializeField]
	private Sprite icon_CurrentLevel;

	[SerializeField]
	private Sprite icon_CompletedLevel;

	[SerializeField]
	private Sprite icon_HardLevel;

	public AudioClip CrossMarkAudio;

	private void OnEnable()
	{
		FirebaseController.analytics.LogScreenName(ScreenName.level_5_levelfailed.ToString());
		GamePlay.isFire = false;
		GamePlay.IsLevelComplete = true;
		GameController.IsfirstLevelUnlock = false;
		LevelFailMusic = GameUIController.instance.transform.GetComponent<AudioSource>();
		base.transform.Find("Main-Content/HeartPatterm").gameObject.SetActive(true);
		// Fills slots 0 to livesCount-1 with the full-heart child (0) and hides the alternate
		// child (1); with 3 lives, slots 0, 1 and 2 show full hearts.
		for (int i = 0; i < Singleton<LifeController>.Instance.livesCount; i++)
		{
			base.transform.Find("Main-Content/HeartPatterm").GetChild(i).GetChild(0)
				.gameObject.SetActive(true);
			base.transform.Find("Main-Content/HeartPatterm").GetChild(i).GetChild(1)
				.gameObject.SetActive(false);
		}
		// With infinite lives or all 5 lives, the -1 label is swapped for the infinite image and
		// the heart row is hidden, so no heart is shown as lost.
		if (Singleton<LifeController>.Instance.isInfiniteTimer || Singleton<LifeController>.Instance.livesCount == 5)
		{
			base.transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(false);
			base.transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(true);
			base.transform.Find("Main-Content/HeartPatterm").gameObject.SetActive(false);
		}
		else
		{
			base.transform.Find("Main-Content/HeartPatterm").gameObject.SetActive(true);
			base.transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(true);
			base.transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(false);
			for (int j = 0; j < Singleton<LifeController>.Instance.livesCount; j++)
			{
				base.transform.Find("Main-Content/HeartPatterm").GetChild(j).GetChild(0)
					.gameObject.SetActive(true);
			}
		}
		GameUIController.instance.StopGameMusic(GameUIController.ScreenType.GamePlay);
		GameController.instance.LastScreen_Object = string.Empty;
		if (AudioManager.isSoundEnabled)
		{
			base.gameObject.GetComponent<AudioSource>().Play();
			GameUIController.instance.PlayGameMusic(GameUIController.ScreenType.EpisodeScreen);
		}
		// Starts at livesCount + 1 and so leaves slot livesCount for HeartFailAnim. With 3 lives
		// only slot 4 is blanked here, and slot 3 switches to its lost state 0.3 s later. With 4
		// or more lives the loop does not run.
		for (int k = Singleton<LifeController>.Instance.livesCount + 1; k < 5; k++)
		{
			base.transform.Find("Main-Content/HeartPatterm").GetChild(k).GetChild(0)
				.gameObject.SetActive(false);
			base.transform.Find("Main-Content/HeartPatterm").GetChild(k).GetChild(1)
				.gameObject.SetActive(false);
		}
		// Started by name, so the string must match the coroutine method's name.
		StartCoroutine("HeartFailAnim");
		Singleton<SessionManager>.Instance.UpdateTotalRetries();
		// Only Level_5 tournaments store the current level as the point to reset event progress
		// to, and only when an episode screen exists.
		if (Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType == TournamentTypes.Level_5)
		{
			if (EpisodeScreenManager.instance != null)
			{
				EpisodeScreenManager.instance.ResetEventProgress = UserProfile.CurrentLevel;
			}
		}
		// Level marking runs 0.1 s after enabling, through Invoke, rather than directly in
		// OnEnable.
		base.Invoke("DisplayLevelStatus", 0.1f);
	}

	/// <summary>
	/// Walks Level-Back's children whose names contain level- and takes the text after the first
	/// dash as the number, so level-7 gives 7; any child whose parse yields 0 is skipped. Levels
	/// below UserProfile.CurrentLevel count as done: hard ones get the hard icon and the others the
	/// completed icon. The current level hides its icon and gets the cross effect, and later levels
	/// hide their icon. Each case sets its own outline colour on txt-level.
	/// </summary>
	public void DisplayLevelStatus()
	{
		foreach (Transform item in LevelContainer.Find("Level-Back"))
		{
			if (!item.name.Contains("level-"))
			{
				continue;
			}
			int levelNumber = item.name.Split('-')[1].TryParseInt(0);
			if (levelNumber != 0)
			{
				// Hard levels are tested first, so a passed hard level keeps the hard icon instead
				// of the completed one.
				if (SetHardLevelData.instance.HardThemeLevelList.Contains(levelNumber) && levelNumber < UserProfile.CurrentLevel)
				{
					item.Find("enable").gameObject.SetActive(true);
					if (levelNumber == UserProfile.CurrentLevel)
					{
						item.Find("checkMark").gameObject.SetActive(false);
					}
					else
					{
						item.Find("checkMark").gameObject.SetActive(true);
					}
					item.Find("enable").GetComponent<Image>().sprite = icon_HardLevel;
					item.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.20392157f, 0f, 0.42352942f);
				}
				else if (levelNumber < UserProfile.CurrentLevel)
				{
					item.Find("enable").gameObject.SetActive(true);
					item.Find("enable").GetComponent<Image>().sprite = icon_CompletedLevel;
					item.Find("checkMark").gameObject.SetActive(true);
					item.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.5803922f, 0.35686275f, 0f);
				}
				else if (levelNumber == UserProfile.CurrentLevel)
				{
					// The current node's icon is hidden, and failParticle, a sibling under
					// Level-Back, is moved onto it by copying the anchored position; both are cast
					// to RectTransform, so they must be UI elements.
					item.Find("enable").gameObject.SetActive(false);
					((RectTransform)LevelContainer.Find("Level-Back").Find("failParticle")).anchoredPosition = ((RectTransform)item).anchoredPosition;
					StartCoroutine("StartCrossAnimation", item);
					item.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.34901962f, 0.34901962f, 0.34901962f);
				}
				else
				{
					item.Find("enable").gameObject.SetActive(false);
					item.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.34901962f, 0.34901962f, 0.34901962f);
				}
			}
		}
	}

	/// <summary>
	/// Waits 1.2 s, plays the cross sound once on GameUIController's source if sound is on, then
	/// reveals the already positioned failParticle.
	/// </summary>
	private IEnumerator StartCrossAnimation(Transform t)
	{
		yield return new WaitForSeconds(1.2f);
		if (AudioManager.isSoundEnabled)
		{
			GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(CrossMarkAudio);
		}
		LevelContainer.Find("Level-Back").Find("failParticle").gameObject.SetActive(true);
	}

	private void StartupOfferController_OnStartupOfferStarted()
	{
		Singleton<InputController>.Instance.DisableInputForDelay(1f);
		StartCoroutine(SpawnUIScreenWithDelay("StartupScreen"));
	}

	private IEnumerator SpawnUIScreenWithDelay(string screenName)
	{
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// After 0.3 s, turns slot livesCount from full (child 0) to lost (child 1), the one slot
	/// OnEnable left alone. The swap is skipped for infinite lives or 5 lives, where index 5 would
	/// fall outside the slots 0 to 4 used above. The heart-fail sound plays in every case when
	/// sound is on.
	/// </summary>
	public IEnumerator HeartFailAnim()
	{
		yield return new WaitForSeconds(0.3f);
		if (!Singleton<LifeController>.Instance.isInfiniteTimer && Singleton<LifeController>.Instance.livesCount < 5)
		{
			base.transform.Find("Main-Content/HeartPatterm").GetChild(Singleton<LifeController>.Instance.livesCount).GetChild(0)
				.gameObject.SetActive(false);
			base.transform.Find("Main-Content/HeartPatterm").GetChild(Singleton<LifeController>.Instance.livesCount).GetChild(1)
				.gameObject.SetActive(true);
		}
		if (AudioManager.isSoundEnabled)
		{
			GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(HeartFail);
		}
	}

	/// <summary>
	/// Only when music is enabled is the shared GameUIController source stopped and reset to the
	/// non-looping Button clip.
	/// </summary>
	private void OnDisable()
	{
		if (AudioManager.isMusicEnabled)
		{
			LevelFailMusic.Stop();
			LevelFailMusic.clip = GameUIController.instance.Button;
			LevelFailMusic.loop = false;
		}
		GamePlay.IsLevelComplete = false;
	}

	/// <summary>
	/// Both branches flag the episode screen's boost screen when one exists; having no lives also
	/// clears GameController.CallBoost. The follow-up action runs 0.3 s later by method name.
	/// </summary>
	public void OnFBConnectButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_2, true);
			if (Singleton<LifeController>.Instance.livesCount > 0)
			{
				if (EpisodeScreenManager.instance != null)
				{
					EpisodeScreenManager.instance.EpisodeData._callBoostScreen = true;
				}
			}
			else
			{
				GameController.instance.CallBoost = false;
				if (EpisodeScreenManager.instance != null)
				{
					EpisodeScreenManager.instance.EpisodeData._callBoostScreen = true;
				}
			}
			Invoke("OnFBConnect", 0.3f);
		}
	}

	/// <summary>
	/// Input stays locked for 0.5 s, longer than the 0.3 s wait before OnReplay, so a second tap
	/// cannot schedule it again.
	/// </summary>
	public void OnReplayButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1, true);
			Invoke("OnReplay", 0.3f);
		}
	}

	private void OnReplay()
	{
		GameController.instance.DespawnUIScreen(true);
	}

	public void OnCloseButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
			// Looping is turned off on the shared source before closing, and IsLevelComplete is
			// set to true while OnClose is pending.
			LevelFailMusic.loop = false;
			Invoke("OnClose", 0.3f);
			GamePlay.IsLevelComplete = true;
		}
	}

	private void OnClose()
	{
		GameController.instance.DespawnUIScreen(true);
	}
}
