/*
 * The age field of the age and privacy popup (PolicyPopupNew): the age the player types is saved
 * under "userage", which PrivacyPop reads when OK is pressed.
 */
using UnityEngine;

public class AgeInputField : MonoBehaviour
{
    public void OnAgeChanged(string age)
    {
        int value;
        if (int.TryParse(age, out value))
        {
            PlayerPrefs.SetInt("userage", value);
        }
    }
}
