/*
 * Confirmation for leaving a level. On enable, it shows either a crown-tournament crown or the
 * life cost of quitting, sized for infinite or counted lives. Quit marks the level complete and
 * quit-pressed, despawns this screen and spawns LevelFail after a 0.2 second delay. Close clears
 * the complete flag, sets GamePlay.isFire and despawns. IsLevelFailOpen tells OnDisable whether
 * the quit path ran, so it resets IsLevelComplete only when the screen was left without quitting.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class QuitConfirmLevel : MonoBehaviour
{
    /// <summary>
    /// True after OnQuit, so that OnDisable does not clear the IsLevelComplete that OnQuit set.
    /// </summary>
    bool IsLevelFailOpen = false;
	/// <summary>
	/// Three crown sprites: tournament levels 1 and 2 use entry 0, levels 3 and 4 use entry 1, and
	/// level 5 uses entry 2.
	/// </summary>
	[SerializeField]Sprite[] CrownArray;
	Transform CrownObject;
    void OnEnable()
    {
		if(transform.Find("Main-Content/CrownImage")){
			CrownObject = transform.Find("Main-Content/CrownImage");
		}
    	// The crown needs a running tournament, a tournament level of at least 1, the current
    	// level being the last unlocked one, and the last played level not being the final level.
    	if (Singleton<CrownTournamentManager>.Instance != null && CrownTournamentManager.IsCrownTournamentRunning && PlayerPrefs.GetInt("CrownTournamentLevel",0) >= 1
    		 && UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel && PlayerPrefs.GetInt("LastPlayedLevel") != UserProfile.TotalLevels)
    	{
    		if(PlayerPrefs.GetInt("CrownTournamentLevel",0) != 0){
				switch(PlayerPrefs.GetInt("CrownTournamentLevel",0)){
					case 1:
					case 2:
						CrownObject.GetComponent<Image>().sprite = CrownArray[0];
                        // The scale is set before SetNativeSize, which resizes the rect to the
                        // sprite's pixel size, so the scale multiplies that size.
                        CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.75f,0.75f);
                        CrownObject.GetComponent<Image>().SetNativeSize();
						break;

					case 3:
					case 4:
						CrownObject.GetComponent<Image>().sprite = CrownArray[1];
                        CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.75f,0.75f);
                        CrownObject.GetComponent<Image>().SetNativeSize();
						break;

					case 5:
						CrownObject.GetComponent<Image>().sprite = CrownArray[2];
                        CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.7f,0.7f);
                        CrownObject.GetComponent<Image>().SetNativeSize();
						break;

				}
			}
		}
		else{
            // With infinite lives, the -1 text and the quit message are hidden and the panel is
            // 597 by 545; otherwise both are shown and the panel is 597 by 624.
            if (Singleton<LifeController>.Instance.isInfiniteTimer)
            {
                transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(false);
                transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(true);
                transform.Find("Main-Content/txt-QuitMsg").gameObject.SetActive(false);
                transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(597, 545);
            }
            else
            {
                transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(true);
                transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(597, 624);
                transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(false);
                transform.Find("Main-Content/txt-QuitMsg").gameObject.SetActive(true);
            }

            // Full (5) or infinite lives leave the bottom pattern icons as they are.
            if (!Singleton<LifeController>.Instance.isInfiniteTimer && Singleton<LifeController>.Instance.livesCount != 5)
            {
                // Children 0 to livesCount are shown and livesCount+1 to 4 are hidden; for
                // example, livesCount 2 shows children 0 to 2 and hides 3 and 4, so one more icon
                // than the remaining lives appears.
                for (int i = 0; i < Singleton<LifeController>.Instance.livesCount + 1; i++)
                {
                    transform.Find("Main-Content/img-BottomPatterm").GetChild(i).GetChild(0).gameObject.SetActive(true);
                }

                if (Singleton<LifeController>.Instance.livesCount < 5)
                {
                    for (int i = Singleton<LifeController>.Instance.livesCount + 1; i < 5; i++)
                    {
                        transform.Find("Main-Content/img-BottomPatterm").GetChild(i).GetChild(0).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    void OnDisable()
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

    void OnQuit()
    {
        IsLevelFailOpen = true;
        // The flags are set before DespawnUIScreen, so if despawning disables this object,
        // OnDisable already sees IsLevelFailOpen.
        GamePlay.IsLevelComplete = true;
        GameController.instance.IsLevelQuitPressed = true;
        GameController.instance.DespawnUIScreen(true);
        GameController.instance.SpawnUIScreenWithDealy("LevelFail", 1, 0.2f,false);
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

    void OnClose()
    {
        GamePlay.IsLevelComplete = false;
        GamePlay.isFire = true;
        GameController.instance.DespawnUIScreen(true);
    }
}
