/*
 * Shows a tournament help popup whose message depends on the level's star count. Stars already
 * earned appear still, and the remaining ones appear with a tween. Closing waits half a second for
 * the button tap to play before the screen is despawned.
 */
using LannoLin.Controllers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tournament_Help : MonoBehaviour
{
    [SerializeField] GameObject StarContent;
    [SerializeField] Text txtHelp;

    List<GameObject> lstRemainingStars = new List<GameObject>();

    public LevelData thisLevelData;

    void Start()
    {
        if (thisLevelData.LevelStar == 3)
            txtHelp.text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_STR_Tournament_Help1");
        else if (thisLevelData.LevelStar == 2)
            txtHelp.text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_STR_Tournament_Help2");
        else
            txtHelp.text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_STR_Tournament_Help3");

        // Stars 1 to LevelStar are shown as they are, and the rest are collected for animation.
        // With LevelStar 1, for example, Star_2 and Star_3 play their tween with id "0".
        for (int i = 1; i <= 3; i++)
        {
            if(i <= thisLevelData.LevelStar)
            {
                StarContent.transform.Find("Star_"+i).gameObject.SetActive(true);
            }
            else
            {
                lstRemainingStars.Add(StarContent.transform.Find("Star_" + i).gameObject);
            }
        }
       
        if (lstRemainingStars.Count > 0)
        {
            foreach (var star in lstRemainingStars)
            {
                star.SetActive(true);
                star.GetComponent<DG.Tweening.DOTweenAnimation>().DOPlayById("0");
            }
                
        }
    }

    public void OnCloseButtonClicked(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            // Input is disabled for the same 0.5 seconds that the Invoke below waits before
            // OnClose runs.
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1, true);
            Invoke("OnClose",0.5f);
        }
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }
}
