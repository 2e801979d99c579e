/*
 * Gates player input through a static flag and turns the Escape key, which Unity also reports for
 * the Android back button, into an OnDespawnUIScreen(false) event. canInput reads false while
 * isLoading is set, whatever _canInput holds. DisableInputForDelay blocks input and a coroutine
 * restores it after a real-time delay; DisableInput cancels that coroutine, so input stays off
 * until EnableInput.
 */
namespace LannoLin.Controllers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class InputController : Singleton<InputController>
    {
        public static InputController instance { get { return Instance; } }
        private static bool _canInput = true;
        public static bool isLoading;

        public static bool canInput
        {
            get
            {
                return (isLoading ? false : _canInput);
            }
        }

        public static event Action<bool> OnDespawnUIScreen;

        private void Update()
        {
            // Back is raised only when input is allowed and either no side panel is open or the
            // top screen is not one that blocks back.
            if (Input.GetKeyDown(KeyCode.Escape) && canInput && (!GameController.instance.isSidePanelOpen || this.isBackCalledSuccessfully()))
            {
                if (OnDespawnUIScreen != null)
                {
                  OnDespawnUIScreen(false);
                }
            }
        }

        public void EnableInput()
        {
            _canInput = true;
        }

        public void DisableInput()
        {
            // Stopping by name cancels a pending timed re-enable, which would otherwise turn input
            // back on.
            base.StopCoroutine("EnableInputAfterDelay");
            _canInput = false;
        }

        public void DisableInputForDelay(float Delay = 0.5f)
        {
            base.StopCoroutine("EnableInputAfterDelay");
            _canInput = false;
            base.StartCoroutine("EnableInputAfterDelay", Delay);
        }

        private bool isBackCalledSuccessfully()
        {
            if (!GameController.instance.isSidePanelOpen)
            {
                return false;
            }
            string name = GameController.instance.PeekScreen().name;
            // These screens, and CrownTournamentStatus while its CrownRewardClaim child is active,
            // block the back key.
            if (name.Equals("Setting") || name.Equals("FriendsProgress") || (name.Equals("Facebook-Inbox") || name.Equals("VipGiftPack")) || (name.Equals("EnterYourAge") || name.Equals("PolicyPopupNew") || GameController.instance.PeekScreen().name.Equals("CrownTournamentStatus") && GameController.instance.PeekScreen().transform.Find("CrownRewardClaim").gameObject.activeSelf))
            {
                return false;
            }
            return true;
        }

        private IEnumerator EnableInputAfterDelay(float Delay)
        {
            float pauseTime = Time.realtimeSinceStartup + Delay;
            // Uses realtimeSinceStartup, so the delay still runs out while Time.timeScale is zero.
            while (Time.realtimeSinceStartup < pauseTime)
            {
                yield return 0;
            }
            _canInput = true;
        }
    }
}
