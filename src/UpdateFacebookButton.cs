/*
 * Hides its own object once a Facebook login has succeeded, known either from the stored
 * isFacebookLoginSucessfully flag on enable and start or from a successful OnLoginCompleted event.
 * Hiding the object triggers OnDisable, which removes the event subscription.
 */
using UnityEngine;

public class UpdateFacebookButton : MonoBehaviour {

    private void OnEnable()
    {
        FacebookManager.OnLoginCompleted += OnLoginCompleted;
        if (PlayerPrefs.GetInt("isFacebookLoginSucessfully", 0) == 1)
        {
            UpdateButton();
        }
    }

    private void OnDisable()
    {
        FacebookManager.OnLoginCompleted -= OnLoginCompleted;
    }

    private void OnLoginCompleted(bool isSuccess)
    {
        if(isSuccess)
        {
            UpdateButton();
        }
    }

    // Use this for initialization
    void Start ()
    {
        if (PlayerPrefs.GetInt("isFacebookLoginSucessfully", 0) == 1)
        {
            UpdateButton();
        }
    }

    private void UpdateButton()
    {
        gameObject.SetActive(false);
    }
}
