/*
 * Runs a one-shot prize wheel. On enable it picks a weighted random segment and starts an endless
 * spin; when the player presses stop it eases the wheel onto that segment and opens the reward
 * screen. The free wheel is offered while no PaidSpinEndTime key is stored; claiming it stores one
 * and starts Spin_Timer, so later visits show the paid wheel, which costs coins or sends the
 * player to the coin shop. ResultPower, zvalue and _time are set by ReadDailySpinData before
 * OnStartSpin runs a second later, and they are read when the stop is applied. Leaving without a
 * reward or a shop visit returns to the Rescue_New screen.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class SpinScreen : MonoBehaviour
{
    public Transform MainSpin, CloseBtn;
    Transform StopBtn, ActiveSpin;
    float tempRotate, inRotate = -3;
    bool isSpinStop, isSpinStart;
    /// <summary>
    /// Winning segment number, 1 to 8, also used to find the segment's child of the same name for
    /// the reward label.
    /// </summary>
    int ResultPower;
    /// <summary>
    /// Extra degrees the final stop subtracts so the wheel lands on ResultPower: 45 per segment,
    /// with segment 1 using a full 360.
    /// </summary>
    float zvalue;
    List<int> DailySpinPower_lst;
    /// <summary>
    /// True when this visit uses the free wheel; checked together with the stored key when the
    /// reward is granted.
    /// </summary>
    bool isFreeSpin;
    int coinsforSpin = 10;
    bool IsSpinStopButtonPressed;
    /// <summary>
    /// Set once the reward screen opens, so OnDisable does not send the player back to Rescue_New.
    /// </summary>
    private bool isSpinRewardClamed;
    void OnEnable()
    {
        coinsforSpin = FirebaseController.remoteConfig.spin_purchase_coin;
        // No stored end time means the free spin is available, so the blue wheel and the free stop
        // button are used.
        if (!PlayerPrefs.HasKey("PaidSpinEndTime"))
        {
            ActiveSpin = MainSpin.Find("BlueSpin");
            ActiveSpin.gameObject.SetActive(true);
            MainSpin.Find("PinkSpin").gameObject.SetActive(false);
            StopBtn = MainSpin.parent.Find("btn-FreeStop");
            StopBtn.gameObject.SetActive(true);
            MainSpin.parent.Find("btn-PaidStop").gameObject.SetActive(false);
            isFreeSpin = true;
        }
        else
        {
            // A stored end time means the free spin is on cooldown, so the pink wheel is shown and
            // the paid stop button carries the coin price.
            ActiveSpin = MainSpin.Find("PinkSpin");
            ActiveSpin.gameObject.SetActive(true);
            MainSpin.Find("BlueSpin").gameObject.SetActive(false);
            StopBtn = MainSpin.parent.Find("btn-PaidStop");
            StopBtn.gameObject.SetActive(true);
            StopBtn.Find("Reward-Panel/Text").GetComponent<Text>().text = coinsforSpin.ToString();
            MainSpin.parent.Find("btn-FreeStop").gameObject.SetActive(false);
            transform.Find("TotalCoin").gameObject.SetActive(true);
            isFreeSpin = false;
        }
        DailySpinPower_lst = new List<int>();
        // Each value-count pair adds that segment value count times, so segments 1, 3, 5 and 7 are
        // five times as likely as 6. The coroutine picks the result synchronously, before its
        // first wait.
        StartCoroutine(ReadDailySpinData("1-10/2-5/3-10/4-3/5-10/6-2/7-10/8-5"));
        MainSpin.Find("Central/Spins_lights/move").gameObject.SetActive(false);
        MainSpin.Find("Central/Spins_lights/blink").gameObject.SetActive(true);
        // The gameplay board is hidden behind this screen and shown again in OnDisable or
        // OpenRewardScreen.
        if (GamePlay.instance != null && GamePlay.instance.transform.Find("Rotate"))
        {
            GamePlay.instance.transform.Find("Rotate").gameObject.SetActive(false);
        }
        if (GamePlay.instance != null && GamePlay.instance.transform.Find("Board"))
        {
            GamePlay.instance.transform.Find("Board").gameObject.SetActive(false);
        }
        InputController.Instance.DisableInput();
        // Shortens the physics step to 0.001 while the wheel turns, so physics runs more often per
        // second. The 0.01 value is restored on disable and when the stop finishes.
        Time.fixedDeltaTime = 0.001f;
        // Stop stays greyed until the first loop of the endless spin completes.
        SetStopButtonStatus(false);
        Invoke("OnStartSpin", 1);
    }
    /// <summary>
    /// Switches the stop button between pressable and greyed. The Gray_Stop child's active state is
    /// also what OnStopButtonPressed checks to reject taps.
    /// </summary>
    void SetStopButtonStatus(bool isActive)
    {
        if (isActive)
        {
            StopBtn.GetComponent<Image>().enabled = true;
            StopBtn.GetComponent<Button>().enabled = true;
            // Reward-Panel is looked up first because the stop button may not have one.
            if (StopBtn.Find("Reward-Panel"))
            {
                StopBtn.Find("Reward-Panel").gameObject.SetActive(true);
            }
            StopBtn.Find("Gray_Stop").gameObject.SetActive(false);
        }
        else
        {
            StopBtn.GetComponent<Image>().enabled = false;
            StopBtn.GetComponent<Button>().enabled = false;
            if (StopBtn.Find("Reward-Panel"))
            {
                StopBtn.Find("Reward-Panel").gameObject.SetActive(false);
            }            
            StopBtn.Find("Gray_Stop").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Set when the player is sent to the coin shop, which also stops OnDisable from spawning
    /// Rescue_New.
    /// </summary>
    private bool isOpenShopScreen;
    void OnDisable()
    {
        Time.fixedDeltaTime = 0.01f;
        // When neither a reward nor the shop took over, the player goes back to Rescue_New and the
        // hidden board is restored.
        if (!isOpenShopScreen && !isSpinRewardClamed)
        {
            GameController.instance.LastScreen_Object = transform.name;
            GameController.instance.SpawnUIScreenWithDealy("Rescue_New", 1f, 0.2f, false);
            if (GamePlay.instance != null && GamePlay.instance.transform.Find("Rotate"))
            {
                GamePlay.instance.transform.Find("Rotate").gameObject.SetActive(true);
            }
            if (GamePlay.instance != null && GamePlay.instance.transform.Find("Board"))
            {
                GamePlay.instance.transform.Find("Board").gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Seconds added to the fixed 2-second length of the stopping tween; set from zvalue, then
    /// adjusted by the stop window.
    /// </summary>
    private float _time;
    /// <summary>
    /// Plays a one-second ease-in quarter turn, then an endless linear spin tagged spin. Once
    /// isSpinStop is set, each update reads the wheel angle and waits until it falls inside one of
    /// four 20-degree windows, starting at 0, 90, 180 and 270. It then starts a single eased
    /// stopping tween that kills the endless one when it starts.
    /// </summary>
    void OnStartSpin()
    {
        int LoopCnt = 0;
        MainSpin.Find("Central/Spins_lights/move").gameObject.SetActive(true);
        MainSpin.Find("Central/Spins_lights/blink").gameObject.SetActive(false);
        ActiveSpin.DORotate(new Vector3(0, 0, -90), 1, RotateMode.FastBeyond360).SetEase(Ease.InQuad).
        SetLoops(1, LoopType.Incremental).OnComplete(() =>
        {
            // eulerAngles reads 270 after the -90 turn, so the endless tween's first target is 90,
            // a further -180 degrees each second as the Incremental loops repeat.
            Vector3 eelR = ActiveSpin.eulerAngles;
            eelR = new Vector3(0, 0, eelR.z - 180);
            DotsParticle(0.5f);
            ActiveSpin.DORotate(eelR, 1, RotateMode.FastBeyond360).SetEase(Ease.Linear).
                SetLoops(-1, LoopType.Incremental).SetId("spin").OnUpdate(() =>
                {
                    // This handler runs on every update of the endless tween but acts only after a
                    // stop press.
                    if (isSpinStop)
                    {
                        InputController.Instance.DisableInput();
                        MainSpin.Find("Central/Spins_lights/move").gameObject.SetActive(false);
                        MainSpin.Find("Central/Spins_lights/blink").gameObject.SetActive(true);
                        Vector3 Lasea = ActiveSpin.eulerAngles;
                        // Each window offsets the target so the wheel ends between -15 and 5
                        // degrees, minus zvalue. For z = 10 and ResultPower 3 (zvalue 90, _time
                        // 1): _zval = 10 - 375 = -365, so the target is -455, a 465-degree turn
                        // over 2 + 3 = 5 seconds.
                        if (Lasea.z > 00 && Lasea.z < 20)
                        {
                            isSpinStop = false;
                            float _zval = Lasea.z - 180 - 15 - 180;
                            _time = _time + 2f;
                            Lasea = new Vector3(0, 0, _zval - zvalue);
                            DotsParticle(1f);
                            ActiveSpin.DORotate(Lasea, 2 + _time, RotateMode.FastBeyond360).SetEase(Ease.OutSine).
                            SetLoops(1, LoopType.Incremental).OnStart(() =>
                             {
                                 // Killing the endless tween on start keeps it from rotating
                                 // against the stopping tween.
                                 DOTween.Kill("spin");
                             }).OnComplete(() =>
                               {
                                   // Restores the normal physics step before the reward screen
                                   // opens.
                                   Time.fixedDeltaTime = 0.01f;
                                   StartCoroutine(OpenRewardScreen());
                               });
                        }
                        else if (Lasea.z > 90 && Lasea.z < 110)
                        {
                            // From this window the turn is 105 degrees plus zvalue, 270 fewer than
                            // the first window, and it runs 3 seconds shorter. Every window keeps
                            // about one second per extra 90 degrees.
                            isSpinStop = false;
                            float _zval = Lasea.z - 180 - 15 + 90;
                            _time = _time - 1f;
                            Lasea = new Vector3(0, 0, _zval - zvalue);
                            DotsParticle(1f);
                            ActiveSpin.DORotate(Lasea, 2 + _time, RotateMode.FastBeyond360).SetEase(Ease.OutSine).
                            SetLoops(1, LoopType.Incremental).OnStart(() =>
                            {
                                DOTween.Kill("spin");
                            }).OnComplete(() =>
                            {
                                Time.fixedDeltaTime = 0.01f;
                                StartCoroutine(OpenRewardScreen());
                            });
                        }
                        else if (Lasea.z > 180 && Lasea.z < 200)
                        {
                            isSpinStop = false;
                            // This window turns 195 degrees plus zvalue and leaves _time
                            // unchanged.
                            float _zval = Lasea.z - 180 - 15;
                            Lasea = new Vector3(0, 0, _zval - zvalue);
                            DotsParticle(1f);
                            ActiveSpin.DORotate(Lasea, 2 + _time, RotateMode.FastBeyond360).SetEase(Ease.OutSine).
                            SetLoops(1, LoopType.Incremental).OnStart(() =>
                            {
                                DOTween.Kill("spin");
                            }).OnComplete(() =>
                            {
                                Time.fixedDeltaTime = 0.01f;
                                StartCoroutine(OpenRewardScreen());
                            });
                        }
                        else if (Lasea.z > 270 && Lasea.z < 290)
                        {
                            isSpinStop = false;
                            // This window turns 285 degrees plus zvalue, 90 more than the 180
                            // window, so one second is added.
                            float _zval = Lasea.z - 180 - 15 - 90;
                            _time = _time + 1f;
                            Lasea = new Vector3(0, 0, _zval - zvalue);
                            DotsParticle(1f);
                            ActiveSpin.DORotate(Lasea, 2 + _time, RotateMode.FastBeyond360).SetEase(Ease.OutSine).
                            SetLoops(1, LoopType.Incremental).OnStart(() =>
                            {
                                DOTween.Kill("spin");
                            }).OnComplete(() =>
                            {
                                Time.fixedDeltaTime = 0.01f;
                                StartCoroutine(OpenRewardScreen());
                            });
                        }
                    }
                }).OnStepComplete(() =>
                {
                    LoopCnt++;
                    // Only the first completed loop unlocks the stop button; later loops keep
                    // counting with no effect.
                    if (LoopCnt == 1)
                    {
                        SetStopButtonStatus(true);
                        InputController.Instance.EnableInput();
                    }
                });
        });
    }
    /// <summary>
    /// Restarts the particle on each of the eight Dots children with the given duration. Each
    /// system is stopped first because Unity does not allow main.duration to change while a system
    /// is playing.
    /// </summary>
    void DotsParticle(float def = 1f)
    {
        for (int i = 1; i <= 8; i++)
        {
            ActiveSpin.Find("Dots/" + i).GetChild(0).gameObject.SetActive(false);
            var spin = ActiveSpin.Find("Dots/" + i).GetChild(0).GetComponent<ParticleSystem>();
            spin.Stop();
            var main = spin.main;
            main.duration = def;
            spin.Play();
            ActiveSpin.Find("Dots/" + i).GetChild(0).gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Grants the reward: it restores the board and opens Spin_Reward, showing the winning
    /// segment's label with its first character replaced by a plus sign. For a free spin it also
    /// stores the cooldown end time and starts Spin_Timer.
    /// </summary>
    IEnumerator OpenRewardScreen()
    {
        isSpinStop = false;
        InputController.Instance.DisableInput();
        if (GamePlay.instance != null && GamePlay.instance.transform.Find("Rotate"))
        {
            GamePlay.instance.transform.Find("Rotate").gameObject.SetActive(true);
        }
        if (GamePlay.instance != null && GamePlay.instance.transform.Find("Board"))
        {
            GamePlay.instance.transform.Find("Board").gameObject.SetActive(true);
        }
        GameController.instance.LastScreen_Object = "1";
        GameObject Spin_Reward = GameController.instance.SpawnUIScreen("Spin_Reward", false, 1.75f);
        Spin_Reward.GetComponent<Spin_Reward>().RewardMovesText.text = "+" + ActiveSpin.Find(ResultPower + "/Reward/Text").GetComponent<Text>().text.Remove(0, 1);
        isSpinRewardClamed = true;
        // The stored key makes the next OnEnable choose the paid wheel until Spin_Timer deletes
        // it.
        if (!PlayerPrefs.HasKey("PaidSpinEndTime") && isFreeSpin)
        {
            System.DateTime CurrentTime = UserProfile.instance.GetCurrentTime();
            System.DateTime EndTime;

            int hour = FirebaseController.remoteConfig.spin_timer;
            EndTime = CurrentTime.AddHours(hour);
            // Debug builds use a three-minute cooldown instead of the remote number of hours.
            if (Debug.isDebugBuild)
            {
                EndTime = CurrentTime.AddMinutes(3);
            }
            PlayerPrefs.SetString("PaidSpinEndTime", EndTime.ToString());

            // If spin_timer is 24, this hands 86400 seconds to the countdown; debug builds hand it
            // 180.
            System.TimeSpan differece = EndTime - CurrentTime; //differece is TimeSpan object
            Spin_Timer.Instance.SpinTimer = differece.TotalSeconds;
            Spin_Timer.Instance.StartSpinTimer();
        }
        InputController.Instance.DisableInputForDelay(1f);
        IsSpinStopButtonPressed = false;
        yield return null;
    }
    /// <summary>
    /// Ignored while input is locked or the stop button is greyed. A free spin stops at once; a
    /// paid spin stops only after CheckForCoinValue charges the coins.
    /// </summary>
    public void OnStopButtonPressed(Button button)
    {
        if (InputController.canInput && !StopBtn.Find("Gray_Stop").gameObject.activeSelf)
        {
            InputController.Instance.DisableInput();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle, true);
            // isSpinStop stays true until the update handler finds a stop window, so presses made
            // in that gap do nothing.
            if (!isSpinStop)
            {
                if (isFreeSpin)
                {
                    IsSpinStopButtonPressed = true;
                    isSpinStop = true;
                    // Greying Close also blocks OnCloseButtunPressed, so the screen cannot be left
                    // while the wheel is stopping.
                    CloseBtn.GetComponent<Image>().enabled = false;
                    CloseBtn.Find("Gray_Close").gameObject.SetActive(true);
                    SetStopButtonStatus(false);
                }
                else
                {
                    CheckForCoinValue();
                }
            }
        }
    }

    /// <summary>
    /// Closing despawns this screen; with no reward or shop pending, OnDisable then opens
    /// Rescue_New.
    /// </summary>
    public void OnCloseButtunPressed(Button button)
    {
        if (InputController.canInput && !CloseBtn.Find("Gray_Close").gameObject.activeSelf)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle, true);
            GameController.instance.DespawnUIScreen(true);
        }
    }
    /// <summary>
    /// Parses slash-separated value-count pairs into a list, shuffles it and picks ResultPower from
    /// it. For ResultPower 3, zvalue is 90 and _time is 1; for ResultPower 1, zvalue becomes 360
    /// and _time 4, so segment 1 is reached after an extra full turn. The list is emptied after the
    /// short wait.
    /// </summary>
    IEnumerator ReadDailySpinData(string SpinData)
    {
        if (DailySpinPower_lst != null) DailySpinPower_lst.Clear();
        else DailySpinPower_lst = new List<int>();
        string[] StrSplit = SpinData.Split(new char[] { '/' });
        for (int j = 0; j < StrSplit.Length; j++)
        {
            string[] strin = StrSplit[j].Split(new char[] { '-' });
            // A pair without a dash or a numeric part throws here, which leaves ResultPower unset.
            for (int z = 0; z < int.Parse(strin[1]); z++)
            {
                DailySpinPower_lst.Add(int.Parse(strin[0]));
            }
        }
        ShuffleGenericList(DailySpinPower_lst);
        ResultPower = DailySpinPower_lst[Random.Range(0, DailySpinPower_lst.Count - 1)];
        zvalue = (ResultPower - 1) * 45;
        if (zvalue == 0)
            zvalue = 360;

        _time = (4 * zvalue) / 360;
        yield return new WaitForSeconds(0.05f);
        DailySpinPower_lst.Clear();
    }
    /// <summary>
    /// Shuffles in place from the back: each position i swaps with a random position from i to the
    /// end, drawn from a new System.Random.
    /// </summary>
    void ShuffleGenericList<MyList>(List<MyList> list)
    {
        System.Random rnd = new System.Random();
        for (var i = list.Count - 1; i >= 0; --i)
        {
            var nextIndex = rnd.Next(i, list.Count);
            var temp = list[nextIndex];
            list[nextIndex] = list[i];
            list[i] = temp;
        }
    }
    /// <summary>
    /// With AWS sync on, asks DataBaseManager for the full profile or just the coin balance and
    /// arms StartThresholdTimer as a timeout. Otherwise, when coins may be used directly, it goes
    /// straight to OnUserCoinReceived.
    /// </summary>
    void CheckCoinOnServer()
    {
        if (Constants.AWSSync)
        {
            Invoke("StartThresholdTimer", UserProfile.DefaultThresoldTime);
            DataBaseManager.Instance.EnableCommonSync(false, 0f);
            if (!DataBaseManager.Instance.isSyncBefore)
            {
                DataBaseManager.Instance.GetUserProfileData(UserProfile.uniqueId);
            }
            else
            {
                DataBaseManager.Instance.GetUserCoin();
            }
        }
        else
        {
            if (UserProfile.allowToUseCoinDirectly)
            {
                OnUserCoinReceived(true);
            }
        }
    }
    /// <summary>
    /// Cancels the timeout and turns sync off before checking the balance.
    /// </summary>
    void OnUserCoinReceived(bool isReceived)
    {
        DataBaseManager.Instance.DisableCommonSync(false);
        CancelInvoke("StartThresholdTimer");
        CheckForCoinValue();
    }
    /// <summary>
    /// Runs only if no coin reply cancelled it within DefaultThresoldTime, and just turns sync off.
    /// </summary>
    void StartThresholdTimer()
    {
        DataBaseManager.Instance.DisableCommonSync(false);
    }
    /// <summary>
    /// With enough coins, charges coinsforSpin, logs the spend and triggers the stop as for a free
    /// spin, also disabling ButtonUIState on the stop button. Otherwise it sets isOpenShopScreen,
    /// records rescue as the shop source, closes this screen and opens the coin shop.
    /// </summary>
    void CheckForCoinValue()
    {
        // Equality is enough: a balance of 10 pays for a 10-coin spin.
        if (UserProfile.CoinBalance >= coinsforSpin)
        {
            UserProfile.DeductCoin(coinsforSpin, true);
            UserProfile.UpdateCoinBalance();
            FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, VirtualItem.Spin, coinsforSpin);
            isSpinStop = true;
            IsSpinStopButtonPressed = true;
            CloseBtn.GetComponent<Image>().enabled = false;
            CloseBtn.Find("Gray_Close").gameObject.SetActive(true);
            StopBtn.GetComponent<Image>().enabled = false;
            StopBtn.Find("Gray_Stop").gameObject.SetActive(true);
            StopBtn.GetComponent<Button>().enabled = false;
            StopBtn.GetComponent<ButtonUIState>().enabled = false;
        }
        else
        {
            isOpenShopScreen = true;
            SubscriptionController.Instance.isShopFrom = "rescue";
            GameController.instance.DespawnUIScreen(true);
            GameController.instance.LastScreen_Object = transform.name;
            GameController.instance.SpawnUIScreenWithDealy("SilverCoinShop_2", 1f, 0.2f, false);
        }
    }
}
