/*
 * Runs the tournament quit-confirmation popup. On enabling it marks the level map and picks the
 * infinite-life image or the -1 label, and its two buttons either resume play or quit into the
 * level-failed screen. IsLevelFailOpen links OnQuit to OnDisable: OnQuit sets it before
 * despawning, so a disabled popup leaves GamePlay.IsLevelComplete true for the failed screen
 * instead of clearing it.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class LevelTournament_QuitConfirmLevel : MonoBehaviour
{
	private bool IsLevelFailOpen;

	public Transform LevelContainer;

	public Sprite icon_CurrentLevel;

	public Sprite icon_CompletedLevel;

	public Sprite icon_HardLevel;

	private void OnEnable()
	{
		DisplayLevelStatus();
		// Only the infinite timer swaps the -1 label for the infinite image; unlike on the failed
		// screen, the lives count plays no part.
		if (Singleton<LifeController>.Instance.isInfiniteTimer)
		{
			base.transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(false);
			base.transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(true);
		}
		else
		{
			base.transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(true);
			base.transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(false);
		}
	}

	private void OnDisable()
	{
		if (!IsLevelFailOpen)
		{
			GamePlay.IsLevelComplete = false;
		}
	}

	public void OnQuitButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Pink_type_1, true);
			Invoke("OnQuit", 0.3f);
		}
	}

	/// <summary>
	/// The flags are set before DespawnUIScreen, so OnDisable already sees them if despawning
	/// disables this object. The level-failed screen is then spawned with the values 1.2 and 0.4
	/// passed as delays.
	/// </summary>
	private void OnQuit()
	{
		IsLevelFailOpen = true;
		GamePlay.IsLevelComplete = true;
		GameController.instance.IsLevelQuitPressed = true;
		GamePlay_UI.instance.onLevelFailed();
		GameController.instance.DespawnUIScreen(true);
		GameController.instance.SpawnUIScreenWithDealy("LevelTournament_5_LevelFailed", 1.2f, 0.4f, false);
	}

	/// <summary>
	/// Uses the same walk and name parse as the failed screen but measures against
	/// UserProfile.Theme_LastUnlokedLevel. Hard levels up to and including it get the hard icon,
	/// with a check mark on all but the last unlocked one. Earlier levels get the completed icon
	/// and a check mark, and the last unlocked level gets the current-level icon with no check.
	/// Later levels show neither icon nor check.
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
				if (SetHardLevelData.instance.HardThemeLevelList.Contains(levelNumber) && levelNumber <= UserProfile.Theme_LastUnlokedLevel)
				{
					item.Find("enable").gameObject.SetActive(true);
					if (levelNumber == UserProfile.Theme_LastUnlokedLevel)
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
				else if (levelNumber < UserProfile.Theme_LastUnlokedLevel)
				{
					item.Find("enable").gameObject.SetActive(true);
					item.Find("checkMark").gameObject.SetActive(true);
					item.Find("enable").GetComponent<Image>().sprite = icon_CompletedLevel;
					item.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.5803922f, 0.35686275f, 0f);
				}
				else if (levelNumber == UserProfile.Theme_LastUnlokedLevel)
				{
					item.Find("enable").gameObject.SetActive(true);
					item.Find("checkMark").gameObject.SetActive(false);
					item.Find("enable").GetComponent<Image>().sprite = icon_CurrentLevel;
					item.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.12156863f, 0.4392157f, 0f);
				}
				else
				{
					item.Find("enable").gameObject.SetActive(false);
					item.Find("checkMark").gameObject.SetActive(false);
					item.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.34901962f, 0.34901962f, 0.34901962f);
				}
			}
		}
	}

	private void levelFailOpen()
	{
	}

	public void OnCloseButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
			Invoke("OnClose", 0.3f);
		}
	}

	/// <summary>
	/// Resuming undoes the pause: IsLevelComplete goes back to false and isFire to true before the
	/// popup is despawned.
	/// </summary>
	private void OnClose()
	{
		GamePlay.IsLevelComplete = false;
		GamePlay.isFire = true;
		GameController.instance.DespawnUIScreen(true);
	}
}
