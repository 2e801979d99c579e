/*
 * Age and privacy prompt that marks GameController's side panel as open for as long as it is
 * enabled. OK plays the tap effect, blocks input and, 0.3 seconds later, reads the stored age and
 * reports it to the main menu loader. It then closes and starts the main screen's logo animation.
 * The privacy link opens the policy page through Application.OpenURL after 0.3 seconds.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPop : MonoBehaviour
{
    public GameObject btnOk;
    public GameObject  BottomPanel;
    void Start()
    {
    }
	void LogAgePopupOpened()
	{
        btnOk.GetComponent<Animator>().enabled = false;
        btnOk.GetComponent<ButtonUIState>().enabled = false;
	}
  void OnEnable()
    {
        GameController.instance.isSidePanelOpen = true;
    }

    void OnDisable() {
        GameController.instance.isSidePanelOpen = false;
    }

    public void OKPressed(Transform button)
    {
        if(InputController.canInput)
        {
        GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);

        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
         Invoke("Enterdetails",0.3f);
        }
    }

    void Enterdetails(){

        // GetInt returns 0 when userage was never saved, which takes the else branch.
        int age = PlayerPrefs.GetInt("userage");

       // The non-personalized ads flag is set to 1 whatever the age.
       PlayerPrefs.SetInt("NonPersonalizedAds",1);
        // Ages of 17 and above are sent to Firebase; 16 or less turns AWSSync off and does not
        // report the age.
        if(age>16){
             Constants.isAgeAbove13 = true;
             FirebaseController.Instance.SetUserAge(age);
              GameObject.Find("Main Camera").GetComponent<MainMenuDataLoadAsync>().UserAgeFetched(true);
        }
        else{
             Constants.AWSSync = false;
             Constants.isAgeAbove13 = false;
             GameObject.Find("Main Camera").GetComponent<MainMenuDataLoadAsync>().UserAgeFetched(false);
        }

      Invoke("OnClose",0.1f);
      // Needs a MainScreen sibling under the same parent; its logo coroutine is started by name,
      // and the close runs 0.1 seconds later.
      transform.parent.Find("MainScreen").GetComponent<MainScreen>().StartCoroutine("PlayMainMenuLogoAnim");

    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

  public void onPrivacyPolicyClicked(){
      Invoke("OpenURL", 0.3f);
    }

  void OpenURL(){
   Application.OpenURL("https://www.lannolin.com/privacypolicy.html");

  }
}
