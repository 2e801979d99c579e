/*
 * Runs the boss's Spine skeleton as a state machine. Each public On... method sets
 * AnimationCategory, clears the tracks and starts one clip on track 0. The Complete callback then
 * picks the next clip from the category and the name of the clip that just finished, so the clips
 * chain one into the next. Some steps also play sounds through GamePlay.PlayClip coroutines, spawn
 * pooled particles, or shake the camera. Other scripts reach the component through the static
 * instance.
 */
using DG.Tweening;
using LannoLin.Controllers;
using Spine;
using Spine.Unity;
using UnityEngine;


public class BossAnimationVillan : MonoBehaviour
{
	/// <summary>
	/// Only the first instance to run Awake is stored; later ones leave it unchanged.
	/// </summary>
	public static BossAnimationVillan instance;

	public SkeletonAnimation skeletonAnimation;
	/// <summary>
	/// Counts completed Idle clips. The second one switches to Idle_EB, and any return to Idle from
	/// another clip resets the count.
	/// </summary>
	public int BossIdleCounter = 0;
	/// <summary>
	/// Counts completed Ready_Loop clips. At 5, Ready_Loop_EB plays, and the count is reset after
	/// it.
	/// </summary>
	public int BossGunReadyIdleCounter = 0;

	/// <summary>
	/// Selects the table the Complete callback uses: "LevelStart", "Normal", "LevelComplete" or
	/// "LevelFail".
	/// </summary>
	string AnimationCategory = "Normal";
	/// <summary>
	/// The fired-bubble particle spawns at this transform's position.
	/// </summary>
	public Transform gun_villan;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void Start()
	{
		skeletonAnimation = GetComponent<SkeletonAnimation>();
		// The handler is added in Start and removed in OnDestroy, so it does not outlive this
		// component.
		skeletonAnimation.state.Complete += BossAnimationsCompleteCallbacks;
	}

	void OnDestroy()
	{
		skeletonAnimation.state.Complete -= BossAnimationsCompleteCallbacks;
	}

