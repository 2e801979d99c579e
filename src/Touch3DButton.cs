/*
 * Keeps a toggle button's sprite in step with AudioManager's 3D-touch setting. While enabled,
 * clicks toggle the setting and AudioManager's change event swaps the sprite. OnDisable removes
 * both hooks so a disabled button stays unsubscribed.
 */
using LannoLin;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class Touch3DButton : MonoBehaviour
{
    public Button btn3dTouch;
    public Image btnTouchImage;
    public Sprite touch3dOnSprite;
    public Sprite touch3dOffSprite;

    private void OnEnable()
    {
        AudioManager.On3DTouchStatusChangedEvent += On3DTouchStatusChanged;
        btn3dTouch.onClick.AddListener(On3DTouchButtonClicked);
        // Sets the sprite at once, since the setting may have changed while this button was
        // disabled.
        init3DTouchStatus();
    }
    private void OnDisable()
    {
        AudioManager.On3DTouchStatusChangedEvent -= On3DTouchStatusChanged;
        btn3dTouch.onClick.RemoveListener(On3DTouchButtonClicked);
    }
    private void On3DTouchButtonClicked()
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(btn3dTouch,GameUIController.ButtonType.Orange_Circle, true);
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.5f);
            AudioManager.Toggle3DTouchStatus();
        }
    }
    private void init3DTouchStatus()
    {
        btnTouchImage.sprite = AudioManager.is3DTouchEnabled
            ? touch3dOnSprite : touch3dOffSprite;
    }
    private void On3DTouchStatusChanged(bool is3DTouchEnabled)
    {
        // Reads AudioManager's flag rather than the event argument.
        btnTouchImage.sprite = AudioManager.is3DTouchEnabled
            ? touch3dOnSprite : touch3dOffSprite;
    }
}
