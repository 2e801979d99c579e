/*
 * Shows the localized next-free-spin text with its ##:##:## placeholder replaced by Spin_Timer's
 * broadcasts, listening only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Spin_TimerText : MonoBehaviour
{
    public Text spinText;
    void OnEnable()
    {
        Spin_Timer.OnSpinTimerTextUpdate += UpdateSpinTimerText;
        spinText = transform.GetComponent<Text>();
        spinText.text = LocaleManager.Instance.GetTextFromID("txtNextFreeSpin").Replace("##:##:##", "00:00:00");
    }
    void UpdateSpinTimerText(string obj)
    {
        if (spinText != null)
            spinText.text = LocaleManager.Instance.GetTextFromID("txtNextFreeSpin").Replace("##:##:##", obj);
        // At zero the countdown text hides itself and the sibling spin button's label switches to
        // the txtFreeBubbles text.
        if (spinText != null && obj == "00:00:00")
        {
            spinText.gameObject.SetActive(false);
            transform.parent.Find("btn-Spin/txt-Win").GetComponent<Text>().setTextWithID("txtFreeBubbles");
        }
    }
    void OnDisable()
    {
        Spin_Timer.OnSpinTimerTextUpdate -= UpdateSpinTimerText;
    }
}
