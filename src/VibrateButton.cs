/*
 * Keeps the vibration toggle button in step with AudioManager. The click listener and the status
 * event handler are added on enable and removed on disable, so they do not pile up across enable
 * cycles. A click only asks AudioManager to toggle; the sprite changes when the status event comes
 * back, and it is also set from the current state on enable.
 */
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;

public class VibrateButton : MonoBehaviour
{
    public Button btnVibrate;
    public Image btnVibrateImage;
    public Sprite vibrateOnSprite, vibrateOffSprite;

    private void OnEnable()
    {
        AudioManager.OnVibrateStatusChangedEvent += OnVibrateStatusChanged;
        btnVibrate.onClick.AddListener(OnVibrateButtonClicked);
        initVibrateStatus();
    }

    private void OnDisable()
    {
        AudioManager.OnVibrateStatusChangedEvent -= OnVibrateStatusChanged;
        btnVibrate.onClick.RemoveListener(OnVibrateButtonClicked);
    }

    private void OnVibrateButtonClicked()
    {
        if(InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(btnVibrate, LannoLin.Controllers.GameUIController.ButtonType.Orange_Circle, true);
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            // The sprite is not changed here; OnVibrateStatusChanged updates it when AudioManager
            // raises its event.
            AudioManager.ToggleVibrateStatus();
        }
    }

    private void initVibrateStatus()
    {
        btnVibrateImage.sprite = AudioManager.isVibrateEnabled ? vibrateOnSprite : vibrateOffSprite;
    }

    private void OnVibrateStatusChanged(bool isVibrateEnabled)
    {
        // Takes the state from AudioManager.isVibrateEnabled instead of the value passed with the
        // event.
        btnVibrateImage.sprite = AudioManager.isVibrateEnabled ? vibrateOnSprite : vibrateOffSprite;
    }
}
