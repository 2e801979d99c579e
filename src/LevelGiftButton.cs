/*
 * Implements a gift button whose GameObject name carries a level after a hyphen; for example,
 * "Gift-12" yields "12". While enabled, it listens for gift-collected and timer-stopped events. It
 * destroys itself when the collected level matches its own or when the timer stops. Tapping it
 * plays a touch animation and, 0.3 s later, spawns LevelGiftEventScreen with that level string.
 */
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;

public class LevelGiftButton : MonoBehaviour
{
    public GameObject timerObject;
    private Animator thisAnimator;
    private AudioSource thisAudioSource;

    // Use this for initialization
    private void OnEnable()
    {
        // These components are looked up on every enable. The child named "Image" must carry an
        // Animator.
        thisAudioSource = GetComponent<AudioSource>();
        thisAnimator = transform.Find("Image").GetComponent<Animator>();
        // Handlers are added here and removed in OnDisable, so each enable adds exactly one
        // handler per event.
        LevelGiftEventController.OnLevelGiftCollected += LevelGiftEventController_OnLevelGiftCollected;
        LevelGiftEventController.OnLevelGiftTimerStopped += OnLevelGiftTimerCompleted;

    }

    private void OnLevelGiftTimerCompleted()
    {
        Destroy(gameObject);
    }

    void Start()
    {

    }

    public void SetIdleAnimation()
    {
        thisAnimator.SetTrigger("Idle");
        timerObject.SetActive(true);
    }

    public void OnFallDownComplete()
    {
        thisAnimator.SetTrigger("FallDown");
        if (AudioManager.isSoundEnabled)
        {
            thisAudioSource.Play();
        }
        timerObject.SetActive(true);
    }

    private void LevelGiftEventController_OnLevelGiftCollected(string obj)
    {
        // The event argument is compared as a string with the name's second part. A name without a
        // hyphen makes index 1 throw IndexOutOfRangeException.
        string levelNumber = gameObject.name.Split('-')[1];
        if (levelNumber == obj)
        {
            Destroy(gameObject);

        }
    }

    private void LevelGiftEventController_OnLevelGiftTimerCompleted()
    {

        Destroy(gameObject);

    }

    void OnDisable()
    {
        LevelGiftEventController.OnLevelGiftCollected -= LevelGiftEventController_OnLevelGiftCollected;
        LevelGiftEventController.OnLevelGiftTimerStopped -= OnLevelGiftTimerCompleted;
    }

    public void OnGiftButtonClicked(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1);
            thisAnimator.SetTrigger("Touch");
            // Invoke finds its target by string name, so the string must match OpenGiftSceen
            // exactly.
            Invoke("OpenGiftSceen", 0.3f);
        }
    }
    void OpenGiftSceen()
    {
        GameController.instance.SpawnUIScreen("LevelGiftEventScreen", false, 1.75f).GetComponent<LevelGiftEventScreen>().levelNo = gameObject.name.Split('-')[1];

    }


}
