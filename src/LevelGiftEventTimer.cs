/*
 * Text label that mirrors the event countdown as HH:MM:SS, subscribed to
 * LevelGiftEventTimerController while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LevelGiftEventTimer : MonoBehaviour
{
    public Text txtTimer;

    void OnEnable()
    {
        LevelGiftEventTimerController.OnLevelGiftTimerUpdateEvent += LevelGiftEventTimerController_OnLevelGiftTimerUpdateEvent;
        if (txtTimer == null)
            txtTimer = GetComponent<Text>();

        double seconds = LevelGiftEventTimerController.Instance.RemainingTime;
        // Formats the current value right away, so the label is filled before the next tick; 3725
        // seconds shows as "01:02:05".
        LevelGiftEventTimerController_OnLevelGiftTimerUpdateEvent(((int)seconds / 3600).ToString("00") + ":" + (((int)seconds % 3600) / 60).ToString("00") + ":" + (((int)seconds % 3600) % 60).ToString("00"));
    }

    private void LevelGiftEventTimerController_OnLevelGiftTimerUpdateEvent(string obj)
    {
        txtTimer.text = obj;
    }

    void OnDisable()
    {
        LevelGiftEventTimerController.OnLevelGiftTimerUpdateEvent -= LevelGiftEventTimerController_OnLevelGiftTimerUpdateEvent;
    }
}
