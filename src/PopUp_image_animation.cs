/*
 * Animates a pop-up through Animator triggers. Every enable collapses the object to zero scale and
 * then fires Enter after initDelay, while the pause screen's despawn event fires Exit. The
 * animator runs on unscaled time, so it still plays when Time.timeScale is 0, as PauseTime sets
 * it. The event handler is added in OnEnable and removed in OnDisable, so each enabled object
 * holds one subscription.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUp_image_animation : MonoBehaviour
{
    /// <summary>
    /// Holds only the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    public static PopUp_image_animation instance;
    public float initDelay = 0.5f;
    private Animator animator;
    public bool animateOnEnable = true;
    public bool DoscaleZeroOndisable = false;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (GetComponent<Animator>())
        {
            animator = GetComponent<Animator>();
        }
        else
        {
            // Without an Animator, the component removes itself.
            Destroy(GetComponent<PopUp_image_animation>());
        }
    }

    void Start()
    {
        // When animateOnEnable is false, the first Enter comes from Start instead; OnDisable sets
        // the flag back to true, so later enables animate from OnEnable.
        if (!animateOnEnable)
            StartCoroutine(EnterInitStateAfterDelay());
    }

    void OnEnable()
    {
        transform.localScale = new Vector3(0, 0, 1);
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        if (animateOnEnable)
            StartCoroutine(EnterInitStateAfterDelay());
        Pause.OnPopUpObjectPauseScreenDespawn += Pause_OnPopUpObjectPauseScreenDespawn;
    }

    void Pause_OnPopUpObjectPauseScreenDespawn()
    {
        // Exit is skipped while the help screen is open.
        if (animator != null && !GamePlay.instance.IsHelpOpen)
            Invoke("ExitInitState", 0);
    }

    void ExitInitState()
    {
        animator.SetTrigger("Exit");
    }

    void GameController_OnPopUpObjectDespawn()
    {
        if (animator != null)
            animator.SetTrigger("Exit");
    }

    void OnDisable()
    {
        transform.localScale = new Vector3(0, 0, 1);
        Pause.OnPopUpObjectPauseScreenDespawn -= Pause_OnPopUpObjectPauseScreenDespawn;
        animateOnEnable = true;
    }

    public void StateExit()
    {
        animator.SetTrigger("Exit");
    }

    IEnumerator exitstate()
    {
        yield return new WaitForSeconds(3f);
        animator.SetTrigger("Exit");
    }

    void EnterInitState()
    {
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        TriggerState("Enter");
    }

    private IEnumerator EnterInitStateAfterDelay()
    {
        yield return new WaitForSecondsRealtime(initDelay);
        EnterInitState();
    }

    void TriggerState(string state)
    {
        animator.SetTrigger(state);
    }
}
