/*
 * Positions the player's frame marker on an episode map beside the current level, plays the unlock
 * effects (star animation, shared particle, sound, level symbol sprite) and hands the next level
 * to a curve component that moves the frame. Start caches this episode's level symbol data and the
 * EpisodeFrameCurve on the same object. MoveToPath, OnEventComplete and SetPositionForFrame all
 * look up levels as sibling objects named "Level-N", route effects through SetLevelUnlockParticle
 * and keep LevelObj on the level they last acted on. OnEnable and OnDisable add and remove
 * FacebookManager event handlers that switch the frame between a regular frame and the user's
 * downloaded profile image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LannoLin;
using UnityEngine.UI;
using LannoLin.Controllers;

public class EpisodeScreenFrameMove : MonoBehaviour
{
    /// <summary>
    /// Played once through the GameUIController AudioSource when a new level's unlock effect runs
    /// with sound enabled.
    /// </summary>
    [SerializeField]
    private AudioClip LevelUnlockSound;

    /// <summary>
    /// One particle object shared by every unlock; it is moved, sometimes reparented, and toggled,
    /// and callers hide it again after each SetLevelUnlockParticle run.
    /// </summary>
    [SerializeField]
    private Transform LevelUnlockParticle;

    /// <summary>
    /// Fetched in Start; TransitObject and MoveToPath use it without a null check, so they depend
    /// on Start having run.
    /// </summary>
    private EpisodeFrameCurve Curvedpath;

    /// <summary>
    /// Waits use duration - 0.8f, so with 1.2f the frame gets 0.4 seconds after its target is
    /// handed to the curve.
    /// </summary>
    private float duration = 1.2f;

    private Transform LevelObj;
    /// <summary>
    /// Empty until Start replaces it; while empty, the FindIndex check in SetLevelUnlockParticle
    /// returns -1 and the symbol sprite swap is skipped.
    /// </summary>
    private List<LevelSymbolsInfo> lvls = new List<LevelSymbolsInfo>();

    private void Start()
    {
        lvls = LevelSymbolGetter.instance.GetLevelSymbolsForEpisode(EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber);
        
        Curvedpath = GetComponent<EpisodeFrameCurve>();

		// Key absent means tournament level 0 is passed.
		EpisodeScrollManager.Instance.CrownSetOnFreame(PlayerPrefs.GetInt("CrownTournamentLevel", 0));
    }
        
    /// <summary>
    /// Unity calls this when a renderer on this object becomes visible; a user who is not logged in
    /// gets the regular frame by reusing the logout handler.
    /// </summary>
    private void OnBecameVisible()
    {
        if (EpisodeScreenManager.instance.gameObject.activeSelf && !Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            OnLogoutCompleted(true);
        }
    }

    public void TransitObject(GameObject TransitObject) {
        LevelObj = TransitObject.transform;

        Curvedpath.TransitObject(TransitObject);
    }

    /// <summary>
    /// Locks the map's ScrollRect for the whole animation and unlocks it at the end of either
    /// branch. For level 1 the effects play on level 1 itself with no movement; otherwise they play
    /// on level N-1, the curve gets "Level-N", and the new level's particle follows. Example:
    /// CurrentUnlockedLevel 5 uses "Level-4/Level-Content" as start and "Level-5" as target.
    /// </summary>
    IEnumerator MoveToPath(int CurrentUnlockedLevel)
    {
        EpisodeScrollManager.Instance.episodeScroll.GetComponent<ScrollRect>().enabled = false;
        if (!EpisodeScreenManager.instance.isEventLevel)
        {
            EpisodeScrollManager.Instance.SetCurrentUnlockLevelImage(CurrentUnlockedLevel);
        }
        else
        {
            EpisodeScrollManager_Event.Instance.SetCurrentUnlockLevelImage(CurrentUnlockedLevel);
        }
        
        bool MovePath = true;
        bool IsTreasurBoxAnim = false;

        if (CurrentUnlockedLevel == 1)
        {
            Transform LevelObject = transform.parent.Find("Level-" + CurrentUnlockedLevel + "/Level-Content");
            LevelObj = LevelObject;
            // The star shows only while the episode's _unlockLevel flag is false.
            LevelObject.Find("enable").Find("star").gameObject.SetActive(EpisodeScreenManager.instance.EpisodeData._unlockLevel == false);
            yield return new WaitForSeconds(1.5f);
                // Yielding the Coroutine returned by StartCoroutine waits until the star animation
                // finishes before the particle starts.
                yield return EpisodeScreenManager.instance._container_episodeLevel.GetComponent<EpisodeStarAnim>().StartCoroutine("StartStarAnimation", LevelObject.Find("enable/star"));
                // Passing true makes SetLevelUnlockParticle wait 1 s twice internally.
                yield return StartCoroutine(SetLevelUnlockParticle(LevelObject, true));
                LevelUnlockParticle.gameObject.SetActive(false);
            	yield return new WaitForSeconds(1f);
            
            EpisodeScrollManager.Instance.episodeScroll.GetComponent<ScrollRect>().enabled = true;
            MovePath = false;
        }


        if (MovePath)
        {

            Transform LevelObject = transform.parent.Find("Level-" + (CurrentUnlockedLevel - 1) + "/Level-Content");

            LevelObj = LevelObject;
            Transform NextLevelObject = (IsTreasurBoxAnim == true) ? transform.parent.Find("TreasureBox") : transform.parent.Find("Level-" + CurrentUnlockedLevel);
            // The value is written and read back immediately, so the condition below holds and
            // this block runs on every call.
            PlayerPrefs.SetInt("IntroAnimation", 2);
            if (PlayerPrefs.GetInt("IntroAnimation", 0) > 1)
            {
                LevelObject.Find("enable").Find("star").gameObject.SetActive(EpisodeScreenManager.instance.EpisodeData._unlockLevel == false);
                yield return new WaitForSeconds(1.5f);
                // Not yielded, unlike the level-1 branch, so the star animation runs alongside the
                // waits that follow.
                EpisodeScreenManager.instance._container_episodeLevel.GetComponent<EpisodeStarAnim>().StartCoroutine("StartStarAnimation", LevelObject.Find("enable/star"));

                // While a tournament timer still has time left, the sequence gets an extra 1.5 s.
                if (Singleton<TournamentTimerController>.Instance.TournamentRemainingTime > 0)
                {
                    yield return new WaitForSeconds(1.5f);
                }
                // With false the particle stays hidden and both internal waits are zero seconds,
                // but the level still switches to its enabled look.
                yield return StartCoroutine(SetLevelUnlockParticle(LevelObject, false));
                LevelUnlockParticle.gameObject.SetActive(false);
            }
            PlayerPrefs.SetInt("IntroAnimation", 2);


            // When a special theme is running, the frame jumps to the previous level's local
            // position, or for event levels to its world position through LevelObj, before moving.
            if(UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty) 
            {
                transform.localPosition = LevelObject.transform.localPosition;
                if(EpisodeScreenManager.instance.isEventLevel)
                {
                    transform.position = LevelObj.transform.position;
                }

            }


            // Find returns null when no sibling "Level-N" exists; then the curve is not started.
            if (NextLevelObject != null)
            {  
                    Curvedpath.TransitObject(NextLevelObject.gameObject);
            }

            yield return new WaitForSeconds(duration - 0.8f);

            // The new level's sound and particle play only when the episode itself is not being
            // unlocked.
            if (!EpisodeScreenManager.instance.EpisodeData._unlockEpisode)
            {
                LevelObject = transform.parent.Find("Level-" + CurrentUnlockedLevel + "/Level-Content");


                LevelObj = LevelObject;
                // With sound enabled an extra 1 s wait comes before the sound; with sound off
                // there is no wait.
                if (LannoLin.Controllers.AudioManager.isSoundEnabled)
                    {
                        yield return new WaitForSeconds(1f);
                        GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(LevelUnlockSound);

                        
                     }
                if (!IsTreasurBoxAnim)
                {
                    yield return StartCoroutine(SetLevelUnlockParticle(LevelObject, true));
                    LevelUnlockParticle.gameObject.SetActive(false);
                }
            }
            EpisodeScrollManager.Instance.episodeScroll.GetComponent<ScrollRect>().enabled = true;
        }

    }

    /// <summary>
    /// Event version of the unlock: snaps the frame to the completed level, hides its star, plays
    /// the star animation and particle there, then sends the frame toward the "treasurePos"
    /// sibling. It leaves the ScrollRect alone and does not hide the particle afterwards. The run
    /// takes about 1.5 s + 2 s + 0.4 s + 0.5 s.
    /// </summary>
    public IEnumerator OnEventComplete(int CurrentUnlockedLevel)
    {
        
        Transform LevelObject = transform.parent.Find("Level-"+CurrentUnlockedLevel+"/Level-Content");
        transform.position =LevelObject.position;
        
        LevelObj = LevelObject;
        
        Transform NextLevelObject = transform.parent.Find("treasurePos");
        
        // The star is hidden unconditionally here, unlike in MoveToPath.
        LevelObject.Find("enable").Find("star").gameObject.SetActive(false);
        yield return new WaitForSeconds(1.5f);

        EpisodeScreenManager.instance._container_episodeLevel.GetComponent<EpisodeStarAnim>().StartCoroutine("StartStarAnimation", LevelObject.Find("enable/star"));
        yield return StartCoroutine(SetLevelUnlockParticle(LevelObject, true));
        
       
        
        PlayerPrefs.SetInt("IntroAnimation", 2);
        if (NextLevelObject != null)
        {
            Curvedpath.TransitObject(NextLevelObject.gameObject);
        }
        
        yield return new WaitForSeconds(duration - 0.8f);
        
        
        LevelObject = transform.parent.Find("Level-" + CurrentUnlockedLevel + "/Level-Content");
       

        LevelObj = LevelObject;
        
        
        // A final hold, so a caller yielding on this coroutine waits 0.5 s more before continuing.
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Resets the shared particle, shows it only when asked, and puts it at the level's world x and
    /// y with z -2. Without a special theme it is nudged 60 units up in its current parent. With a
    /// theme it is reparented to the level's parent and SetPaentFOrParticle is scheduled. The level
    /// then gets its enabled look, an optional symbol sprite, and finally the scroll manager's
    /// current-level particle. With a null level only the visibility toggle happens.
    /// </summary>
    public IEnumerator SetLevelUnlockParticle(Transform LevelToSetParticle, bool EnableLevelUnlockParticle)
    {
        LevelUnlockParticle.gameObject.SetActive(false);

        if (EnableLevelUnlockParticle == true)
            {
                LevelUnlockParticle.gameObject.SetActive(true);

            }

        if (LevelToSetParticle != null)
        {
            
            LevelUnlockParticle.transform.position = new Vector3(LevelToSetParticle.position.x, LevelToSetParticle.position.y, -2f);
            
            // Read after the world move, so the 60-unit lift starts from the level's spot.
            Vector2 pos =  LevelUnlockParticle.GetComponent<RectTransform>().anchoredPosition;
            if(UserProfile.instance.GetCurrentRunningSpecialTheme()==string.Empty)
            {
                LevelUnlockParticle.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, pos.y + 60);
            }
            else
            {
                LevelUnlockParticle.SetParent(LevelToSetParticle.parent);
                LevelUnlockParticle.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 15, 0);

                // Invoke finds the method by name, so this string must match SetPaentFOrParticle
                // exactly; the particle is returned and hidden 1.2 s later.
                Invoke("SetPaentFOrParticle",1.2F);
            }
            yield return new WaitForSeconds((EnableLevelUnlockParticle == true) ? 1f : 0);
            LevelToSetParticle.Find("enable").gameObject.SetActive(true);
            LevelToSetParticle.Find("disable").gameObject.SetActive(false);
            LevelToSetParticle.Find("txt-level").gameObject.SetActive(true);

           
          // The symbol swap happens only when the last unlocked level is in this episode's list,
          // the particle is enabled and no special theme runs.
          if(lvls.FindIndex(x=>x.level == UserProfile.LastUnlokedLevel)!=-1)
            {
                if(EnableLevelUnlockParticle)
                {
                    if(UserProfile.instance.GetCurrentRunningSpecialTheme()==string.Empty)
                    {
                        int i=0;
                        // The level number comes from the parent's name, which is "Level-N" for a
                        // "Level-N/Level-Content" argument. Example: parent "Level-7" whose entry
                        // has levelSymbol 3 gives index 2. int.Parse throws if the text after '-'
                        // is not a number.
                        i = lvls.Find(x=> x.level == int.Parse(LevelToSetParticle.parent.name.Split('-')[1])).levelSymbol -1;

                        // The sprite set is chosen by whether the last unlocked level, not the
                        // parsed level, is in HardLevelDataFromList.
                        if(UserProfile.instance.HardLevelDataFromList.Contains(UserProfile.LastUnlokedLevel))
                        {
                            LevelToSetParticle.transform.Find("img-LevelSysmbol").GetComponent<Image>().sprite = EpisodeScrollManager.Instance.HardLevelSprites[i];
                        }
                        else
                        {
                            LevelToSetParticle.transform.Find("img-LevelSysmbol").GetComponent<Image>().sprite = EpisodeScrollManager.Instance.LastUnlockLevelSprites[i];
                        }
                        // SetNativeSize resizes the image to the new sprite's pixel size, since
                        // symbol sprites may differ in size.
                        LevelToSetParticle.transform.Find("img-LevelSysmbol").GetComponent<Image>().SetNativeSize();
						EpisodeScrollManager.Instance.CrownSetOnFreame(PlayerPrefs.GetInt("CrownTournamentLevel", 0));
                    }
                }
            }
           yield return new WaitForSeconds((EnableLevelUnlockParticle == true) ? 1f : 0);
            // Picks which scroll manager's current-level particle to show, based on the event
            // flag.
            if(EpisodeScreenManager.instance.isEventLevel)
            {
                EpisodeScrollManager_Event.Instance.CurrentLevelParticle.gameObject.SetActive(true);
            }
            else{
            EpisodeScrollManager.Instance.CurrentLevelParticle.gameObject.SetActive(true);
            }
        }

    }
    /// <summary>
    /// Undoes the special-theme reparent. SetParent keeps world scale by default and so changes
    /// localScale, which is why scale is reset to one.
    /// </summary>
    public void SetPaentFOrParticle()
    {
        LevelUnlockParticle.SetParent(EpisodeScreenManager.instance._container_episodeLevel);
        LevelUnlockParticle.gameObject.SetActive(false);
        LevelUnlockParticle.localScale = Vector3.one;
	}

    /// <summary>
    /// Places the frame without movement. previousLevels is 0, so the level number equals
    /// CurrentUnlockedLevel. Level 1 is handled always, and it plays effects when _unlockLevel is
    /// true. Other levels are placed only when _unlockLevel is false. Last, the GoToLastUnlock
    /// button is toggled by height.
    /// </summary>
    IEnumerator SetPositionForFrame(int CurrentUnlockedLevel)
    {
        // This local flag means a special theme is running, which is separate from
        // EpisodeScreenManager.instance.isEventLevel used further down.
        bool isEventLevel = UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty ? false : true;
        {
            int previousLevels = 0;
            int currentUnlockedLevelNumber = CurrentUnlockedLevel - previousLevels;

            if (currentUnlockedLevelNumber == 1)
            {
              Transform LevelObject = null;

                LevelObject = transform.parent.Find("Level-" + currentUnlockedLevelNumber + "/Level-Content");

                LevelObj = LevelObject;

                // The frame goes to the opposite side from where the level sits. Example:
                // "Level-1" at (120, 400) puts the frame at (30, 330); the user tag keeps scale
                // one and a -3 x offset, while on the other side it is mirrored with scale -1 on
                // x.
                if (LevelObject.localPosition.x>0)
                {
                    transform.localPosition = LevelObject.parent.localPosition + new Vector3(-90f, -70f, 0);
                    if(!isEventLevel)
                    {
                        transform.Find("Content/user-tag").transform.localScale = Vector3.one;
                        transform.Find("Content/user-tag").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-3,0,0);
                    }
                }
                else
                {
                    transform.localPosition = LevelObject.parent.localPosition + new Vector3(90f, -70f, 0);
                    if(!isEventLevel)
                    {
                        transform.Find("Content/user-tag").transform.localScale=new Vector3(-1,1,1);
                        transform.Find("Content/user-tag").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0,0,0);
                    }
                }

                // For event levels the world position overrides the offset just applied.
                if(EpisodeScreenManager.instance.isEventLevel)
                {
                    transform.position = LevelObj.transform.position;
                }


                LevelObject.Find("enable").Find("star").gameObject.SetActive(EpisodeScreenManager.instance.EpisodeData._unlockLevel == false);

                yield return new WaitForSeconds(1.5f);
                // The unlock effects play only when _unlockLevel is true, the opposite of the star
                // condition above.
                if (EpisodeScreenManager.instance.EpisodeData._unlockLevel == true)
                {

                    yield return EpisodeScreenManager.instance._container_episodeLevel.GetComponent<EpisodeStarAnim>().StartCoroutine("StartStarAnimation", LevelObject.Find("enable/star"));
                    yield return StartCoroutine(SetLevelUnlockParticle(LevelObject, true));
                    LevelUnlockParticle.gameObject.SetActive(false);
                }

            }
            else if (EpisodeScreenManager.instance.EpisodeData._unlockLevel == false)
            {
                // Uses the "Level-N" object itself, not its Level-Content child.
                Transform LevelObject2 = transform.parent.Find("Level-" + currentUnlockedLevelNumber);

                LevelObj = LevelObject2;

                if (!isEventLevel)
                {
                    if (LevelObject2.localPosition.x > 0)
                    {
                        transform.localPosition = LevelObject2.localPosition + new Vector3(-90f, -70f, 0);
                        if(!isEventLevel)
                        {
                            transform.Find("Content/user-tag").transform.localScale=Vector3.one;
                            transform.Find("Content/user-tag").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-3,0,0);
                        }
                    }
                    else
                    {
                        transform.localPosition = LevelObject2.localPosition + new Vector3(90f, -70f, 0);
                        if(!isEventLevel)
                        {
                            transform.Find("Content/user-tag").transform.localScale=new Vector3(-1,1,1);
                            transform.Find("Content/user-tag").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0,0,0);
                        }
                    }
                }
                else
                {
                    // Themed placement uses an 82-unit drop, leaves the user tag alone and then
                    // resets scale through SetTransformPosition.
                    if (LevelObject2.localPosition.x > 0)
                    {
                        transform.localPosition = LevelObject2.localPosition + new Vector3(-90f, -82f, 0);
                    }
                    else
                    {
                        transform.localPosition = LevelObject2.localPosition + new Vector3(90f, -82f, 0);
                    }

                    if(EpisodeScreenManager.instance.isEventLevel)
                    {
                        transform.position = LevelObj.transform.position;
                    }
                    
                    SetTransformPosition();
                }
            }  
        }
        // The button shows when the moving object is more than 1 world unit below it, and is
        // hidden otherwise.
        if (EpisodeScreenManager.instance._movingObject.transform.position.y < (EpisodeScreenManager.instance.GoToLastUnlock.transform.position.y - 1f))
            EpisodeScreenManager.instance.GoToLastUnlock.gameObject.SetActive(true);
        else
            EpisodeScreenManager.instance.GoToLastUnlock.gameObject.SetActive(false);
    }

    void OrientationDetector_OnOrientationChanged(ScreenOrientation obj)
    {
        // The call is delayed by 0.8 s and found by name, so the string must match the method
        // name.
        Invoke("SetTransformPositionandScale",0.8f);
    }
    
    public void SetTransformPositionandScale()	
    {
    }

    /// <summary>
    /// Scales a value authored for a 1136-wide layout to the current width. Example: width 2272 and
    /// pos 90 return 180.
    /// </summary>
    private float getCalculatedValue(float Currentwidth, float pos )
    {
        return (Currentwidth * pos) / 1136F;
    }

    public void SetTransformPosition()
    {
        if(UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty) 
        {
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Adds handlers in OnEnable and removes them in OnDisable, so the static events do not call
    /// into a disabled object. Calling the image handler with the user's own id shows an already
    /// downloaded picture at once. The frame then moves back beside the last unlocked level, or the
    /// level before it when _unlockLevel is true (6 gives "Level-5", 1 stays 1). This is skipped
    /// during a first-level unlock, story mode or story animation.
    /// </summary>
    void OnEnable()
    {
        FacebookManager.OnImageDownloadCompleted += OnImageDownloadCompleted;
        FacebookManager.OnLogoutCompleted += OnLogoutCompleted;
        OnImageDownloadCompleted(Singleton<FacebookManager>.Instance.MeId);
        SetTransformPositionandScale();
        int last = UserProfile.LastUnlokedLevel;
        Transform LevelToBackTrack = null;
        if (EpisodeScreenManager.instance.EpisodeData._unlockLevel == false)
            LevelToBackTrack = transform.parent.Find("Level-" + (UserProfile.LastUnlokedLevel) + "");
        else
        {
            last = UserProfile.LastUnlokedLevel == 1 ? 1 : UserProfile.LastUnlokedLevel - 1;
            LevelToBackTrack = transform.parent.Find("Level-" + last + "");
        }
        if (LevelToBackTrack != null && GameController.IsfirstLevelUnlock == false && Constants.isStory==false && EpisodeScrollManager.isStoryAnim == false)
        {
            //move the player to last known level
            if (LevelToBackTrack.localPosition.x > 0)
                transform.localPosition = LevelToBackTrack.localPosition + new Vector3(-90f, -70f, 0);
            else
                transform.localPosition = LevelToBackTrack.localPosition + new Vector3(90f, -70f, 0);
        }


    }

    private void OnLogoutCompleted(bool status)
    {
        // Event levels nest the content one level deeper, under "Container". The status argument
        // is not read.
        Transform user_content = EpisodeScreenManager.instance.isEventLevel ? this.transform.Find("Container/Content") : this.transform.Find("Content");
        user_content.Find("regular-frame").gameObject.SetActive(true);
        user_content.Find("Frame").gameObject.SetActive(false);
        user_content.Find("user_fb_Image").gameObject.SetActive(false);
    }

    void OnDisable()
    {
        FacebookManager.OnImageDownloadCompleted -= OnImageDownloadCompleted;
        FacebookManager.OnLogoutCompleted -= OnLogoutCompleted;
    }

    /// <summary>
    /// Events for other user ids are ignored. The frame switches only when the user's own entry
    /// exists in the friends list and its image is downloaded. The "regular-frame" check guards
    /// against a content layout without these children.
    /// </summary>
    private void OnImageDownloadCompleted(string uid)
    {
        if (Singleton<FacebookManager>.Instance.MeId == uid)
        {
            int index = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == Singleton<FacebookManager>.Instance.MeId);
            if (index > -1 && Singleton<FacebookManager>.Instance.lstPlayingFriendsData[index].isImageDownloaded)
            {
                Transform user_content = EpisodeScreenManager.instance.isEventLevel ? this.transform.Find("Container/Content") : this.transform.Find("Content");
                if (user_content.Find("regular-frame")!=null)
                {
                user_content.Find("regular-frame").gameObject.SetActive(false);
                user_content.Find("Frame").gameObject.SetActive(true);
                user_content.Find("user_fb_Image").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[index].sprite;
                user_content.Find("user_fb_Image").gameObject.SetActive(true);
                }
            }
        }
    }

    public void EnableMultipleFriend(){}
    public void DisableMultipleFriend(){}
}
