/*
 * Writes the rescue coin count into this object's Text on enable: 12, plus 3 per rescue already
 * used this level (two uses give 18).
 */
using UnityEngine;
using UnityEngine.UI;

public class RescueCoinValue : MonoBehaviour
{
    private void OnEnable()
    {
        int RescueCoinCount = 12;
        if (GamePlay_UI.instance.RescueUseCountInLevel > 0)
        {
            RescueCoinCount = 12 + (GamePlay_UI.instance.RescueUseCountInLevel * 3);
        }

        transform.GetComponent<Text>().text = RescueCoinCount.ToString();
    }
}
