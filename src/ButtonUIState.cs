/*
 * Drives a button's Animator. It pops the button in from zero scale with an "Enter" trigger after
 * initDelay and fires "Pressed" on a left click. When HighlightDelay is positive, it fires
 * "Highlight" first after that delay and then every HighlightDelayInterval seconds. All timing
 * uses Invoke by method name, and OnDisable cancels pending calls so a hidden button stops
 * triggering.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonUIState : MonoBehaviour, IPointerDownHandler {

    /// <summary>
    /// Holds the first instance whose Awake runs; later instances leave it unchanged.
    /// </summary>
    public static ButtonUIState instance;

    private Animator animator;

    [SerializeField] private bool doAnimationScaleZero;

    [SerializeField] private bool isShopScreenAnimation;

    [TooltipAttribute("This value include hightlight animation duration also, Value 0 means no highlight")]
    [SerializeField]
    private float HighlightDelay;

    [SerializeField]
    private float HighlightDelayInterval = 8f;
    public float initDelay = 0.5f;
    public bool animateOnEnable = true;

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
            // Without an Animator, the component removes itself from the object.
            Destroy(GetComponent<ButtonUIState>());
        }
    }

    void Start()
    {
        // With animateOnEnable off, the pop-in happens once at Start instead of on every enable;
        // StartAnimationAfterDelay is the other way to run it.
        if (!isShopScreenAnimation && !animateOnEnable)
        {
            transform.localScale = new Vector3(0, 0, 1);
            Invoke("EnterInitState", initDelay);
        }
    }

    void OnEnable()
    {
        if (!isShopScreenAnimation)
        {
            if (animateOnEnable)
            {
                transform.localScale = new Vector3(0, 0, 1);
                Invoke("EnterInitState", initDelay);
            }

            if (HighlightDelay > 0)
            {
                Invoke("HighlightButton", HighlightDelay);
            }
        }
    }

    void OnDisable()
    {
        if (doAnimationScaleZero)
            transform.localScale = new Vector3(0, 0, 1);

        if (IsInvoking("HighlightButton"))
            CancelInvoke("HighlightButton");

        if (IsInvoking("EnterInitState"))
            CancelInvoke("EnterInitState");
    }

    public void StartAnimationAfterDelay()
    {
        if (animateOnEnable)
        {
            transform.localScale = new Vector3(0, 0, 1);
            Invoke("EnterInitState", initDelay);
        }

        if (HighlightDelay > 0)
        {
            Invoke("HighlightButton", HighlightDelay);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

        // Cancelling restarts the highlight timer from the press: with HighlightDelay 3, the next
        // highlight comes 3 s after the latest tap.
        CancelInvoke("HighlightButton");
        TriggerState("Pressed");
        if (HighlightDelay > 0)
        {
            Invoke("HighlightButton", HighlightDelay);
        }
    }

    void EnterInitState()
    {
        if (animator != null)
        {
            animator.SetTrigger("Enter");
        }
    }

    void TriggerState(string state)
    {
        if (animator != null)
        {
            animator.SetTrigger(state);
        }
    }

    void HighlightButton()
    {
        // Cancel-then-invoke keeps a single pending highlight, which repeats every
        // HighlightDelayInterval (8 s by default).
        CancelInvoke("HighlightButton");
        TriggerState("Highlight");
        Invoke("HighlightButton", HighlightDelayInterval);
    }
}
