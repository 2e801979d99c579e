/*
 * Shows and toggles the global sound setting. While enabled, it listens for AudioManager's status
 * event so the icon follows any change, and a press flips the setting.
 */
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;

public class SoundButton : MonoBehaviour
{
    [SerializeField]
    Button btn_Sound;
    public Image img_Icon;
    [SerializeField]
    Sprite OnSound, OffSound;
    /// <summary>
    /// The icon is re-read on every enable because the handler is detached while disabled and would
    /// miss changes made then.
    /// </summary>
    void OnEnable()
    {
        AudioManager.OnSoundStatusChangedEvent += OnchangeSoundIcon;
        InitSoundStatus();
    }

    void OnDisable()
    {
        AudioManager.OnSoundStatusChangedEvent -= OnchangeSoundIcon;
    }

    public void OnSoundbuttonPress()
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(btn_Sound, GameUIController.ButtonType.Orange_Circle, true);
            // The half-second input lock stops a double tap from toggling the setting twice.
            InputController.Instance.DisableInputForDelay(0.5f);
            AudioManager.ToggleSoundStatus();
        }
    }

    void OnchangeSoundIcon(bool isSoundEnabled)
    {
        img_Icon.sprite = isSoundEnabled ? OnSound : OffSound;
    }
    public void InitSoundStatus()
    {
        img_Icon.sprite = AudioManager.isSoundEnabled ? OnSound : OffSound;
    }
}
