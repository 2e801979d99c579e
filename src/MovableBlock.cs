/*
 * Turns a spider block into a plain type-36 bubble once a thrown ball reaches it, then fills empty
 * grid cells around it with new random bubbles. There are two ways in: OnCollisionEnter2D reacts
 * to a physics hit, and callMovable is given the ball and polls until the ball is close. Each
 * route reads the parent block's name before renaming it, and uses the number in that name (94 to
 * 99) to pick a spawn pattern. The patterns address LevelInfo.instance._BubbleList as an
 * offset-row grid, with columns 0 to 10 on even rows and 0 to 9 on odd rows. SetBlock fills each
 * listed cell in turn, 0.1 s apart, and GamePlay.instance.callAfterThrow is told once the
 * converted bubble has settled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using DG.Tweening;

/// <summary>
/// The script expects this hierarchy: a parent carrying Block with typeID, rowID and columnID; a
/// "spider" child under this object with SpiderAnimationGameplay; and "startPoint", "endPoint",
/// "bolt" and "obj" children under the grid cell's bubble. Each Find below throws if one of these
/// is absent.
/// </summary>
public class MovableBlock : MonoBehaviour {


	public Sprite web;

	// Use this for initialization
	void Start () {
		
		if (transform.parent.GetComponent<Block>().typeID != 94 && transform.parent.GetComponent<Block>().typeID != 96 && transform.parent.GetComponent<Block>().typeID == 98) {
		} else {
		}
	}

	/// <summary>
	/// Ping-pongs this object along local X between the parent's "endPoint" and "startPoint"
	/// markers. Each round trip ends by starting this coroutine again, so the loop runs until the
	/// object or its tweens are destroyed.
	/// </summary>
	IEnumerator startVSpiderAnim () {

		// A zero-second wait still suspends for one frame before the first tween is created.
		yield return new WaitForSeconds(0f); 
		// With SetSpeedBased, the 1 is a speed in local units per second, not a duration. A leg 2
		// units long therefore takes 2 s, and it starts after the 0.2 s delay.
		transform.DOLocalMoveX( transform.parent.Find ("endPoint").localPosition.x ,1).SetSpeedBased().SetEase(Ease.Linear).OnComplete(()=>{
			// The return leg runs at 1.2 units per second after a 1 s pause, and OutBack
			// overshoots the start marker slightly before settling.
			transform.DOLocalMoveX( transform.parent.Find ("startPoint").localPosition.x ,1.2f).SetSpeedBased().SetEase(Ease.OutBack).OnComplete(()=>{
				// The coroutine is restarted by its string name. Renaming the method would end the
				// loop without any compile error.
				StartCoroutine ("startVSpiderAnim");
			}).SetDelay(1f);}).SetDelay(0.2f);
		yield return new WaitForSeconds (0f);
	}
	
	/// <summary>
	/// Unity accepts a collision message written as a coroutine. The waits below therefore span
	/// several frames without stalling physics, and a second collision can start a second run while
	/// one is still in progress.
	/// </summary>
	IEnumerator OnCollisionEnter2D(Collision2D coll){

		// Contact with any object whose name contains "bottom_dead_line" is ignored entirely, with
		// no conversion and no spawning.
		if(coll.gameObject.name.Contains("bottom_dead_line")==false){
			
			// Parent types 94, 96 and 98 play the vertical spider hit and every other type plays
			// the horizontal one. This matches the split used by the SetAdjecentBubbles
			// coroutines.
			if (transform.parent.GetComponent<Block>().typeID==94 || transform.parent.GetComponent<Block>().typeID==96 || transform.parent.GetComponent<Block>().typeID==98) {
				transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitVerticleAnimation();
			
				} else {
				transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitHorizontalAnimation();
			}

			// The name is read before it is overwritten with "block-36(Clone)" further down. The
			// dispatch that picks the spawn pattern depends on the old name.
			string blockName= transform.parent.name;
			// The grid cell is found from the parent's rowID and columnID. Its _Bubble is the
			// object renamed and stripped below.
			BubbleManager current_block = LevelInfo.instance._BubbleList [transform.parent.GetComponent<Block> ().rowID] [transform.parent.GetComponent<Block> ().columnID];

		// Type, typeID and name are all set to 36 together, so code that reads any one of them
		// sees the block as an ordinary bubble from now on.
		current_block._BubbleType=36;
		current_block._Bubble.GetComponent<Block> ().typeID=36;
		current_block._Bubble.name="block-36(Clone)";
		// The collider is switched on so the converted bubble can be hit like any other bubble.
		current_block._Bubble.GetComponent<CircleCollider2D> ().enabled = true;

		Transform ball_blast_particle = null;
		// The particle depends on the type of the ball that hit, not on this block. Types 1 and 3
		// both use the blue blast, and any unlisted type falls back to blue as well.
		switch (coll.gameObject.GetComponent<Block> ().typeID) {
			case 1:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("gameplay_bubble_blast_blue");
				break;
			case 2:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("gameplay_bubble_blast_green");
				break;

			case 3:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("gameplay_bubble_blast_blue");
				break;

			case 4:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("gameplay_bubble_blast_red");
				break;

			case 5:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("gameplay_bubble_blast_purple");
				break;

			case 6:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("gameplay_bubble_blast_yellow");
				break;
			case 76:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("rainbow_hit");
				break;

			case 77:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("cake_mold_blast_onfire");
				break;

			case 78:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("blast_chimney_updated");
				break;

			default:
				ball_blast_particle = ParticleSpawner.ParticlePool.Spawn ("gameplay_bubble_blast_blue");
				break;

		}

		// The particle is placed where the ball was, and then the ball is destroyed.
		ball_blast_particle.transform.position = coll.transform.position;
		Destroy (coll.gameObject);

		// The Animator is removed first so it cannot keep driving this transform while iTween
		// moves it.
		Destroy (GetComponent<Animator> ());
		// Slides this object back to its local origin over 0.5 s. The wait that follows matches
		// this duration, so the next steps run once the slide is done.
		iTween.MoveTo (this.gameObject, iTween.Hash("x",0,"y",0,"islocal",true,"time",0.5f));
		yield return new WaitForSeconds (0.5f);
		// The spider mesh is given sorting order 1 once it has settled in place.
		current_block._Bubble.transform.Find("obj/spider").GetComponent<MeshRenderer> ().sortingOrder = 1;
		
			// The old name selects the pattern. StartCoroutine is not awaited, so spawning runs
			// alongside the steps below. A name matching none of the six spawns nothing, but the
			// block is still converted.
			if (blockName.Contains("block-99(Clone)")) {
				StartCoroutine (SetAdjecentBubbles99Old (current_block));
				} else if (blockName.Contains("block-98(Clone)")) {
				StartCoroutine (SetAdjecentBubbles98Old (current_block));
			} else if (blockName.Contains("block-97(Clone)")) {
				StartCoroutine (SetAdjecentBubbles97Old (current_block));
			} else if (blockName.Contains("block-96(Clone)")) {
				StartCoroutine (SetAdjecentBubbles96Old (current_block));
			} else if (blockName.Contains("block-95(Clone)")) {
				StartCoroutine (SetAdjecentBubbles95Old (current_block));

			} else if (blockName.Contains("block-94(Clone)")) {
                StartCoroutine (SetAdjecentBubbles94Old (current_block));
            }
		// Another half second passes before the layer change and the clean-up.
		yield return new WaitForSeconds (0.5f);
		// Promotes at most one bubble in the grid from the "NewBall" layer to the "Ball" layer
		// (see setLayer).
		setLayer();
			
			// The movement markers and the bolt are no longer needed once the block stops moving.
			// The markers are destroyed and the bolt is only deactivated.
			Destroy(current_block._Bubble.transform.Find("startPoint").gameObject);
			Destroy(current_block._Bubble.transform.Find("endPoint").gameObject);
			current_block._Bubble.transform.Find("bolt").gameObject.SetActive (false);
			Transform bubbleObj = current_block._Bubble.transform.Find("obj");
		
			// Strips every component from "obj" except its Transform and this script. Destroy
			// takes effect at the end of the frame, so the loop can finish going through the array
			// it already has.
			Component[] components = bubbleObj.GetComponents<Component>( );
			foreach ( Component comp in components )
			{
				if ( !(comp is Transform) && !(comp is MovableBlock))
				{
					Destroy( comp );           
				}
			}
			// Re-centres "obj" on its parent after the stripped components no longer position it.
			bubbleObj.localPosition=Vector2.zero;
			// GamePlay is told the throw has been handled. In this route the call comes after the
			// clean-up; the callMovable route makes it before spawning.
			GamePlay.instance.callAfterThrow ("ball_");
		
		}
	}

	/// <summary>
	/// Entry point called with the ball GameObject. It chooses a SetAdjecentBubbles coroutine from
	/// the parent's current name and returns straight away while that coroutine runs.
	/// </summary>
	public void callMovable(GameObject coll){
			string blockName= transform.parent.name;
			BubbleManager current_block = LevelInfo.instance._BubbleList [transform.parent.GetComponent<Block> ().rowID] [transform.parent.GetComponent<Block> ().columnID];

			// The same name-to-pattern table as the collision route, but these variants also do
			// the conversion themselves once the ball is close.
			if (blockName.Contains("block-99(Clone)")) {
					StartCoroutine (SetAdjecentBubbles99 (current_block,coll));
				} else if (blockName.Contains("block-98(Clone)")) {
				StartCoroutine (SetAdjecentBubbles98 (current_block,coll));
			} else if (blockName.Contains("block-97(Clone)")) {
				StartCoroutine (SetAdjecentBubbles97 (current_block,coll));
			} else if (blockName.Contains("block-96(Clone)")) {
				StartCoroutine (SetAdjecentBubbles96 (current_block,coll));
			} else if (blockName.Contains("block-95(Clone)")) {
				StartCoroutine (SetAdjecentBubbles95 (current_block,coll));

			} else if (blockName.Contains("block-94(Clone)")) {
                StartCoroutine (SetAdjecentBubbles94 (current_block, coll));
            }
	}


	/// <summary>
	/// Waits for the ball to arrive, converts the block into a type-36 bubble, and then spawns into
	/// its six neighbours plus the cells two rows above and below in the same column.
	/// </summary>
	IEnumerator SetAdjecentBubbles98(BubbleManager main_bubble,GameObject coll){
		Transform bubbleObj = main_bubble._Bubble.transform.Find("obj");
		// Polls every 0.01 s until the world distance between "obj" and the ball is at most 0.45.
		while (Vector2.Distance (bubbleObj.position, coll.transform.position) > 0.45f) {
			yield return new WaitForSeconds (0.01f);
		}
			// Plays the vertical hit, matching the collision route's choice for type 98.
			transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitVerticleAnimation();
			main_bubble._BubbleType=36;
			main_bubble._Bubble.GetComponent<Block> ().typeID=36;
			main_bubble._Bubble.name="block-36(Clone)";
		
			// This route also switches on the SpriteRenderer; the collision route only enables the
			// collider.
			main_bubble._Bubble.GetComponent<SpriteRenderer> ().enabled = true;
			main_bubble._Bubble.GetComponent<CircleCollider2D> ().enabled = true;
			// Here setLayer runs before the slide back to origin, whereas the collision route
			// calls it after a one-second delay.
			setLayer();
			Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
			Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
			main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive (false);
		
		
					// Strips everything from "obj" except its Transform and this script, as in the
					// collision route.
					Component[] components = bubbleObj.GetComponents<Component>();
					foreach ( Component comp in components )
					{
						if ( !(comp is Transform) && !(comp is MovableBlock))
						{
							Destroy( comp );          
						}
					}
		Destroy( bubbleObj.GetComponent<Animator>() );

			// Slides this object to its local origin over 0.5 s, then notifies GamePlay before any
			// new bubble appears.
			iTween.MoveTo (this.gameObject, iTween.Hash("x",0,"y",0,"islocal",true,"time",0.5f));
			yield return new WaitForSeconds (0.5f);
			GamePlay.instance.callAfterThrow ("ball_");
			
			// Rows are offset, so the diagonal neighbours depend on row parity. For even row 4,
			// column 5, they are columns 5 and 4 in rows 3 and 5. For odd row 3, column 5, they
			// are columns 5 and 6 in rows 2 and 4.
			if (main_bubble._RowID % 2 == 0) {
				// Each SetBlock is awaited and begins with a 0.1 s wait, so the cells fill one
				// after another rather than all at once.
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
				// A row two away has the same parity as this row, so the same column number lies
				// directly above or below. Cells outside the grid are skipped inside SetBlock.
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 2), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 2), (main_bubble._ColumnID)));

			} else {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));
				
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 2), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 2), (main_bubble._ColumnID)));
			}
		yield return new WaitForSeconds (0f);
	}

	/// <summary>
	/// Horizontal variant: after the six neighbours it reaches two cells left and right within the
	/// same row.
	/// </summary>
	IEnumerator SetAdjecentBubbles99(BubbleManager main_bubble,GameObject coll){
		Transform bubbleObj = main_bubble._Bubble.transform.Find("obj");
		while (Vector2.Distance (bubbleObj.position, coll.transform.position) > 0.45f) {
			yield return new WaitForSeconds (0.01f);
		}
			// Plays the horizontal hit, as the collision route does for type 99.
			transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitHorizontalAnimation();
			main_bubble._BubbleType=36;
			main_bubble._Bubble.GetComponent<Block> ().typeID=36;
			main_bubble._Bubble.name="block-36(Clone)";
		
			main_bubble._Bubble.GetComponent<SpriteRenderer> ().enabled = true;
			main_bubble._Bubble.GetComponent<CircleCollider2D> ().enabled = true;
			setLayer();
			Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
			Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
			main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive (false);
		
		
					Component[] components = bubbleObj.GetComponents<Component>();
					foreach ( Component comp in components )
					{
						if ( !(comp is Transform) && !(comp is MovableBlock))
						{
							Destroy( comp );          
						}
					}
		Destroy( bubbleObj.GetComponent<Animator>() );

			iTween.MoveTo (this.gameObject, iTween.Hash("x",0,"y",0,"islocal",true,"time",0.5f));
			yield return new WaitForSeconds (0.5f);
			GamePlay.instance.callAfterThrow ("ball_");
			
			// Even and odd rows share the same-row offsets and differ only in the diagonal columns
			// used for rows one above and below.
			if (main_bubble._RowID % 2 == 0) {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
				// Same-row cells two columns away, for example columns 7 and 3 when the block is
				// in column 5.
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 2)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 2)));

			} else {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 2)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 2)));
			}
		yield return new WaitForSeconds (0f);
	}



	/// <summary>
	/// Converts the block and spawns only into its six immediate neighbours, with the horizontal
	/// hit animation.
	/// </summary>
	IEnumerator SetAdjecentBubbles97(BubbleManager main_bubble,GameObject coll){
		Transform bubbleObj = main_bubble._Bubble.transform.Find("obj");
		while (Vector2.Distance (bubbleObj.position, coll.transform.position) > 0.45f) {
			yield return new WaitForSeconds (0.01f);
		}
		transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitHorizontalAnimation();
		main_bubble._BubbleType=36;
		main_bubble._Bubble.GetComponent<Block> ().typeID=36;
		main_bubble._Bubble.name="block-36(Clone)";
		
			main_bubble._Bubble.GetComponent<SpriteRenderer> ().enabled = true;
			main_bubble._Bubble.GetComponent<CircleCollider2D> ().enabled = true;
			setLayer();
			Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
			Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
			main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive (false);
		
		
					Component[] components = bubbleObj.GetComponents<Component>();
					foreach ( Component comp in components )
					{
						if ( !(comp is Transform)&& !(comp is MovableBlock) )
						{
							Destroy( comp );         
						}
					}
		Destroy( bubbleObj.GetComponent<Animator>() );

			iTween.MoveTo (this.gameObject, iTween.Hash("x",0,"y",0,"islocal",true,"time",0.5f));
			yield return new WaitForSeconds (0.5f);
			GamePlay.instance.callAfterThrow ("ball_");
			
			// Six cells at 0.1 s each, so spawning takes at least 0.6 s after the notification.
			if (main_bubble._RowID % 2 == 0) {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));

			} else {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			}
		yield return new WaitForSeconds (0f);
	}

	/// <summary>
	/// Spawns the same six-neighbour ring as type 97, but plays the vertical hit animation.
	/// </summary>
	IEnumerator SetAdjecentBubbles96(BubbleManager main_bubble,GameObject coll){
		Transform bubbleObj = main_bubble._Bubble.transform.Find("obj");
		while (Vector2.Distance (bubbleObj.position, coll.transform.position) > 0.45f) {
			yield return new WaitForSeconds (0.01f);
		}
		transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitVerticleAnimation();
		main_bubble._BubbleType=36;
		main_bubble._Bubble.GetComponent<Block> ().typeID=36;
		main_bubble._Bubble.name="block-36(Clone)";
		
			main_bubble._Bubble.GetComponent<SpriteRenderer> ().enabled = true;
			main_bubble._Bubble.GetComponent<CircleCollider2D> ().enabled = true;
			setLayer();
			Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
			Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
			main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive (false);
		
		
					Component[] components = bubbleObj.GetComponents<Component>();
					foreach ( Component comp in components )
					{
						if ( !(comp is Transform)&& !(comp is MovableBlock) )
						{
							Destroy( comp );          
						}
					}
		Destroy( bubbleObj.GetComponent<Animator>() );

			iTween.MoveTo (this.gameObject, iTween.Hash("x",0,"y",0,"islocal",true,"time",0.5f));
			yield return new WaitForSeconds (0.5f);
			GamePlay.instance.callAfterThrow ("ball_");
			
			// Six cells in this ring, picked by parity as in the other variants.
			if (main_bubble._RowID % 2 == 0) {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));

			} else {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			}
		yield return new WaitForSeconds (0f);
	}
	/// <summary>
	/// Widest horizontal variant: after the six neighbours it spreads to columns ±2 and ±3 in the
	/// same row, ten cells in total.
	/// </summary>
	IEnumerator SetAdjecentBubbles95(BubbleManager main_bubble,GameObject coll){
		Transform bubbleObj = main_bubble._Bubble.transform.Find("obj");
		while (Vector2.Distance (bubbleObj.position, coll.transform.position) > 0.45f) {
			yield return new WaitForSeconds (0.01f);
		}
		transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitHorizontalAnimation();
		main_bubble._BubbleType=36;
		main_bubble._Bubble.GetComponent<Block> ().typeID=36;
		main_bubble._Bubble.name="block-36(Clone)";
		
			main_bubble._Bubble.GetComponent<SpriteRenderer> ().enabled = true;
			main_bubble._Bubble.GetComponent<CircleCollider2D> ().enabled = true;
			setLayer();
			Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
			Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
			main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive (false);
		
		
					Component[] components = bubbleObj.GetComponents<Component>();
					foreach ( Component comp in components )
					{
						if ( !(comp is Transform)&& !(comp is MovableBlock) )
						{
							Destroy( comp );       
						}
					}
		Destroy( bubbleObj.GetComponent<Animator>() );

			iTween.MoveTo (this.gameObject, iTween.Hash("x",0,"y",0,"islocal",true,"time",0.5f));
			yield return new WaitForSeconds (0.5f);
			GamePlay.instance.callAfterThrow ("ball_");
			
			// For even row 4, column 5, the same-row cells are columns 6, 4, 7, 3, 8 and 2, added
			// to the four diagonals.
			if (main_bubble._RowID % 2 == 0) {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 2)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 2)));
				// Columns ±3 exist only when the block sits at least three cells from an edge. For
				// example, column 8 on an odd row gives 11, which SetBlock rejects because odd
				// rows end at 9.
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 3)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 3)));

			} else {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 2)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 2)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 3)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 3)));
			}
		yield return new WaitForSeconds (0f);
	}
	/// <summary>
	/// Widest vertical variant: six neighbours, the same column two rows above and below, and a
	/// pair of cells three rows above and below, twelve cells in total.
	/// </summary>
	IEnumerator SetAdjecentBubbles94(BubbleManager main_bubble,GameObject coll){
		Transform bubbleObj = main_bubble._Bubble.transform.Find("obj");
		while (Vector2.Distance (bubbleObj.position, coll.transform.position) > 0.45f) {
			yield return new WaitForSeconds (0.01f);
		}
		transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitVerticleAnimation();
		main_bubble._BubbleType=36;
		main_bubble._Bubble.GetComponent<Block> ().typeID=36;
		main_bubble._Bubble.name="block-36(Clone)";
		
			main_bubble._Bubble.GetComponent<SpriteRenderer> ().enabled = true;
			main_bubble._Bubble.GetComponent<CircleCollider2D> ().enabled = true;
			setLayer();
			Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
			Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
			main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive (false);
		
		
					Component[] components = bubbleObj.GetComponents<Component>();
					foreach ( Component comp in components )
					{
						if ( !(comp is Transform)&& !(comp is MovableBlock) )
						{
							Destroy( comp );          
						}
					}
		Destroy( bubbleObj.GetComponent<Animator>() );

			iTween.MoveTo (this.gameObject, iTween.Hash("x",0,"y",0,"islocal",true,"time",0.5f));
			yield return new WaitForSeconds (0.5f);
			GamePlay.instance.callAfterThrow ("ball_");
			
			if (main_bubble._RowID % 2 == 0) {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 2), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 2), (main_bubble._ColumnID)));
				// Three rows away the parity flips, as it does one row away, so the pair uses
				// columns c and c-1 on even rows, mirroring the ±1 rows.
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 3), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 3), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 3), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 3), (main_bubble._ColumnID - 1)));


			} else {
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 2), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 2), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 3), (main_bubble._ColumnID)));
				// On odd rows the pair three rows away uses columns c and c+1 instead.
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 3), (main_bubble._ColumnID + 1)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 3), (main_bubble._ColumnID)));
				yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 3), (main_bubble._ColumnID + 1)));

			}
		// The final zero-second wait only adds one frame before the coroutine ends.
		yield return new WaitForSeconds (0f);
	}

	/// <summary>
	/// Finds the lowest bubble on the "NewBall" layer and moves it to the "Ball" layer with
	/// collider radius 0.258. At most one bubble changes per call, and nothing changes if no bubble
	/// is on "NewBall".
	/// </summary>
	private void setLayer(){
		bool layerSet = false;
		// Rows are scanned from the bottom (RowCount - 1) up to row 0, so the lowest matching
		// bubble is chosen first.
		for (int rowID = LevelInfo.instance.RowCount - 1; rowID >= 0; rowID--) {
			// Even rows are scanned for columns 0 to 10 and odd rows for columns 0 to 9, the same
			// widths SetBlock accepts.
			for (int i = 0; i <= ((rowID % 2 == 0) ? 10 : 9); i++) {
				BubbleManager bubbleManager = LevelInfo.instance._BubbleList [rowID] [i];
				// Empty cells have a null _Bubble and are skipped before their layer is read.
				if (bubbleManager._Bubble!=null && bubbleManager._Bubble.layer == LayerMask.NameToLayer ("NewBall")) {
					bubbleManager._Bubble.layer = LayerMask.NameToLayer ("Ball");
					bubbleManager._Bubble.GetComponent<CircleCollider2D> ().radius = 0.258f;
					layerSet = true;
					break;
				}
			}
			// The inner break only leaves the column loop, so this flag stops the row loop too
			// once a bubble has been changed.
			if (layerSet) {
				break;
			}
		}
	}


	/// <summary>
	/// Spawn-only form of the type-99 pattern, used by the collision route, which has already
	/// converted the block. It has no wait for the ball and no component stripping.
	/// </summary>
	IEnumerator SetAdjecentBubbles99Old(BubbleManager main_bubble){
		if (main_bubble._RowID % 2 == 0) {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 2)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 2)));

		} else {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 2)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 2)));
		}
		yield return new WaitForSeconds (0f);
	}
	/// <summary>
	/// Spawn-only form of the type-98 pattern: six neighbours plus the same column two rows up and
	/// down.
	/// </summary>
	IEnumerator SetAdjecentBubbles98Old(BubbleManager main_bubble){
		if (main_bubble._RowID % 2 == 0) {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 2), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 2), (main_bubble._ColumnID)));

		} else {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 2), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 2), (main_bubble._ColumnID)));
		}
		yield return new WaitForSeconds (0f);
	}
	/// <summary>
	/// Spawn-only form of the six-neighbour ring for type 97.
	/// </summary>
	IEnumerator SetAdjecentBubbles97Old(BubbleManager main_bubble){
		if (main_bubble._RowID % 2 == 0) {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));

		} else {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
		}
		yield return new WaitForSeconds (0f);
	}
	/// <summary>
	/// Spawn-only form of the six-neighbour ring for type 96; the cells are the same as type 97.
	/// </summary>
	IEnumerator SetAdjecentBubbles96Old(BubbleManager main_bubble){
		if (main_bubble._RowID % 2 == 0) {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));

		} else {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
		}
		yield return new WaitForSeconds (0f);
	}
	/// <summary>
	/// Spawn-only form of the type-95 pattern: six neighbours plus same-row columns ±2 and ±3.
	/// </summary>
	IEnumerator SetAdjecentBubbles95Old(BubbleManager main_bubble){
		if (main_bubble._RowID % 2 == 0) {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 2)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 2)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 3)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 3)));

		} else {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 2)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 2)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 3)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 3)));
		}
		yield return new WaitForSeconds (0f);
	}
	/// <summary>
	/// Spawn-only form of the type-94 pattern: six neighbours, the same column two rows away, and
	/// column pairs three rows away chosen by parity.
	/// </summary>
	IEnumerator SetAdjecentBubbles94Old(BubbleManager main_bubble){
		if (main_bubble._RowID % 2 == 0) {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID - 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 2), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 2), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 3), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 3), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 3), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 3), (main_bubble._ColumnID - 1)));


		} else {
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 1), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 1), (main_bubble._ColumnID + 1)));

			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID), (main_bubble._ColumnID - 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 2), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 2), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 3), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID - 3), (main_bubble._ColumnID + 1)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 3), (main_bubble._ColumnID)));
			yield return StartCoroutine (SetBlock (main_bubble, (main_bubble._RowID + 3), (main_bubble._ColumnID + 1)));

		}
		yield return new WaitForSeconds (0f);
	}


	/// <summary>
	/// Fills one grid cell with a new random bubble that flies out from main_bubble. It does
	/// nothing if the cell is out of range or already holds a bubble.
	/// </summary>
	IEnumerator SetBlock(BubbleManager main_bubble,int rowID,int colID){
		// This delay comes before the checks, so every call takes at least 0.1 s even when it ends
		// up spawning nothing. That is what spaces out the pattern coroutines.
		yield return new WaitForSeconds (0.1f);
		// Rows outside 0 to _BubbleList.Count - 1 are ignored, which covers offsets such as -3
		// from row 1.
		if (rowID >= 0 && rowID <= LevelInfo.instance._BubbleList.Count - 1) {
			// Even rows allow columns 0 to 10 and odd rows allow 0 to 9. Row 3, column 10, for
			// example, is rejected.
			if ((rowID % 2 == 0 && (colID >=0 && colID <=  10)) || ((rowID % 2 == 1 && (colID >= 0 && colID <= 9))) ) {
				BubbleManager current_block = LevelInfo.instance._BubbleList [rowID] [colID];
				// Occupied cells are left untouched, so overlapping patterns never replace an
				// existing bubble.
				if (current_block._Bubble == null) {
						// The integer overload of Random.Range excludes the upper bound. With
						// usedIDs {1, 4, 5} it returns index 0, 1 or 2.
						int colorIndex = UnityEngine.Random.Range(0, LevelInfo.instance.usedIDs.Count);

						// The prefab is loaded from Resources by type number; index 1 above would
						// load "block-4". Instantiate names the copy "block-4(Clone)", the same
						// naming pattern the name checks above rely on.
						GameObject newBubble = Instantiate (Resources.Load ("block-"+LevelInfo.instance.usedIDs[colorIndex])) as GameObject;
						newBubble.GetComponent<Block> ().typeID = LevelInfo.instance.usedIDs[colorIndex];
						// The Block component and the grid cell are both updated with the same
						// row, column and type, so lookups through either agree.
						newBubble.GetComponent<Block> ().rowID = rowID;
						newBubble.GetComponent<Block> ().columnID = colID;
						current_block._Bubble = newBubble;
						current_block._RowID = rowID;
						current_block._ColumnID = colID;
						current_block._BubbleType = LevelInfo.instance.usedIDs[colorIndex];
						// Parented to the same container as main_bubble, so _PosX and _PosY are
						// read as local coordinates in that grid.
						current_block._Bubble.transform.SetParent (main_bubble._Bubble.transform.parent);
						current_block._Bubble.transform.localPosition = new Vector2 (current_block._PosX, current_block._PosY);
					// MoveFrom starts the bubble at main_bubble's world position and eases it back
					// to the cell position set just above, overshooting slightly over 0.5 s.
					iTween.MoveFrom(current_block._Bubble,iTween.Hash("x",main_bubble._Bubble.transform.position.x,"y",main_bubble._Bubble.transform.position.y,"time",0.5f,"easetype",iTween.EaseType.easeOutBack));

					Transform webParticle = null;
						// A pooled web particle is attached under the new bubble's "ball_shine"
						// child, offset slightly along z from it.
						webParticle = ParticleSpawner.ParticlePool.Spawn ("spider_web image");
						webParticle.SetParent (current_block._Bubble.transform.Find ("ball_shine"));
						webParticle.localPosition = new Vector3 (0f, 0f, -0.0002f);
						// Both sounds are started with zero delay, so they play together for each
						// bubble spawned.
						StartCoroutine (GamePlay.instance.PlayClip (
							GamePlay.instance.spider_throw_bubble_sound,
							0.0f));

						StartCoroutine (GamePlay.instance.PlayClip (
							GamePlay.instance.spider_throw_web_sound,
							0.0f));
				}

			}
		}
	}
}
