/*
 * Drives the girl character's Spine skeleton on track 0 as a small state machine. Gameplay code
 * calls the public On… methods to start an animation, and the Complete callback chains each
 * finished animation into the next, most often back to Idle. AnimationCategory picks which table
 * of chains the callback uses, so the entry methods set it before playing. Many triggers check the
 * state's string form for an animation name and check LevelInfo.instance.MovesCount, switching to
 * a different pose set when it is 3 or less. Counters kept in fields let some reactions fire only
 * on some calls, and GamePlay.instance supplies the sound clips and the coroutine that plays them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
public class GirlAnimationGameplayNew : MonoBehaviour
{
    /// <summary>
    /// Global access point for other scripts. Awake assigns it only while it is still null, so the
    /// first component to wake keeps it.
    /// </summary>
    public static GirlAnimationGameplayNew instance;
    public SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// Selects which branch of GirlAnimationsCompleteCallbacks handles completions: "Normal",
    /// "LevelComplete" or "LevelFail". Any other value makes completions do nothing.
    /// </summary>
    private string AnimationCategory = "Normal";
    /// <summary>
    /// Counts Idle completions since the last reset. At 2 the callback plays Idle_EB, giving Idle,
    /// Idle, Idle_EB, and then the cycle starts again.
    /// </summary>
    public int GirlIdleCounter;
   
    public int BossGunReadyIdleCounter;
    /// <summary>
    /// palm is the parent of the hand star spawned in starAnim.
    /// </summary>
    public Transform palm, ring;
    /// <summary>
    /// DoNothingCounter steps 1 to 3 through the idle fidgets. swapRandomCount and throwRandomCount
    /// throttle the swap and throw reactions; both start at 0, so the first qualifying call plays.
    /// </summary>
    int DoNothingCounter, swapRandomCount, throwRandomCount;
    /// <summary>
    /// Wrong-bubble reactions are counted down from this value before Oops plays; see
    /// OnWrongBubbleAnimation.
    /// </summary>
    private int WrongBubbleCounter =2;
    /// <summary>
    /// Records whether the current power throw has already played Throw_P_2_US_T. OnfireAnimStart
    /// clears it, so each power throw shows that animation once.
    /// </summary>
    bool isPowerThumb=false;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        // Replaces any inspector value with the SkeletonAnimation on this same object.
        skeletonAnimation = transform.GetComponent<SkeletonAnimation>();
        // Every completion on any track reaches the chain logic below. For looping animations,
        // Spine raises Complete at the end of each loop.
        skeletonAnimation.state.Complete += GirlAnimationsCompleteCallbacks;
    }
    void OnDestroy()
    {
        // Unsubscribes so the animation state no longer calls into this component after it is
        // destroyed.
        skeletonAnimation.state.Complete -= GirlAnimationsCompleteCallbacks;
    }

    void GirlAnimationsCompleteCallbacks(Spine.TrackEntry entry)
    {
        // Whole seconds the entry has played. For a looping animation this keeps growing across
        // loops, which lets the loop branches below hand off only after a minimum time.
        var CurrentTime = Mathf.FloorToInt(entry.trackTime);
        switch (AnimationCategory)
        {
            // Each branch clears all tracks before setting the next animation, so the new one
            // starts alone with no queued or mixing entry. Names with no matching branch start
            // nothing new.
            case "Normal":
                if (entry.animation.name.ToString().Equals("Lets_Go"))
                {
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Idle"))
                {
                    GirlIdleCounter++;
                    if (GirlIdleCounter >= 2)
                    {
                        skeletonAnimation.state.ClearTracks();
                        skeletonAnimation.state.SetAnimation(0, "Idle_EB", false);
                    }
                    else
                    {
                        skeletonAnimation.state.ClearTracks();
                        skeletonAnimation.state.SetAnimation(0, "Idle", false);
                    }
                }
                else if (entry.animation.name.ToString().Equals("Idle_EB"))
                {
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Oops"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Swipe_B"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Throw_N_1"))
                {
                    skeletonAnimation.state.ClearTracks();
                    // Throw_N_2 loops until IdleAnim or OnThrowBubbleAnimation replaces it with
                    // Throw_N_3 or Throw.
                    skeletonAnimation.state.SetAnimation(0, "Throw_N_2", true);
                }
                else if (entry.animation.name.ToString().Equals("Throw"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Throw_N_3"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Throw_P_1"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Throw_P_2", true);
                }
                else if (entry.animation.name.ToString().Equals("Throw_P_1_A"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Throw_P_2", true);
                }
                else if (entry.animation.name.ToString().Equals("Throw_P_2") && CurrentTime>=5)
                {
                    // The first hand-off of a power throw plays Throw_P_2_US_T and then
                    // Throw_P_2_US. Later hand-offs go straight to Throw_P_2_US. Each returns to a
                    // fresh Throw_P_2 entry whose trackTime starts again at 0.
                    if(!isPowerThumb){
                        isPowerThumb=true;
                        skeletonAnimation.state.ClearTracks();
                        skeletonAnimation.state.SetAnimation(0, "Throw_P_2_US_T", false);
                    }else{
                        skeletonAnimation.state.ClearTracks();
                        skeletonAnimation.state.SetAnimation(0, "Throw_P_2_US", false);
                    }
                }
                 else if (entry.animation.name.ToString().Equals("Throw_P_2_US_T"))
                {
                     skeletonAnimation.state.ClearTracks();
                        skeletonAnimation.state.SetAnimation(0, "Throw_P_2_US", false);
                }
                 else if (entry.animation.name.ToString().Equals("Throw_P_2_US"))
                {
                        skeletonAnimation.state.ClearTracks();
                        skeletonAnimation.state.SetAnimation(0, "Throw_P_2", true);
                }
                else if (entry.animation.name.ToString().Equals("Throw_P_3"))
                {
                    // With MovesCount 3 or less, the throw ends in A_Pose instead of Idle.
                    if (LevelInfo.instance.MovesCount <= 3)
                    {
                        OnLast3MoveAnimation();
                    }
                    else
                    {
                        skeletonAnimation.state.ClearTracks();
                        skeletonAnimation.state.SetAnimation(0, "Idle", false);
                    }
                }
                else if (entry.animation.name.ToString().Equals("3_Powers"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Star"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Pointing"))
                {
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Selfie"))
                {
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Idle_BS"))
                {
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("A_Pose"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "A_Loop", true);
                }
                else if (entry.animation.name.ToString().Equals("A_Loop") && CurrentTime>=6)
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "A_To_Us", false);
                }
                else if (entry.animation.name.ToString().Equals("A_To_Us"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "A_Loop", true);
                }
                else if (entry.animation.name.ToString().Equals("Talking_R"))
                {
                    // Talking_R leads into Lets_Go, whose completion starts the Idle cycle. This
                    // branch calls SetAnimation without ClearTracks.
                    skeletonAnimation.state.SetAnimation(0, "Lets_Go", false);
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.girl_letsgo_sound, 0.2f));
                }
                else if (entry.animation.name.ToString().Equals("Showing_Stick"))
                {
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Blowing_Bubbles"))
                {
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                break;
             // A_To_Happy returns to the Normal Idle cycle. Idle_To_Happy ends in a looping
             // After_Happy that stays in this category.
             case "LevelComplete":
                if (entry.animation.name.ToString().Equals("A_To_Happy"))
                {
                    GirlIdleCounter = 0;
                    AnimationCategory = "Normal";
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);
                }
                else if (entry.animation.name.ToString().Equals("Idle_To_Happy"))
                {
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "After_Happy", true);
                }
                break;
            // A_To_Sad settles into a looping Sad_Loop. Only Sad_To_Idle returns to Normal and
            // Idle.
            case "LevelFail":
                if (entry.animation.name.ToString().Equals("A_To_Sad"))
                {

                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Sad_Loop", true);

                }
                else if (entry.animation.name.ToString().Equals("Sad_To_Idle"))
                {
                    GirlIdleCounter = 0;
                    AnimationCategory = "Normal";
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Idle", false);

                }
                break;

        }
    }
    /// <summary>
    /// Game_Start loops and has no chain branch, so it plays until another method replaces it.
    /// </summary>
    public void OnLevelStartAnimation()
    {
        AnimationCategory = "Normal";
        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.state.SetAnimation(0, "Game_Start", true);
    }
    public void OnLevelStartTakeOrderAnimation()
    {
        AnimationCategory = "Normal";
        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.state.SetAnimation(0, "Talking", true);
        // The call sound is skipped only on level 1 when GetCurrentRunningSpecialTheme returns an
        // empty string.
        if (UserProfile.CurrentLevel != 1 || UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
            StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.customer_call_sound, 1.7f));
    }
    public void OnLevelStartAnimation2()
    {
        AnimationCategory = "Normal";
        // Spine builds the state's string from the names of the playing animations, so this tests
        // whether any animation containing "Talking", including Talking_R, is playing.
        if (skeletonAnimation.state.ToString().Contains("Talking"))
        {
            skeletonAnimation.state.ClearTracks();
            skeletonAnimation.state.SetAnimation(0, "Talking_R", false);
        }
        else
        {
            skeletonAnimation.state.ClearTracks();
            skeletonAnimation.state.SetAnimation(0, "Lets_Go", false);
            StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.girl_letsgo_sound, 0.2f));
        }           
    }
    /// <summary>
    /// Fidgets only while MovesCount is above 3 and an Idle animation is playing, cycling Pointing,
    /// Idle_BS and Selfie on successive calls. Each of them returns to Idle with GirlIdleCounter
    /// reset.
    /// </summary>
    public void OnDoNothingAnimation()
    {
        if (LevelInfo.instance.MovesCount > 3)
        {
            if (skeletonAnimation.state.ToString().Contains("Idle"))
            {
                DoNothingCounter++;
                AnimationCategory = "Normal";
                skeletonAnimation.state.ClearTracks();
                switch (DoNothingCounter)
                {
                    case 1:
                        skeletonAnimation.state.SetAnimation(0, "Pointing", false);
                        break;
                    case 2:
                        skeletonAnimation.state.SetAnimation(0, "Idle_BS", false);
                        break;
                    case 3:
                        skeletonAnimation.state.SetAnimation(0, "Selfie", false);
                        DoNothingCounter = 0;
                        break;
                }
            }
        }
    }
    public void OnWrongBubbleAnimationCall()
    {
        StartCoroutine(OnWrongBubbleAnimation());
    }
    /// <summary>
    /// After half a second, it reacts only if the state string is exactly "Throw" or contains
    /// "Idle", so the other throw animations don't count.
    /// </summary>
    IEnumerator OnWrongBubbleAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        if (LevelInfo.instance.MovesCount > 3)
        {
            if (skeletonAnimation.state.ToString() == "Throw" || skeletonAnimation.state.ToString().Contains("Idle"))
            {
                // Counts down 2, 1, 0 on qualifying calls. Only the call that finds 0 plays Oops
                // and restarts the count, so Oops plays on every third qualifying wrong bubble.
                if (WrongBubbleCounter == 0)
                {
                    AnimationCategory = "Normal";
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Oops", false);
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.girl_oops_sound, 0.1f));
                    WrongBubbleCounter = 2;
                }
                else
                {
                    WrongBubbleCounter--;
                }
            }
        }        
    }

    public void OnLevelCompleteAnimation()
    {
        // Started by name; it runs CallLevelComplete below.
        StartCoroutine("CallLevelComplete");
    }
    public void IdleAnim()
    {
        // Ends a held Throw_N_1 or Throw_N_2 pose with Throw_N_3, whose completion returns to
        // Idle. Other states are left alone.
        if (skeletonAnimation.state.ToString().Contains("Throw_N_"))
        {
            AnimationCategory = "Normal";
            skeletonAnimation.state.ClearTracks();
            skeletonAnimation.state.SetAnimation(0, "Throw_N_3", false);
        }
    }
    IEnumerator CallLevelComplete()
    {
        // Waits for any Star animation to finish, so the star throw is not cut off before the
        // category switches.
        yield return new WaitUntil(() => !skeletonAnimation.state.ToString().Contains("Star"));
        AnimationCategory = "LevelComplete";
        // With MovesCount 3 or less the girl is in the A_Pose set, so A_To_Happy is used;
        // otherwise Idle_To_Happy is used.
        if (LevelInfo.instance.MovesCount <= 3)
        {
            skeletonAnimation.state.ClearTracks();
            skeletonAnimation.state.SetAnimation(0, "A_To_Happy", false);
        }
        else
        {
            skeletonAnimation.state.ClearTracks();
            skeletonAnimation.state.SetAnimation(0, "Idle_To_Happy", false);
        }
    }
    public void OnLevelFailAnimation()
    {
        AnimationCategory = "LevelFail";
        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.state.SetAnimation(0, "A_To_Sad", false);
       
        StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.girl_levelfail_sound, 0.0f));
    }

    /// <summary>
    /// Plays Sad_To_Idle under LevelFail, so its completion is handled there and restores the
    /// Normal Idle cycle.
    /// </summary>
    public void OnLevelFailPurchaseAnimation()
    {
        AnimationCategory = "LevelFail";
        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.state.SetAnimation(0, "Sad_To_Idle", false);
         StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.girl_happy_sound, 0.0f));
    }

    public void OnSwapBubbleAnimation()
    {
        // swapRandomCount drops by one on every call, even skipped ones, and Swipe_B plays only
        // when it is 0 or below. After playing, the count is set to 2 and immediately drops to 1.
        // Example: calls go play, skip, play, skip while moves stay above 3. While MovesCount is 3
        // or less the count keeps falling below zero, so the next call after that plays.
        if (LevelInfo.instance.MovesCount > 3 && swapRandomCount <= 0)
        {
            if (!skeletonAnimation.state.ToString().Contains("Star"))
            {
                swapRandomCount = 2;
                AnimationCategory = "Normal";
                GirlIdleCounter = 0;
                skeletonAnimation.state.ClearTracks();
                skeletonAnimation.state.SetAnimation(0, "Swipe_B", false);
            }
        }
       
        swapRandomCount--;
    }
    public void OnThrowBubbleAnimation()
    {
        if (LevelInfo.instance.MovesCount > 3)
        {
            // Reacts only while a Throw_N animation is playing, and not a Throw_P animation or
            // Star. That is the pose started by OnThrowPoseBubbleAnimation.
            if (!skeletonAnimation.state.ToString().Contains("Throw_P") && skeletonAnimation.state.ToString().Contains("Throw_N") && !skeletonAnimation.state.ToString().Contains("Star"))
            {
                // throwRandomCount also drops on every call; Throw plays when it is 0 or below,
                // and Throw_N_3 plays otherwise. Example: from 0, qualifying calls give Throw
                // (count 3, then 2), Throw_N_3 (1), Throw_N_3 (0), then Throw again, so a full
                // Throw comes every third qualifying call.
                if (throwRandomCount <= 0)
                {
                    throwRandomCount = 3;
                    AnimationCategory = "Normal";
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Throw", false);
                }
                else
                {
                    AnimationCategory = "Normal";
                    GirlIdleCounter = 0;
                    skeletonAnimation.state.ClearTracks();
                    skeletonAnimation.state.SetAnimation(0, "Throw_N_3", false);
                }
            }
        }
      
        throwRandomCount--;
    }
    public void OnfireAnimStart()
    {
        GamePlay.instance.OnBottomPowerClickMusic();
      
        AnimationCategory = "Normal";
        GirlIdleCounter = 0;
        skeletonAnimation.state.ClearTracks();
        // Both starts chain into the looping Throw_P_2. isPowerThumb is cleared so this throw's
        // first hand-off includes Throw_P_2_US_T.
        if (LevelInfo.instance.MovesCount > 3)
        {
            skeletonAnimation.state.SetAnimation(0, "Throw_P_1", false);
            isPowerThumb=false;
        }
        else
        {
            skeletonAnimation.state.SetAnimation(0, "Throw_P_1_A", false);
            isPowerThumb=false;
        }
    }

    public void OnfireAnimStop()
    {
        GamePlay.instance.StartGameplayBGAfterPower();
        GamePlay_UI.instance.DeactivateBottomPower();
        // "Throw_P_2" also matches Throw_P_2_US and Throw_P_2_US_T, so the throw ends with
        // Throw_P_3 from any of them. Its completion then picks Idle or A_Pose.
        if (skeletonAnimation.state.ToString().Contains("Throw_P_2"))
        {
            AnimationCategory = "Normal";
            skeletonAnimation.state.ClearTracks();
            skeletonAnimation.state.SetAnimation(0, "Throw_P_3", false);
        }
    }
    public void OnBottomPowerAnimCall()
    {
        StartCoroutine("OnBottomPowerAnimStart");
    }

    /// <summary>
    /// Waits one second, then waits until no Star is playing, and plays 3_Powers only while
    /// MovesCount is above 3.
    /// </summary>
    IEnumerator OnBottomPowerAnimStart()
    {
        yield return new WaitForSeconds(1f);
        yield return new WaitUntil(() => !skeletonAnimation.state.ToString().Contains("Star"));
        if (LevelInfo.instance.MovesCount > 3)
        {
            AnimationCategory = "Normal";
            GirlIdleCounter = 0;
            skeletonAnimation.state.ClearTracks();
            skeletonAnimation.state.SetAnimation(0, "3_Powers", false);
            StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.girl_kiss_sound, 0.0f));
        }
    }
    public void starAnim(GameObject star)
    {
        // With more than 3 moves and the level not complete, the girl throws the star from her
        // hand. Otherwise the star is shown at its score spot without the throw.
        if (LevelInfo.instance.MovesCount > 3 && !GamePlay.IsLevelComplete)
        {
            StartCoroutine(starTween(star));
            AnimationCategory = "Normal";
            GirlIdleCounter = 0;
            skeletonAnimation.state.ClearTracks();
            skeletonAnimation.state.SetAnimation(0, "Star", false);
            Transform star1 = ParticleSpawner.ParticlePool.Spawn("score_star_new_hand");
            star1.SetParent(palm);
            // The hand star sits at a fixed local offset under palm, so it follows the hand during
            // Star.
            star1.transform.localPosition = new Vector2(2,0);
        }
        else
        {
            StartCoroutine(starSimpleTween(star));
        }

    }
    /// <summary>
    /// Timed against the Star animation: 0.6 s to the blast, then 0.2 s before the flight. The
    /// flight takes 0.5 s while the star scales up to 1.2 over 0.25 s and back to 0.3 over the next
    /// 0.25 s.
    /// </summary>
    IEnumerator starTween(GameObject star)
    {
        yield return new WaitForSeconds(0.6f);
        Transform star_blast_particle = ParticleSpawner.ParticlePool.Spawn("score_star"); // Blast from center when explosion done
        star_blast_particle.transform.position = new Vector2(-0.55f, -1.5f);
        yield return new WaitForSeconds(0.2f);
        // Expects the star object to have star_enable/star and star_enable/score_star children.
        // Find returns null otherwise, and reading .gameObject from null would throw.
        GameObject star_center_particle = star.transform.Find("star_enable/star").gameObject; // Will blast star when star is tapped
        GameObject star_score_particle = star.transform.Find("star_enable/score_star").gameObject; // Will show star in top center

        // The clone is made here, but it is activated and placed at the score position only after
        // the flight.
        GameObject clone = Instantiate(star_score_particle) as GameObject;
        Transform star_particle = ParticleSpawner.ParticlePool.Spawn("score_star_new"); // Star move fromt center to top center
        star_particle.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        star_particle.transform.position = new Vector2(-0.55f, -1f);
        star_particle.DOMove(star_score_particle.transform.position, 0.5f);
        star_particle.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.25f).OnComplete(() =>
        {
            star_particle.DOScale(new Vector3(0.3f, 0.3f, 0.3f), 0.25f);
        });
        StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.girl_star_throw_sound, 0.0f));
        yield return new WaitForSeconds(0.5f);
        star_particle.DOScale(new Vector3(0.3f, 0.3f, 0.3f), 0.5f);
        clone.SetActive(true);
        clone.transform.position = star_score_particle.transform.position;
        // Activates star_enable, the parent of both children found above.
        star_score_particle.transform.parent.gameObject.SetActive(true);
        StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.star_collect_sound, 0.1f));

    }
    /// <summary>
    /// Performs the same final step as starTween without the throw, right after the zero-second
    /// wait.
    /// </summary>
    IEnumerator starSimpleTween(GameObject star)
    {
        yield return new WaitForSeconds(0f);
        GameObject star_center_particle = star.transform.Find("star_enable/star").gameObject; // Will blast star when star is tapped
        GameObject star_score_particle = star.transform.Find("star_enable/score_star").gameObject; // Will show star in top center
        GameObject clone = Instantiate(star_score_particle) as GameObject;
        clone.SetActive(true);
        clone.transform.position = star_score_particle.transform.position;
        star_score_particle.transform.parent.gameObject.SetActive(true);
        StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.star_collect_sound, 0.1f));
    }
    public void OnThrowPoseBubbleAnimation()
    {
        if (LevelInfo.instance.MovesCount > 3)
        {
            // Skips the throw pose when Walls/Ball1 exists with a Block typeID above 6, or when a
            // Walls/FirePower object exists.
            if ((GamePlay.instance.transform.Find("Walls/Ball1") != null && GamePlay.instance.transform.Find("Walls/Ball1").GetComponent<Block>().typeID > 6)||GamePlay.instance.transform.Find("Walls/FirePower") != null)
            {
             
            }
            else
            {
                AnimationCategory = "Normal";
                GirlIdleCounter = 0;
                skeletonAnimation.state.ClearTracks();
                skeletonAnimation.state.SetAnimation(0, "Throw_N_1", false);
            }
        }
        else
        {            
            // At exactly 3 moves, with objectivesCountList[4] above zero and a block-35(Clone) on
            // the board, the cookieMan animator gets the Sad trigger unless it is already in
            // sat_to_idle or sad-hick-ups.
            if(LevelInfo.instance.MovesCount == 3 && GamePlay.instance.objectivesCountList[4] > 0 && GamePlay.instance.Board.transform.Find("block-35(Clone)")) {
                if(!GamePlay.instance.Board.transform.Find("block-35(Clone)/CookieManParent/cookieMan").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("sat_to_idle")) {
                    if(!GamePlay.instance.Board.transform.Find("block-35(Clone)/CookieManParent/cookieMan").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("sad-hick-ups")) {
                        GamePlay.instance.Board.transform.Find("block-35(Clone)/CookieManParent/cookieMan").GetComponent<Animator>().SetTrigger("Sad");
                    }
                }
            }
        } 
    }
    public void OnLast3MoveAnimation()
    {
        //for throw pose power skill
        AnimationCategory = "Normal";
        skeletonAnimation.state.ClearTracks();
        // A_Pose chains into the timed A_Loop and A_To_Us cycle in the callback.
        skeletonAnimation.state.SetAnimation(0, "A_Pose", false);
        StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.girl_afraid_sound, 0.2f));
    }
    public void OnBubbleInitAnimation()
    {     
        AnimationCategory = "Normal";

        skeletonAnimation.state.ClearTracks();
        // Showing_Stick and Blowing_Bubbles each return to Idle, with GirlIdleCounter reset, when
        // they complete.
        skeletonAnimation.state.SetAnimation(0, "Showing_Stick", false);
        
    }
    public void OnBubbleGenerateAnimation()
    {
       
        AnimationCategory = "Normal";
        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.state.SetAnimation(0, "Blowing_Bubbles", false);      
    }
}
