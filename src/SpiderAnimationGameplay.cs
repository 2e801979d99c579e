/*
 * Drives the spider's Spine skeleton on track 0. Public On... methods start a reaction animation,
 * and the Complete callback chains each finished animation into the next one, for example hit,
 * then throw, then smile, then idle. The callback also plays sounds through GamePlay. The callback
 * is registered in Start and removed in OnDestroy. A trigger from a qualifying fireball makes the
 * spider's block remove it.
 */
using UnityEngine;

public class SpiderAnimationGameplay : MonoBehaviour
{	
	
	public Spine.Unity.SkeletonAnimation skeletonAnimation;
	/// <summary>
	/// Only the first instance to wake is kept; later spiders do not replace it.
	/// </summary>
	public static SpiderAnimationGameplay instance = null;  //Allow Access To This Class or Singleton Design Pattern
	string AnimationCategory = "Normal";
	/// <summary>
	/// Counts finished Idle loops since the last idle break, and decides when Idle_EB plays.
	/// </summary>
	public int SpiderIdleCounter = 0;
	void Awake() 
	{
		if (instance == null) 
		{
			// First run, set the instance
			instance = this;
		}
	}

	void Start()
	{
		skeletonAnimation = this.transform.GetComponent<Spine.Unity.SkeletonAnimation> ();
		// Subscribing here means every animation set later on this state reports back to
		// SpiderAnimationsCompleteCallbacks.
		skeletonAnimation.state.Complete += SpiderAnimationsCompleteCallbacks;
	}

	void OnDestroy()
	{
		
		if (skeletonAnimation != null) 
		{
			
			skeletonAnimation.state.Complete -= SpiderAnimationsCompleteCallbacks;
		}
	}


	//This Function Will Call When Player Kills Spider. 
	void OnTriggerEnter2D(Collider2D coll) 
	{
		// The spider is removed only when both tests pass: its grandparent block's rowID is at
		// least Constants.ACTIVE_ROW, and the colliding block has typeID 80. Destroying the
		// collider first keeps the same hit from firing again.
		if (coll.gameObject.name == "FireBall"){ 
			if ((transform.parent.parent.GetComponent<Block> ().rowID >= Constants.ACTIVE_ROW) && (coll.gameObject.GetComponent<Block> ().typeID == 80)) {
				Destroy (this.GetComponent<CircleCollider2D> ());
				transform.parent.GetComponent<MovableBlock2> ().destroyCurrentSpider ();
			}
		}
	}
		
