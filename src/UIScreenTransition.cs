/*
 * Plays the spawn and despawn animations of a UI screen through its Animator and DOTween
 * animations, with extra tweens for certain screens matched by GameObject name. It also moves a
 * pooled "board particles" effect into the screen and back out. Animation is turned off when no
 * Animator controller is assigned. In that case the despawn reports to GameController straight
 * away instead of waiting for UIScreenBehaviour on animator state exit.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using LannoLin;
using LannoLin.Controllers;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent (typeof (Animator))]
public class UIScreenTransition : MonoBehaviour {

	GameObject boardparticle;
	Animator transitionAnimator;

    public bool doAnimateOnDespawn = true;
    public bool doAnimateOnSpawn = true;
    public bool DoPlayPopupSound = true;
    public bool DoShowPopupParticle = true;

	// Use this for initialization
	void Awake () {
		transitionAnimator = GetComponent<Animator>();
        // Without a runtime controller the triggers below would have nothing to drive, so both
        // animation flags are cleared here.
        if (transitionAnimator == null || transitionAnimator.runtimeAnimatorController == null)
        {
            doAnimateOnSpawn = false;
            doAnimateOnDespawn = false;
        }
	}

    IEnumerator CompleteScreenSpawn()
    {
        // Waits until the end of the frame before setting the animator bool and trigger.
        yield return new WaitForEndOfFrame();
        if (doAnimateOnSpawn)
        {
            transitionAnimator.SetBool("doAnimateOnSpawn", doAnimateOnSpawn);
            if( gameObject.name == "Rescue_New" ) {
                // DOTween animations with id "0" play the spawn motion. Id "1" plays the despawn
                // motion in CompleteScreenDespawn.
                transform.Find ( "Main-Content" ).GetComponent<DOTweenAnimation> ().DORestartById ( "0" );
                transform.Find ( "img-Blackout" ).GetComponent<DOTweenAnimation> ().DORestartById ( "0" );
                transform.Find ( "ShopContent" ).GetComponent<DOTweenAnimation> ().DORestartById ( "0" );
            }
            transitionAnimator.SetTrigger("OnSpawn");
        }
    }

    void PopupTransitionSound()
    {
        if (AudioManager.isSoundEnabled && DoPlayPopupSound)
        {
            GameUIController.instance.PlayPopupSound();
        }
    }

    public void OnScreenDeSpawnPopupParticle()
    {

        if (DoShowPopupParticle && this.gameObject != null && transform.Find("Main-Content/board particles") != null)
        {
            // The particle is hidden and moved back under the UI canvas, so it is not carried away
            // or destroyed with the closing screen.
            transform.Find("Main-Content/board particles").gameObject.SetActive(false);
            transform.Find("Main-Content/board particles").SetParent(GameController.instance.UICanvas.transform);
        }
    }

	public void OnScreenSpawnPopupParticle(){
        if (DoShowPopupParticle && this.gameObject != null)
        {
            // A particle is spawned from the pool under the UI canvas, then found through this
            // screen's parent, activated and reparented into Main-Content.
            boardparticle = ParticleSpawner.ParticlePool.Spawn("board particles").gameObject;
            boardparticle.transform.SetParent(GameController.instance.UICanvas.transform);

            if (boardparticle != null)
            {
                transform.parent.Find("board particles").gameObject.SetActive(true);
                transform.parent.Find("board particles").SetParent(transform.Find("Main-Content"));
                transform.Find("Main-Content/board particles").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 5, 0);
                // The particle is scaled to the content size. Example: a 510 × 440 Main-Content
                // gives a scale of 5 × 4.
                transform.Find("Main-Content/board particles").GetComponent<RectTransform>().localScale = new Vector2(transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta.x / 102, transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta.y / 110);
            }
        }
	}
    public void CompleteScreenDespawn()
    {
        if (doAnimateOnDespawn)
        {
            transitionAnimator.SetBool("doAnimatedOnDespawn", doAnimateOnDespawn);
            if (transform.Find("Main-Content").GetComponent<DOTweenAnimation>())
            {
                transform.Find("Main-Content").GetComponent<DOTweenAnimation>().DORestartById("1"); ;
            }
            if (gameObject.name == "LevelComplete" || gameObject.name == "LevelFail" || gameObject.name == "Boost" || gameObject.name == "LevelCompleteFinish")
            {
                transform.Find("FaceBook-FriendList").gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
            }
            if(gameObject.name == "SilverCoinShop_2")
            {
                transform.Find("Coins").gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
            }
            if (gameObject.name == "InGamePowerPurchase" || gameObject.name == "NoLifeLeft" || gameObject.name == "Boost" || gameObject.name == "LevelTournament_5_Boost" || gameObject.name=="LevelTournament_10_Boost")
            {
                transform.Find("TotalCoin").gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
            }
            if( gameObject.name == "Rescue_New")
            {
                // The blackout is made transparent at once. GameController's
                // OnUIScreenRescueDespawnDone coroutine then runs alongside the animator trigger.
                transform.Find ( "img-Blackout" ).GetComponent<Image>().color = new Color ( 0f, 0f, 0f, 0f );
                transform.Find ( "Main-Content" ).GetComponent<DOTweenAnimation> ().DORestartById ( "1" );
                transform.Find ( "ShopContent" ).GetComponent<DOTweenAnimation> ().DORestartById ( "1" );
                GameController.instance.StartCoroutine ("OnUIScreenRescueDespawnDone", gameObject );
            }
            transitionAnimator.SetTrigger("OnDespawn");
        }
        else if (gameObject.name != "LevelCompleteFinish")
        {
            GameController.instance.OnUIScreenScreenDespawnDone(gameObject);
        }

        // LevelCompleteFinish reports its despawn straight away even when it is animated.
        if (gameObject.name == "LevelCompleteFinish")
        {
            GameController.instance.OnUIScreenScreenDespawnDone(gameObject);
        }
	}
}
