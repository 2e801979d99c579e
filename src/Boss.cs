/*
 * Every third call to ThrowObstacles fills up to two random empty board slots that touch an
 * occupied slot, and the second call readies the boss's gun. Each new block is a random type from
 * LevelInfo.usedIDs. It is registered in its BubbleManager slot at once, then flies in from a
 * fixed point while a dirt overlay fades. GamePlay.isFire is held false for one second meanwhile.
 * The board is a hex-offset grid: even rows use columns 0..global_col_limit and odd rows one
 * fewer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Boss : MonoBehaviour
{
	/// <summary>
	/// Counts calls in a cycle of 1, 2, 3. The third call throws and resets to 0, so the gun-ready
	/// pose always comes one call before a throw.
	/// </summary>
	int counter;
	public Sprite bubble_dirt;

	void Start()
	{
	}

	public void ThrowObstacles()
	{
		counter++;
		if (counter == 3)
		{
			List<BubbleManager> emptyBubbles = new List<BubbleManager>();

			// Scans from the bottom row up to Constants.ACTIVE_ROW. With global_col_limit 10, even
			// rows cover columns 0..10 and odd rows 0..9.
			for (int l = LevelInfo.instance.RowCount - 1; l >= Constants.ACTIVE_ROW; l--)
			{
				for (int m = 0; m <= (l % 2 == 0 ? LevelInfo.instance.global_col_limit : LevelInfo.instance.global_col_limit - 1); m++)
				{
					BubbleManager curBubble = LevelInfo.instance._BubbleList[l][m];
					if (curBubble._Bubble == null)
					{
						List<BubbleManager> AdjecentsBubble = new List<BubbleManager>();
						GetAdjecentBlocksForBoss(curBubble, ref AdjecentsBubble);

						if (AdjecentsBubble.Count > 0)
						{
							emptyBubbles.Add(curBubble);
						}
					}
				}
			}
			// Shuffling makes the first two entries a random choice among all qualifying slots.
			LevelInfo.instance.ShuffleGenericList<BubbleManager>(emptyBubbles);
			// At most two blocks are thrown. If no slot qualifies, nothing spawns, but the counter
			// is still reset.
			for (int t = 0; t < (emptyBubbles.Count > 2 ? 2 : emptyBubbles.Count); t++)
			{
				int bubbleID = Random.Range(0, LevelInfo.instance.usedIDs.Count);
				// The prefab is loaded by the name "block-" plus its type ID. Instances keep
				// "block-" in their name, which BombTracker relies on.
				GameObject dBubble = (GameObject)Instantiate(Resources.Load("block-" + LevelInfo.instance.usedIDs[bubbleID]));
				dBubble.GetComponent<Block>().typeID = LevelInfo.instance.usedIDs[bubbleID];
				dBubble.GetComponent<Block>().rowID = emptyBubbles[t]._RowID;
				dBubble.GetComponent<Block>().columnID = emptyBubbles[t]._ColumnID;
				emptyBubbles[t]._Bubble = dBubble;
				emptyBubbles[t]._RowID = emptyBubbles[t]._RowID;
				emptyBubbles[t]._ColumnID = emptyBubbles[t]._ColumnID;
				emptyBubbles[t]._BubbleType = LevelInfo.instance.usedIDs[bubbleID];
				// The block goes under the boss's grandparent, so the local _PosX/_PosY tween
				// below is relative to that object.
				emptyBubbles[t]._Bubble.transform.SetParent(transform.parent.parent);
				StartCoroutine(anim(emptyBubbles[t]));
			}
			counter = 0;
		}
		else if(counter == 2)
		{
			BossAnimationVillan.instance.OnGunReadyAnimation();
		}
	}

	/// <summary>
	/// Plays the fire pose and starts the block at world point (1, -2). It adds a dirt-sprite copy
	/// of the block's ball_shine child slightly in front (negative z), then tweens the block to its
	/// slot at speed 5. The overlay fades to zero over 0.75 s after a 0.25 s delay. After 1 s in
	/// total, firing is re-enabled and the overlay is destroyed.
	/// </summary>
	IEnumerator anim(BubbleManager b)
	{
		BossAnimationVillan.instance.OnGunFireAnimation();
		b._Bubble.transform.position = new Vector2(1, -2);
		GameObject clone = Instantiate(b._Bubble.transform.Find("ball_shine").gameObject, b._Bubble.transform);
		clone.GetComponent<SpriteRenderer>().sprite = bubble_dirt;
		clone.transform.localPosition = new Vector3(0, 0, -0.0002f);
		iTween.MoveTo(b._Bubble, iTween.Hash("islocal", true, "x", b._PosX, "y", b._PosY, "speed", 5, "easetype", iTween.EaseType.easeInOutBack));

		
		iTween.FadeTo(clone, iTween.Hash("time", 0.75f, "amount", 0, "delay", 0.25f));

		GamePlay.isFire = false; //since we are instantiating blocks in delay so gamplay block checking logic will be triggered with delay, so disabling it for 1 seconds card
		yield return new WaitForSeconds(0.1f);
		GamePlay.isFire = false; //since we are instantiating blocks in delay so gamplay block checking logic will be triggered with delay, so disabling it for 1 seconds card
		
		yield return new WaitForSeconds(0.9f);
		GamePlay.isFire = true;
		Destroy(clone);
	}

	/// <summary>
	/// Collects the occupied neighbours of a slot. Even rows look at columns c and c-1 in the rows
	/// above and below, and odd rows at c and c+1; both also check left and right in the same row.
	/// For example, (2,4) checks (1,4), (1,3), (3,4), (3,3), (2,5) and (2,3).
	/// </summary>
	public void GetAdjecentBlocksForBoss(BubbleManager bubble, ref List<BubbleManager> allAdjecentBubbles)
	{
		if (bubble._RowID % 2 == 0)
		{
			GetBlock(bubble._RowID - 1, bubble._ColumnID, ref allAdjecentBubbles);
			GetBlock(bubble._RowID - 1, bubble._ColumnID - 1, ref allAdjecentBubbles);
			GetBlock(bubble._RowID + 1, bubble._ColumnID, ref allAdjecentBubbles);
			GetBlock(bubble._RowID + 1, bubble._ColumnID - 1, ref allAdjecentBubbles);
			GetBlock(bubble._RowID, bubble._ColumnID + 1, ref allAdjecentBubbles);
			GetBlock(bubble._RowID, bubble._ColumnID - 1, ref allAdjecentBubbles);
		}
		else
		{
			GetBlock(bubble._RowID - 1, bubble._ColumnID, ref allAdjecentBubbles);
			GetBlock(bubble._RowID - 1, bubble._ColumnID + 1, ref allAdjecentBubbles);
			GetBlock(bubble._RowID + 1, bubble._ColumnID, ref allAdjecentBubbles);
			GetBlock(bubble._RowID + 1, bubble._ColumnID + 1, ref allAdjecentBubbles);
			GetBlock(bubble._RowID, bubble._ColumnID + 1, ref allAdjecentBubbles);
			GetBlock(bubble._RowID, bubble._ColumnID - 1, ref allAdjecentBubbles);
		}
	}

	void GetBlock(int rowID, int colID, ref List<BubbleManager> allAdjecentBubbles)
	{
		// Row bounds come from the list's own count, and column bounds follow the row's parity.
		// Out-of-range positions are ignored silently.
		if (rowID >= 0 && rowID <= (LevelInfo.instance._BubbleList.Count - 1))
		{
			if (rowID % 2 == 0 && (colID >= 0 && colID <= LevelInfo.instance.global_col_limit) ||
				(rowID % 2 == 1 && (colID >= 0 && colID <= LevelInfo.instance.global_col_limit - 1)))
			{
				BubbleManager Bubble = LevelInfo.instance._BubbleList[rowID][colID];
				// Only occupied slots are added, and the Contains check keeps the list free of
				// duplicates.
				if (Bubble._Bubble != null && !allAdjecentBubbles.Contains(Bubble))
				{
					allAdjecentBubbles.Add(Bubble);
				}
			}
		}
	}
}
