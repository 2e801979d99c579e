/*
 * Fills one goals panel that serves as both the level intro and the pause screen, choosing the
 * variant by whether the GameObject name contains "IntroScreen" or "PauseScreen". Each time it is
 * enabled, it hides all eleven goal sections and schedules the level-number title. It then shows
 * only the sections whose entry in GameController's objectivesList is true. The intro variant also
 * copies the boss bubbles from the gameplay HUD, fills goal counts on a later frame, and picks the
 * customer and cake images from LevelInfo. The pause variant sets its header from a serialized
 * list of text IDs. All children are found by path, so the hierarchy names must match the strings
 * used here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseButton : MonoBehaviour
{
    /// <summary>
    /// Both Animators are switched off every time the panel is enabled and are never switched back
    /// on here.
    /// </summary>
    public Animator BubbleAnim;
    public Animator MixerAnim;
    /// <summary>
    /// Text IDs indexed like objectivesList: the pause variant uses entry i as the header for goal
    /// i, so it needs at least as many entries as objectivesList has.
    /// </summary>
    [SerializeField] string[] ListOfTargetText;
    public static bool isPauseOpen = false;
    private void OnEnable() {
        BubbleAnim.GetComponent<Animator>().enabled = false;
        MixerAnim.GetComponent<Animator>().enabled = false;
        // Sections are numbered 1 to 11, and all are hidden first so goals from an earlier opening
        // never stay visible.
        for (int i = 1; i <= 11; i++)
            transform.Find("Main-Content/Content_" + i).gameObject.SetActive(false);
        // A zero-delay Invoke runs SetTitleText after this method returns, not inside it.
        Invoke("SetTitleText", 0);
        // Level 1 with no special theme always shows only Content_3 and ignores objectivesList.
        if (UserProfile.CurrentLevel == 1 && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            transform.Find("Main-Content/Content_3").gameObject.SetActive(true);
        }
        else
        {
            // Index i maps to section Content_(i+1); for example, objectivesList[10] being true
            // shows Content_11.
            for (int i = 0; i < GameController.instance.objectivesList.Length; i++)
            {
                if (GameController.instance.objectivesList[i])
                {
                    transform.Find("Main-Content/Content_" + (i + 1)).gameObject.SetActive(true);
                    // On the intro panel, index 10 (Content_11) mirrors the boss health bubbles
                    // currently shown under Boss2Health on the gameplay HUD.
                    if (gameObject.transform.name.Contains("IntroScreen") && i == 10)
                    {
                        var bubblesParent = GamePlay_UI.instance.transform.Find("Boss2Health/bubbles");
                        // Each of bubble1 to bubble3 is shown only when the HUD's matching bubble
                        // is active, and it takes both that bubble's sprite and its shine sprite.
                        for (int j = 1; j <= 3; j++)
                        {
                            if (bubblesParent.Find("bubble" + j).gameObject.activeSelf)
                            {
                                transform.Find("Main-Content/Content_11/bubbles/bubble" + j).gameObject.SetActive(true);
                                transform.Find("Main-Content/Content_11/bubbles/bubble" + j).GetComponent<Image>().sprite = bubblesParent.Find("bubble" + j).gameObject.GetComponent<Image>().sprite;
                                transform.Find("Main-Content/Content_11/bubbles/bubble" + j + "/shine").GetComponent<Image>().sprite = bubblesParent.Find("bubble" + j + "/shine").gameObject.GetComponent<Image>().sprite;
                            }
                            else
                            {
                                transform.Find("Main-Content/Content_11/bubbles/bubble" + j).gameObject.SetActive(false);
                            }
                        }
                        // When bubble3 is hidden, the two remaining bubbles are moved to x = -13
                        // and x = 12.
                        if (!transform.Find("Main-Content/Content_11/bubbles/bubble3").gameObject.activeSelf)
                        {
                            transform.Find("Main-Content/Content_11/bubbles/bubble1").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-13, 0);
                            transform.Find("Main-Content/Content_11/bubbles/bubble2").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(12, 0);
                        }
                    }
                    else if (gameObject.transform.name.Contains("IntroScreen"))
                    {
                        // Indexes 1, 2, 4, 5 and 7 show a count; the coroutine gets the 1-based
                        // section number, so index 4 fills Content_5 from objectivesCountList[4].
                        switch (i)
                        {
                            case 1:
                            case 2:
                            case 4:
                            case 5:
                            case 7:
                                StartCoroutine(UpdateIntroObjectiveCount(i+1));
                                break;
                        }
                    }
                    // The header is rewritten for every active goal, so the last active index
                    // decides the final title.
                    if (gameObject.transform.name.Contains("PauseScreen"))
                    {
                        transform.Find("Main-Content/img-Header/txt-Title").GetComponent<Text>().setTextWithID(ListOfTargetText[i]);
                    }
                    // Indexes 2 and 7 (Content_3 and Content_8) show a customer; on the intro
                    // panel, FinalCustomerRnd 0 to 4 turns on that child of Girl, and any other
                    // value turns on none.
                    if (i == 2 || i == 7)
                    {
                        if (gameObject.transform.name.Contains("IntroScreen"))
                        {
                            switch (LevelInfo.instance.FinalCustomerRnd)
                            {
                                case 0: transform.Find("Main-Content/Content_" + (i + 1) + "/Girl").GetChild(0).gameObject.SetActive(true); break;
                                case 1: transform.Find("Main-Content/Content_" + (i + 1) + "/Girl").GetChild(1).gameObject.SetActive(true); break;
                                case 2: transform.Find("Main-Content/Content_" + (i + 1) + "/Girl").GetChild(2).gameObject.SetActive(true); break;
                                case 3: transform.Find("Main-Content/Content_" + (i + 1) + "/Girl").GetChild(3).gameObject.SetActive(true); break;
                                case 4: transform.Find("Main-Content/Content_" + (i + 1) + "/Girl").GetChild(4).gameObject.SetActive(true); break;
                            }
                            // Only Content_3 shows a cake: FinalCakeRnd 1 to 16 selects Cake1 to
                            // Cake16, and any other value, including 0, falls back to Cake1.
                            if (i == 2)
                            {
                                switch (LevelInfo.instance.FinalCakeRnd)
                                {
                                    case 1:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake1;
                                        break;
                                    case 2:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake2;
                                        break;
                                    case 3:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake3;
                                        break;
                                    case 4:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake4;
                                        break;
                                    case 5:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake5;
                                        break;
                                    case 6:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake6;
                                        break;
                                    case 7:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake7;
                                        break;
                                    case 8:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake8;
                                        break;
                                    case 9:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake9;
                                        break;
                                    case 10:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake10;
                                        break;
                                    case 11:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake11;
                                        break;
                                    case 12:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake12;
                                        break;
                                    case 13:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake13;
                                        break;
                                    case 14:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake14;
                                        break;
                                    case 15:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake15;
                                        break;
                                    case 16:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake16;
                                        break;
                                    default:
                                        transform.Find("Main-Content/Content_" + (i + 1) + "/Cake").GetComponent<Image>().sprite = LevelInfo.instance.Cake1;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Yields once before reading, so the count is read on a later frame than OnEnable; contentNo
    /// is 1-based, hence the -1 index.
    /// </summary>
    IEnumerator UpdateIntroObjectiveCount(int contentNo)
    {
        yield return new WaitForSeconds(0);
        transform.Find("Main-Content/Content_" + contentNo + "/obj_count/txt_obj_count").GetComponent<Text>().text = "" + GamePlay.instance.objectivesCountList[contentNo - 1];
    }

    /// <summary>
    /// Collapses the panel to zero scale, hiding it without deactivating it.
    /// </summary>
    void PuseHintAnimation()
    {
        GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
    }

    // Set TOP title 
    public void SetTitleText()
    {
        // Replaces the ### placeholder in the txt_level text with the current level number.
        transform.Find("Main-Content/LevelBanner/txt-LevelNo").gameObject.GetComponent<Text>().setFormattedTextWithID("txt_level", new TextFormation("###", UserProfile.CurrentLevel.ToString()));
    }

    // PauseScreen Close
    public void PauseScreenClose()
    {
        gameObject.SetActive(false);
    }
}