	void SpiderAnimationsCompleteCallbacks(Spine.TrackEntry entry)
	{
		// Track time is floored to whole seconds. It is used only by the Up_Down branch to count
		// how long the looping animation has run.
		int t = Mathf.FloorToInt(entry.trackTime);
		switch (AnimationCategory) {
			case "Normal":
				if (entry.animation.name.ToString().Equals("Idle"))
				{
					SpiderIdleCounter++;
					// The threshold is rolled again each time, from 2 to 4, because the integer
					// upper bound is exclusive. A counter of 2 may or may not trigger Idle_EB, but
					// a counter of 4 always does.
					if(SpiderIdleCounter >= Random.Range(2, 5))
					{
						// Clearing the tracks before setting a new animation leaves only the new
						// animation on track 0, so older entries cannot fire Complete again.
						skeletonAnimation.state.ClearTracks();
						skeletonAnimation.state.SetAnimation(0, "Idle_EB",false);
					}
					else
					{
						skeletonAnimation.state.ClearTracks();
						skeletonAnimation.state.SetAnimation(0, "Idle",false);
					}
				}
				else if (entry.animation.name.ToString().Equals("Idle_EB"))
				{
					SpiderIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle",false);
				}
				else if (entry.animation.name.ToString().Equals("See_Left"))
				{
					SpiderIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle",false);
				}
				else if (entry.animation.name.ToString().Equals("See_Right"))
				{
					SpiderIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle",false);
				}
				else if (entry.animation.name.ToString().Equals("D_Smile"))
				{
					SpiderIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle",false);
				}
				else if(entry.animation.name.ToString().Equals("Throw_W"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "D_Smile",false);
					// Throw_W always leads into D_Smile with the smile sound, and D_Smile then
					// returns to Idle and resets the idle counter.
					StartCoroutine (GamePlay.instance.PlayClip (GamePlay.instance.spider_smile_sound));
				}
				else if(entry.animation.name.ToString().Equals("Hit_1"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Throw_W",false);
					// Every Hit_1 to Hit_4 ends the same way: throw with the angry sound.
					StartCoroutine (GamePlay.instance.PlayClip (GamePlay.instance.spider_angry_sound));
				}
				else if(entry.animation.name.ToString().Equals("Hit_2"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Throw_W",false);
					StartCoroutine (GamePlay.instance.PlayClip (GamePlay.instance.spider_angry_sound));
				}
				else if(entry.animation.name.ToString().Equals("Hit_3"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Throw_W",false);
					StartCoroutine (GamePlay.instance.PlayClip (GamePlay.instance.spider_angry_sound));
				}
				else if(entry.animation.name.ToString().Equals("Hit_4"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Throw_W",false);
					StartCoroutine (GamePlay.instance.PlayClip (GamePlay.instance.spider_angry_sound));
				}
				else if(entry.animation.name.ToString().Equals("Afraid_Pose"))
				{
					skeletonAnimation.state.ClearTracks();
					// Afraid_Loop is set to loop, but its first Complete, at the end of one cycle,
					// already replaces it with Afraid_Reverse.
					skeletonAnimation.state.SetAnimation(0, "Afraid_Loop",true);
				}
				else if(entry.animation.name.ToString().Equals("Afraid_Loop"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Afraid_Reverse",false);
				}
				else if (entry.animation.name.ToString().Equals("Afraid_Reverse"))
				{
					SpiderIdleCounter = 0;
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Idle",false);
				}
				else if (entry.animation.name.ToString().Equals("Up_Down"))
				{
					// Up_Down loops and completes once per cycle. It is replaced by Up_Down_EB
					// once its floored track time passes a fresh roll of 3 to 6, and Up_Down_EB
					// then restarts Up_Down, which resets the track time.
					if(t > Random.Range(3, 7))
				     {
						skeletonAnimation.state.ClearTracks();
						skeletonAnimation.state.SetAnimation(0, "Up_Down_EB",false);
				    }
					
				}
				else if (entry.animation.name.ToString().Equals("Up_Down_EB"))
				{
					skeletonAnimation.state.ClearTracks();
					skeletonAnimation.state.SetAnimation(0, "Up_Down",true);
				}

				break;
		case "LevelComplete":
			break;
		case "LevelFail":
			break;
		}

	}

	public void OnDoNothingAnimation(){
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		// Random.Range with integers excludes the upper bound, so this picks 1 or 2, and See_Left
		// or See_Right is equally likely.
		switch (Random.Range(1,3))
		{
		case 1:
			skeletonAnimation.state.SetAnimation(0, "See_Left",false);
			break;

		case 2:
			skeletonAnimation.state.SetAnimation(0, "See_Right",false);
			break;
		}
	}

	public void OnSpiderHitHorizontalAnimation()
	{
		// Hits remove the collider so a hit spider no longer reacts to triggers, and they restore
		// normal playback speed before the hit animation starts.
		Destroy (this.GetComponent<CircleCollider2D> ());
		AnimationCategory = "Normal";
		skeletonAnimation.timeScale = 1.0f;
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Hit_1",false);
		StartCoroutine (GamePlay.instance.PlayClip (GamePlay.instance.spider_hit_sound));
	}

	public void OnSpiderHitVerticleAnimation()
	{	
		Destroy (this.GetComponent<CircleCollider2D> ());
		AnimationCategory = "Normal";
		skeletonAnimation.timeScale = 1.0f;
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Hit_3",false);
		StartCoroutine (GamePlay.instance.PlayClip (GamePlay.instance.spider_hit_sound));
	}

	public void OnSpiderFallAnimation()
	{	
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		// Picks F_Down or F_Down_1 with equal chance. Neither has a branch in the Complete
		// callback, so the spider stays on the fall animation.
		if (Random.Range (0, 2) == 0) {
			skeletonAnimation.state.SetAnimation (0, "F_Down", false);
		} else {
			skeletonAnimation.state.SetAnimation (0, "F_Down_1", false);
		}
		StartCoroutine (GamePlay.instance.PlayClip (GamePlay.instance.spider_fall_sound));
	}

	public void OnLevelFailAnimation(){
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "D_Smile",false);
	}

	public void OnAfraidAnimation(){
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Afraid_Pose",false);
	}

	public void OnWalkRight()
	{
		// Checks the skeleton and its state first, so calling this without them does nothing
		// instead of throwing.
		if (skeletonAnimation != null && skeletonAnimation.state != null) 
		{
			AnimationCategory = "Normal";
			skeletonAnimation.state.ClearTracks();
			skeletonAnimation.state.SetAnimation(0, "Walk_R",true);
		}
	}

	public void OnWalkLeft()
	{
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Walk_L",true);         
	}

	public void OnWalkIdle()
	{
		AnimationCategory = "Normal";
		skeletonAnimation.state.ClearTracks();
		skeletonAnimation.state.SetAnimation(0, "Walk_Idle",true);
	}
}
