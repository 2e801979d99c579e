/*
 * Drives a modal help popup. VisiblePopup fades in a black backdrop, enables the content and plays
 * the spawn animation, then adds a particle board once the fade finishes. Escape, the OK button
 * and the Yes/No buttons all close it the same way: the backdrop fades out, the despawn animation
 * is triggered and, 0.6 s later, GamePlay is asked to remove the help. Yes and No also store a 3D
 * touch availability flag with AudioManager before closing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LannoLin.Controllers;

public class HelpLevel3 : MonoBehaviour
{
    public static HelpLevel3 Instance;
    public GameObject MainContent;
    public GameObject BlackImage;

    private void Awake()
    {
        // A second copy destroys its own GameObject, so Instance keeps pointing at the first one.
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (InputController.canInput)
            {
                // Input is disabled for 1.5 s before the popup starts closing.
                Singleton<InputController>.Instance.DisableInputForDelay(1.5f);
                DestroyPopup();
            }
        }
    }


    private void DestroyPopup()
    {
        BlackImage.transform.GetComponent<Image>().DOFade(0.0f, 0.4f);
        gameObject.GetComponent<Animator>().SetTrigger("OnDespawn");
        // StartCoroutine and Invoke in this class find their targets by method name string, so
        // renaming DestroyHelp or OnclickOkButton breaks these calls.
        StartCoroutine("DestroyHelp");
    }

    public void VisiblePopup(string LevelDesc)
    {
        BlackImage.transform.GetComponent<Image>().DOFade(1.0f, 0.4f).OnComplete(() =>
        {
            GameObject bParticles = (GameObject)Instantiate(Resources.Load("Prefabs/Help/board particles_help"), transform);
            // The particle scale follows the content size divided by 102 and 110. For example,
            // content of 510 by 550 gives a scale of 5 by 5.
            bParticles.GetComponent<RectTransform>().localScale = new Vector2(MainContent.GetComponent<RectTransform>().sizeDelta.x / 102.0f, MainContent.GetComponent<RectTransform>().sizeDelta.y / 110.0f);
        });
        MainContent.gameObject.SetActive(true);
        gameObject.GetComponent<Animator>().SetTrigger("OnSpawn");
    }

    public void OkButtonClick()
    {
        if (MainContent.transform.Find("OkButton"))
        {
            GameUIController.instance.OnButtonTap(MainContent.transform.Find("OkButton").GetComponent<Button>(), GameUIController.ButtonType.Orange_Circle);
        }
        // The 0.3 s delay gives the tap feedback time to play before closing. canInput is only
        // checked when the delayed call runs, not at tap time.
        Invoke("OnclickOkButton", 0.3f);
    }
    private void OnclickOkButton()
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(.4f);
            BlackImage.transform.GetComponent<Image>().DOFade(0.0f, 0.4f);
            gameObject.GetComponent<Animator>().SetTrigger("OnDespawn");
            StartCoroutine("DestroyHelp");
        }
    }
    public void YesButton(Button button)
    {
        GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle);
        Invoke("OnclickOkButton", 0.3f);
        AudioManager.Update3DTouchAvailableStatus(true);
    }
    public void NoButton(Button button)
    {
        GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle);
        Invoke("OnclickOkButton", 0.3f);
        AudioManager.Update3DTouchAvailableStatus(false);
    }

    public void TransitionsoundPlay()
    {
        GameUIController.instance.PlayPopupSound();
    }

    IEnumerator DestroyHelp()
    {
        // Waiting 0.6 s outlasts the 0.4 s backdrop fade, so the help is removed only after the
        // fade ends.
        yield return new WaitForSeconds(0.6f);
        GamePlay.instance.DestroyHelp();
    }
}
