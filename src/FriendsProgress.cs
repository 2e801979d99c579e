/*
 * Builds and decorates the episode map each time the panel is enabled. It clones template episode
 * sections until there is one per block of levels, writes each episode's star total, fills the
 * path images up to the player's furthest level and schedules avatar placement. Avatar markers are
 * cloned from a template and placed along an episode's bezier path at a fraction taken from the
 * level number, and players on the same level share one marker. Placement runs after a one-second
 * delay and again whenever the friends-level event fires; OnEnable subscribes to that event and
 * OnDisable unsubscribes. Closing and switching episodes are handed to the parent panel.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using LannoLin.Controllers;
using System.Linq;
using UnityEngine;

public class FriendsProgress : MonoBehaviour {

	[SerializeField]
	Transform EpisodeContainer;
	[SerializeField]
	Transform maplevel;

	private List<GameObject> spawnedMarkers = new List<GameObject> ();

	/// <summary>
	/// The tap is ignored unless input is allowed. Input is then blocked for half a second so
	/// repeated taps are dropped, and OnClose runs 0.3 seconds later through Invoke.
	/// </summary>
	public void OnCloseButtonPressed(UnityEngine.UI.Button button){
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (button, GameUIController.ButtonType.Blue_type_1, true);
			Invoke ("OnClose", 0.3f);
		}
	}

	/// <summary>
	/// Only the missing episodes are appended. With 10 episodes in total and 5 children already
	/// present, EpisodeCreated is 5 and episodes 6 through 10 are created; when enough children
	/// already exist, nothing is added.
	/// </summary>
	private void PrepareRuntimeEpisodeContent(){
		int totalEpisode = UserProfile.TotalLevels / UserProfile.EpisodeTotalLevels;
		int EpisodeCreated = totalEpisode - EpisodeContainer.childCount;
		if (EpisodeCreated > 0) {
			for (int index = ((totalEpisode - EpisodeCreated)+1); index <= totalEpisode; index++) {
				CreateEpisodeContent (index);
			}
		}
	}
		
	/// <summary>
	/// Episodes above 5 reuse one of five sections as a template, cycling by remainder: episode 7
	/// uses Episode_2, and episode 10 uses Episode_5 because a remainder of 0 maps to 5. Episode
	/// numbers of 5 or less always use Episode_1.
	/// </summary>
	private void CreateEpisodeContent(int episodeNumber){
		int baseEpisodeNumber = 1;
		if (episodeNumber > 5) {
			baseEpisodeNumber = episodeNumber % 5;
			if (baseEpisodeNumber == 0)
				baseEpisodeNumber = 5;
		}

		// The template must exist under the container, because reading gameObject from a null Find
		// result throws.
		GameObject epPrefab = EpisodeContainer.Find ("Episode_" + baseEpisodeNumber.ToString ()).gameObject;
		GameObject ep = Instantiate (epPrefab);
		ep.transform.SetParent (EpisodeContainer);
		ep.transform.localScale = Vector3.one;
		ep.name = "Episode_" + episodeNumber.ToString ();

		// Each clone moves to the front of the child order, so the highest-numbered episode ends
		// up first.
		ep.transform.SetAsFirstSibling ();
		// The label shows the episode's last level: episode 3 with 40 levels per episode shows
		// 120.
		int levelEpisodeNumber = (episodeNumber * UserProfile.EpisodeTotalLevels);
		Transform tranLevel=ep.transform.Find ("text-Level");
		if (tranLevel != null)
			tranLevel.GetComponent<Text> ().text= levelEpisodeNumber.ToString ();

		ep.transform.Find ("Line (1)").gameObject.SetActive (true);
		ep.transform.Find ("Line").gameObject.SetActive (false);
	}

	/// <summary>
	/// Sections must be created first, because the star labels and path fills below look them up by
	/// name.
	/// </summary>
	void OnEnable(){
		PrepareRuntimeEpisodeContent ();
		DataBaseManager.OnFriendsLastUnlockedLevelFetched += HandleOnFriendsLastUnlockedLevelFetched;
		// Each placement run, whether from this delayed call or from the event, instantiates a new
		// set of markers.
		Invoke ("HandleOnFriendsLastUnlockedLevelFetched", 1.0f);
	
		int totalEpisode=(UserProfile.TotalLevels/UserProfile.EpisodeTotalLevels);
		if (UserProfile.LevelDetails != null && UserProfile.LevelDetails.Count>0) {
			for (int episodeNumber = 1; episodeNumber <= totalEpisode; episodeNumber++) {
				// Episode n with E levels spans (n-1)E+1 to nE: with E = 40 and n = 2 that is
				// levels 41 to 80. The label reads stars over 3E, for example 57/120.
				int startLevel = (episodeNumber * UserProfile.EpisodeTotalLevels) - (UserProfile.EpisodeTotalLevels - 1);
				int endLevel = (episodeNumber * UserProfile.EpisodeTotalLevels);
				int totalStars = 0;
				totalStars = UserProfile.LevelDetails.FindAll (o => o.LevelNo >= startLevel && o.LevelNo <= (endLevel)).ToList ().Sum (o => o.LevelStar);
				EpisodeContainer.Find ("Episode_" + episodeNumber + "/img-BGCake/img-Bottombanner/txt-No").GetComponent<Text> ().text = totalStars.ToString () + "/" + (UserProfile.EpisodeTotalLevels * 3);
			}
		}

		SetMapForCurentUser ();
	}

	void OnClose(){
		transform.parent.GetComponent<RightSide_Panel> ().onClosePresses (false);
	}

	/// <summary>
    /// Gets the point on the bezier curve (t should be between 0 - 1).
    /// </summary>
    public Vector3 Evaluate(float aTime) {
        // aTime only selects a point along the path of the episode holding the player's last
        // unlocked level, at 40 levels per episode: level 85 gives ceiling(85/40) = 3, so the
        // Episode_3 curve is used.
        int mCurrentEpisode = UserProfile.LastUnlokedLevel;
		int mEpisodeFactor= Mathf.CeilToInt(mCurrentEpisode / 40f);

		BezierCurve paths = null;
		GameObject episode = EpisodeContainer.Find ("Episode_" + mEpisodeFactor).gameObject;
		if (episode != null) {
			paths = episode.transform.Find ("Path").GetComponent<BezierCurve> ();
		}
		float mClampPercent = Mathf.Clamp01(aTime);
			return paths.GetPoint(mClampPercent);
    }

	public void OnEpisodeButtonPressed(Button ClickedButton){
		if (InputController.canInput) {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			if (AudioManager.isSoundEnabled) {
				GameUIController.instance.GetComponent<AudioSource> ().Play ();
			}
			// The number after the underscore in the parent's name is used, so Episode_4 yields 4,
			// with 0 passed as the default.
			int clickedEpisodeNumber = ExtentionMethods.TryParseInt (ClickedButton.transform.parent.name.Split ('_') [1], 0);
			transform.parent.GetComponent<RightSide_Panel> ().onChangeMap (clickedEpisodeNumber);
		}
	}

	/// <summary>
	/// Coarse-to-fine search: 10 samples across 0 to 1, then four passes of 10 samples in a window
	/// around the best time so far. The window's half-width starts at 0.1 and shrinks by a factor
	/// of 9 each pass.
	/// </summary>
	public float ClosestTimeOnBezier(Vector3 aP) {
        float mClosest = CPOB(aP, 0, 1, 10);
		float mHalfResolution = .1f;
		for (int i = 0; i < 4; i++)
		{
			mClosest = CPOB(aP, mClosest - mHalfResolution, mClosest + mHalfResolution, 10);
			mHalfResolution /= 9;
		}
		return mClosest;
	}

	/// <summary>
	/// The end is clamped into 0 to 1, and aEnd itself is never sampled because i stops at aSteps -
	/// 1. Squared distances avoid square roots, and on a tie the earliest sample wins.
	/// </summary>
	float CPOB(Vector3 aP, float aStart, float aEnd, int aSteps) {
		aStart = Mathf.Clamp01(aStart);
		aEnd = Mathf.Clamp01(aEnd);

		float mDiff = (aEnd - aStart) / aSteps;
		float mRet = 0;
		float mSqrShortest = float.MaxValue;
		for (int i = 0; i < aSteps; i++)
		{
			float tim = aStart + mDiff * i;
			float mSqrMag = (Evaluate(tim) - aP).sqrMagnitude;
			if (mSqrMag < mSqrShortest)
			{
				mSqrShortest = mSqrMag;
				mRet = tim;
			}
		}
		return mRet;
	}

	void OnDisable(){
		// This pairs with the subscription in OnEnable, so repeated enables don't stack handlers.
		DataBaseManager.OnFriendsLastUnlockedLevelFetched -= HandleOnFriendsLastUnlockedLevelFetched;
	}

	/// <summary>
	/// The current episode's path is filled to the fraction of its levels reached. For example,
	/// level 85 is in episode 3, the offset is 85 - 2 × 40 = 5, and the fill is 5/40 = 0.125. Every
	/// earlier episode is filled completely, even when the current path isn't found.
	/// </summary>
	private void SetMapForCurentUser(){
		int curLevel = UserProfile.LastUnlokedLevel;

		int episodeIndex = Mathf.CeilToInt(curLevel / 40f);
		BezierCurve paths = null;

		GameObject episode = EpisodeContainer.Find ("Episode_" + episodeIndex).gameObject;
		if (episode != null) {
			paths = episode.transform.Find ("Path").GetComponent<BezierCurve> ();
		}

		if (paths != null) {
			int eplevelFactor = ((episodeIndex - 1) * UserProfile.EpisodeTotalLevels);

			int lastlevel = curLevel - eplevelFactor;

			float mTime = ((float)lastlevel * 100f / 40f)/100f;

			EpisodeContainer.Find ("Episode_" + episodeIndex + "/Path/Image").GetComponent<Image> ().fillAmount = mTime;
		}

		for (int i = 1; i < episodeIndex; i++) {
			EpisodeContainer.Find ("Episode_"+i+"/Path/Image").GetComponent<Image> ().fillAmount = 1f;
		}

	}

	void HandleOnFriendsLastUnlockedLevelFetched (){
		foreach (GameObject marker in spawnedMarkers) {
			if (marker != null)
				Destroy (marker);
		}
		spawnedMarkers.Clear ();
		// With a signed-in user and playing friends, the local entry is set to the local level,
		// entries above the level count are dropped, and the copies are sorted by level. One
		// marker is made per distinct level.
		if (FacebookManager.Instance.isUserLoggedIn () && FacebookManager.Instance.lstPlayingFriendsData.Count>0) {
			List<PlayingFriendsData> lstPlayingFriendsData = new List<PlayingFriendsData> ();

			int indexOfMe = FacebookManager.Instance.lstPlayingFriendsData.FindIndex (data => data.id == FacebookManager.Instance.MeId);
			if (indexOfMe > -1) {
				FacebookManager.Instance.lstPlayingFriendsData [indexOfMe].LastUnlockedLevel = UserProfile.LastUnlokedLevel;
			}
				
			List<PlayingFriendsData> lstFilteredFriendsData = FacebookManager.Instance.lstPlayingFriendsData.FindAll (f => f.LastUnlockedLevel <= UserProfile.TotalLevels).ToList ();
			lstPlayingFriendsData.Clear ();
			foreach (var data in lstFilteredFriendsData) {
				lstPlayingFriendsData.Add (new PlayingFriendsData (data.id, data.name, data.LastUnlockedLevel));
			}

			if (lstPlayingFriendsData.Count > 0) {
				lstPlayingFriendsData = lstPlayingFriendsData.OrderBy (data => data.LastUnlockedLevel).ToList ();

				int levelNo = 0;
				foreach (PlayingFriendsData playerData in lstPlayingFriendsData) {
					// levelNo starts at 0 and the list is sorted, so each distinct level is
					// handled once, using the first player listed at that level.
					if (levelNo != playerData.LastUnlockedLevel) {
						levelNo = playerData.LastUnlockedLevel;

						int numberOfPlayersInLevel = lstPlayingFriendsData.FindAll (data => data.LastUnlockedLevel == playerData.LastUnlockedLevel).Count;

						Transform mlevel = SetMapForLevel (levelNo);

						if (mlevel != null) {
							// The marker stays hidden while its image and frames are set up, and
							// is shown again at the end.
							mlevel.gameObject.SetActive (false);
							int numberOfMySelfInLevel = lstPlayingFriendsData.FindAll (data => data.LastUnlockedLevel == playerData.LastUnlockedLevel && data.id == FacebookManager.Instance.MeId).Count;
							if (numberOfMySelfInLevel > 0) {
								// When OverwriteUserImage is set (by SelectAvatar), the chosen in-game avatar
								// is shown. Otherwise the player's Facebook picture is used,
								// either the downloaded sprite or a FacebookImageUpdator attached
								// to load it.
								if (PlayerPrefs.GetInt ("OverwriteUserImage", 0) != 0) {
									mlevel.Find ("image").GetComponent<Image> ().sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find (o => o.avatarId == UserProfile.avatarId).avatarImage;
								
								} else {
									int meIndex = lstPlayingFriendsData.FindIndex (data => data.id == FacebookManager.Instance.MeId);
									if (lstPlayingFriendsData[meIndex].isImageDownloaded) {
										mlevel.Find ("image").GetComponent<Image> ().sprite = lstPlayingFriendsData [meIndex].sprite;
										mlevel.Find ("fbFrame").gameObject.SetActive (false);
										mlevel.Find ("Multi-frame/image").gameObject.SetActive (false);
									} else {
										mlevel.Find ("image").gameObject.AddComponent<FacebookImageUpdator> ().Fb_Id = lstPlayingFriendsData [meIndex].id;
										mlevel.Find ("image").GetComponent<FacebookImageUpdator> ().isMapProgress = true;
									}
								}
							} else {
								if (playerData.isImageDownloaded) {
									mlevel.Find ("image").GetComponent<Image> ().sprite = playerData.sprite;
									mlevel.Find ("fbFrame").gameObject.SetActive (false);
									mlevel.Find ("Multi-frame/image").gameObject.SetActive (false);
								} else {
									mlevel.Find ("image").gameObject.AddComponent<FacebookImageUpdator> ().Fb_Id = playerData.id;
									mlevel.Find ("image").GetComponent<FacebookImageUpdator> ().isMapProgress = true;
								}
							}

							if (numberOfPlayersInLevel > 1) {
								mlevel.Find ("frame").gameObject.SetActive (false);
								mlevel.Find ("Multi-frame").gameObject.SetActive (true);
								// The name records the player count and the level: three players
								// on level 12 give FBLevelFRImg_3_12.
								mlevel.name = "FBLevelFRImg_" + numberOfPlayersInLevel + "_" + levelNo;
							} else {
								mlevel.Find ("frame").gameObject.SetActive (true);
								mlevel.Find ("Multi-frame").gameObject.SetActive (false);
								mlevel.name = "FBLevelFRImg_1_" + levelNo;
							}

							mlevel.gameObject.SetActive (true);
							mlevel = null;
						}
					}
				}
			}

		} else {
			//No friend playing game, so set me in map
			Transform mlevel = SetMapForLevel (UserProfile.LastUnlokedLevel);
			if (mlevel != null) {
				mlevel.gameObject.SetActive (true);
				mlevel = null; 
			}
		}
	}
		
	/// <summary>
	/// Level 50 falls in episode 2 at offset 10, which is time 0.25 on that path. The method
	/// returns null when that episode section doesn't exist.
	/// </summary>
	Transform SetMapForLevel(int levelNumber){
		BezierCurve paths = null;
		int episodeIndex = Mathf.CeilToInt (levelNumber / 40f);
		if (EpisodeContainer.Find ("Episode_" + episodeIndex) != null) {
			Transform episode = EpisodeContainer.Find ("Episode_" + episodeIndex);
			paths = episode.Find ("Path").GetComponent<BezierCurve> ();
		}

		int eplevelFactor = ((episodeIndex - 1) * 40);
		eplevelFactor = levelNumber - eplevelFactor;
		if (paths != null) {
			float mTime = ((float)eplevelFactor * 100f / 40)/100f;

			Vector3 pos = paths.GetPoint (mTime);

			GameObject markerObj = Instantiate (maplevel.gameObject);
			spawnedMarkers.Add (markerObj);
			markerObj.transform.SetParent (paths.transform.parent);
			// The marker is placed last among the episode's children, so it draws over the path.
			markerObj.transform.SetAsLastSibling();
			markerObj.transform.localScale = Vector3.one;
			markerObj.transform.localEulerAngles = Vector3.zero;

			markerObj.gameObject.SetActive (true);

			markerObj.transform.position = pos;

			// Markers past the middle of the path are mirrored; level 65 gives time 0.625. The
			// frame and image are flipped as well, so their net scale stays unmirrored.
			if (mTime > 0.5f) {
				markerObj.transform.Find ("fbFrame").localScale = new Vector3 (-1, 1, 1);
				markerObj.transform.Find ("image").localScale = new Vector3 (-1, 1, 1);
				markerObj.transform.localScale = new Vector3 (-1, 1, 1);

			} 

			return markerObj.transform;
		}
		return null;
	}
}