	void BossAnimationsCompleteCallbacks(TrackEntry entry)
	{
		// Track time in whole seconds. A looping entry raises Complete on every loop while its
		// trackTime keeps growing, so this value picks which completion ends a loop. For example,
		// in Normal, Hit_DZ2 moves on only when trackTime is between 3 and 4.
		int intAnimTime = Mathf.FloorToInt((float)entry.trackTime);
		switch (AnimationCategory)
		{
			// Idle leads to D_Smile with the smile sound, which then drops into Normal and a fresh
			// Idle.
			case "LevelStart":
				if (entry.animation.name.ToString().Equals("Idle"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "D_Smile", false);
					StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.boss_smile_sound, 0));
				}
				else if (entry.animation.name.ToString().Equals("D_Smile"))
				{
					AnimationCategory = "Normal";
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				break;

			case "Normal":
				if (entry.animation.name.ToString().Equals("Idle"))
				{
					BossIdleCounter++;
					if (BossIdleCounter >= 2)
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
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				else if (entry.animation.name.ToString().Equals("Ready"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Ready_Loop", false);
				}
				else if (entry.animation.name.ToString().Equals("Ready_Loop"))
				{
					BossGunReadyIdleCounter++;
					if (BossGunReadyIdleCounter >= 5)
					{
						skeletonAnimation.state.ClearTracks();
						skeletonAnimation.state.SetAnimation(0, "Ready_Loop_EB", false);
					}
					else
					{
						skeletonAnimation.state.ClearTracks();
						skeletonAnimation.state.SetAnimation(0, "Ready_Loop", false);
					}		
 				}
				else if (entry.animation.name.ToString().Equals("Ready_Loop_EB"))
				{
					BossGunReadyIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Ready_Loop_2", false);
					StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.boss_eyebrow_sound, 0.3f));
				}
				else if (entry.animation.name.ToString().Equals("Ready_Loop_2"))
				{
					BossGunReadyIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Ready_Loop", false);
				}
				else if (entry.animation.name.ToString().Equals("Push_Trigger"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Up_Smile", false);
					StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.boss_smile_sound, 0));
				}
				else if (entry.animation.name.ToString().Equals("Up_Smile"))
				{
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				else if (entry.animation.name.ToString().Equals("Afraid"))
				{
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				else if (entry.animation.name.ToString().Equals("Right_Side"))
				{
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				else if (entry.animation.name.ToString().Equals("Thinking"))
				{
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				else if (entry.animation.name.ToString().Equals("Hit_B1"))
				{
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				else if (entry.animation.name.ToString().Equals("Hit_S1"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Hit_S2", false);
				}
				else if (entry.animation.name.ToString().Equals("Hit_S2"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Hit_S3", false);
				}
				else if (entry.animation.name.ToString().Equals("Hit_S3"))
				{
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				else if (entry.animation.name.ToString().Equals("Ready_Loop_Hit_L"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Ready_Loop_Hit_P", false);
				}
				else if (entry.animation.name.ToString().Equals("Ready_Loop_Hit_P"))
				{
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Ready_Loop", false);
				}
				else if (entry.animation.name.ToString().Equals("Hit_DZ1"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Hit_DZ2", true);
				}
				else if (entry.animation.name.ToString().Equals("Hit_DZ2") && intAnimTime == 3)
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Hit_DZ3", false);
				}
				else if (entry.animation.name.ToString().Equals("Hit_DZ3"))
				{
					BossIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				break;

			// Two chains run here. The cap-throw chain loops Sad_Loop, inserting Sad_User_Side
			// once at least two seconds have passed. The defeat chain runs Ready_Loop_Hit_DZ, then
			// Hit_DZ1, then looping Hit_DZ2, then Hit_FD. Hit_FD has no follow-up here, so the
			// chain ends with it.
			case "LevelComplete":
				if (entry.animation.name.ToString().Equals("Throwing_Cap"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Sad_Loop", true);
				}
				else if (entry.animation.name.ToString().Equals("Sad_Loop"))
				{
					if(intAnimTime >= 2)
					{
						skeletonAnimation.state.ClearTracks();
						skeletonAnimation.state.SetAnimation(0, "Sad_User_Side", false);
					}
					
				}
				else if (entry.animation.name.ToString().Equals("Sad_User_Side"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Sad_Loop", true);
				}
				else if (entry.animation.name.ToString().Equals("Ready_Loop_Hit_DZ"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Hit_DZ1", false);
				}
				else if (entry.animation.name.ToString().Equals("Hit_DZ1"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Hit_DZ2", true);
				}
				else if (entry.animation.name.ToString().Equals("Hit_DZ2") && intAnimTime == 1)
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Hit_FD", false);
					StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.boss_death_sound, 0.5f));
					// The death sound starts 0.5 s in. The shake lasts 0.5 s and waits 1.62 s, and
					// vibration fires when it starts. The shadow is hidden and the Boss2Health
					// panel slides to (301, -600) over 0.8 s.
					Camera.main.DOShakePosition(0.5f, new Vector3(0.3f, 0.15f, 0), 20, 90).SetDelay(1.62f).OnStart(() =>
					{
						GameUIController.instance.ScreenAndMobileVibrate();
					});
					transform.parent.Find("shadow").gameObject.SetActive(false);
					GamePlay_UI.instance.transform.Find("Boss2Health").DOLocalMove(new Vector2(301, -600), 0.8f);
				}
				else if (entry.animation.name.ToString().Equals("Hit_DZ3"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Hit_FD", false);
				}
				break;


			// Only D_Smile is handled. It returns the boss to Normal and Idle after a failed
			// level.
			case "LevelFail":
				if (entry.animation.name.ToString().Equals("D_Smile"))
				{
					BossIdleCounter = 0;
					AnimationCategory = "Normal";
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle", false);
				}
				break;

		}
	}

	public void OnLevelStartAnimation()
	{
		AnimationCategory = "LevelStart";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Idle", false);
	}

	/// <summary>
	/// Alternates on each call that passes the check: odd calls play Right_Side and even calls play
	/// Thinking, then the count resets.
	/// </summary>
	int count = 0;
	public void OnDoNothingAnimation()
	{
		// A substring test on the animation state's text. It also matches Ready_Loop_2,
		// Ready_Loop_EB and the Ready_Loop_Hit clips, so none of the aiming poses is interrupted.
		if (!skeletonAnimation.state.ToString().Contains("Ready_Loop"))
		{
			AnimationCategory = "Normal";
			skeletonAnimation.state.ClearTracks();
			count++;
			switch (count)
			{
				case 1:
					skeletonAnimation.state.SetAnimation(0, "Right_Side", false);
					break;
				case 2:
					count = 0;
					skeletonAnimation.state.SetAnimation(0, "Thinking", false);
					break;
			}
		}	
	}

	public void OnLevelCompleteAnimation()
	{
		AnimationCategory = "LevelComplete";
		GamePlay_UI.instance.txtObjectiveShow.text = "1/1";
		// "Ready" matches every clip in the aiming family, including plain Ready. Both branches
		// lead to Hit_FD through the LevelComplete table.
		if (skeletonAnimation.state.ToString().Contains("Ready"))
		{
			skeletonAnimation.state.ClearTracks();
			skeletonAnimation.state.SetAnimation(0, "Ready_Loop_Hit_DZ", false);
		}
		else
		{
			skeletonAnimation.state.ClearTracks();
			skeletonAnimation.state.SetAnimation(0, "Hit_DZ1", false);
		}
	}

	public void OnLevelFailAnimation()
	{
		AnimationCategory = "LevelFail";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "D_Smile", false);
		StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.boss_smile_sound, 0));
	}

	public void OnBossAfraidAnimation()
	{
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Afraid", false);
	}

	/// <summary>
	/// Outside the aiming loop it enters the small-hit chain at Hit_S2. While aiming it plays the
	/// Ready_Loop_Hit clips, which return to Ready_Loop.
	/// </summary>
	public void OnBossSmallHitAnimation()
	{
		if (!skeletonAnimation.state.ToString().Contains("Ready_Loop"))
		{
			AnimationCategory = "Normal";
			skeletonAnimation.state.ClearTracks();
			skeletonAnimation.state.SetAnimation(0, "Hit_S2", false);
		}
		else
		{
			AnimationCategory = "Normal";
			skeletonAnimation.state.ClearTracks();
			skeletonAnimation.state.SetAnimation(0, "Ready_Loop_Hit_L", false);
		}
	}

	public void OnBossBigHitAnimation()
	{
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Hit_B1", false);
	}

	/// <summary>
	/// Boss calls this on the second of its three-call cycle.
	/// </summary>
	public void OnGunReadyAnimation()
	{
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Ready", false);
		StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.boss_ready_sound, 0));
	}

	/// <summary>
	/// In Normal, the chain is Hit_DZ1, then Hit_DZ2 for about three seconds, then Hit_DZ3, then
	/// Idle. Stars spawn 2.5 units above the boss, and both they and the sound are skipped while
	/// Constants.isVideoCapture is set.
	/// </summary>
	public void OnDizzinessAnimation()
	{
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Hit_DZ1", false);

		if (!Constants.isVideoCapture)
		{
			Transform t = ParticleSpawner.ParticlePool.Spawn("boss_stars");
			t.transform.position = new Vector2(transform.position.x, transform.position.y + 2.5f);
			StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.boss_diz_sound, 0));
		}
	}

	/// <summary>
	/// Boss.anim calls this once per thrown block, so two blocks restart Push_Trigger and the
	/// sounds twice. The particle sits at the gun with z -1 and a -71 degree tilt. The two throw
	/// sounds start 0.15 s apart.
	/// </summary>
	public void OnGunFireAnimation()
	{
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Push_Trigger", false);
		Transform explo =  ParticleSpawner.ParticlePool.Spawn("villian_bad_bubble");
		explo.position = new Vector3(gun_villan.position.x, gun_villan.position.y, -1.0f);
		explo.localRotation = Quaternion.Euler(0.0f, 0.0f, -71.0f);
		StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.boss_throw2_sound, 0));
		StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.boss_throw3_sound, 0.15f));
	}
	/// <summary>
	/// Same as OnGunFireAnimation, but plays no sounds.
	/// </summary>
	public void OnGunFireAnimationNew()
	{
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Push_Trigger", false);
		Transform explo = ParticleSpawner.ParticlePool.Spawn("villian_bad_bubble");
		explo.position = new Vector3(gun_villan.position.x, gun_villan.position.y, -1.0f);
		explo.localRotation = Quaternion.Euler(0.0f, 0.0f, -71.0f);
	}
}
