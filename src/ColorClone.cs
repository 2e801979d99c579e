/*
 * Recolors a color-clone bubble each time GamePlay raises its color-change event, and listens only
 * while the component is enabled. The handler picks a random color other than the block's own,
 * updates the matching BubbleManager entry, swaps the sprite and idle effect, then writes the new
 * ID back to Block. The Block's rowID and columnID must index into whichever bubble list is
 * chosen.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorClone : MonoBehaviour
{
	private int counter;

	private void OnEnable()
	{
		GamePlay.OnColorCloneChanged += OnColorCloneChanged;
	}

	/// <summary>
	/// Removing the handler here pairs with OnEnable, so disabled or destroyed clones no longer
	/// respond to the static event.
	/// </summary>
	private void OnDisable()
	{
		GamePlay.OnColorCloneChanged -= OnColorCloneChanged;
	}

	/// <summary>
	/// Duplicates in the list weight the pick: for [1,1,2] with typeID 2 the candidates are [1,1],
	/// so 1 is chosen; with typeID 4 they are [1,1,2], giving 1 two times in three.
	/// </summary>
	private void OnColorCloneChanged(List<int> idListOnScreen)
	{
		List<int> otherColors = new List<int>();
		int typeID = base.GetComponent<Block>().typeID;
		for (int i = 0; i < idListOnScreen.Count; i++)
		{
			if (idListOnScreen[i] != typeID)
			{
				otherColors.Add(idListOnScreen[i]);
			}
		}
		// An empty list, or one holding only this block's own type, leaves the block unchanged.
		if (otherColors.Count <= 0)
		{
			return;
		}
		// The int overload of Random.Range excludes its upper bound, so the index stays within
		// 0..Count-1.
		int newColor = otherColors[Random.Range(0, otherColors.Count)];
		int rowID = base.GetComponent<Block>().rowID;
		int columnID = base.GetComponent<Block>().columnID;
		// A parent named exactly "Board" selects _BubbleList; any other name containing "Board"
		// selects _BubbleList2.
		if (base.transform.parent.name.Contains("Board"))
		{
			BubbleManager bubbleManager = base.transform.parent.name == "Board" ? LevelInfo.instance._BubbleList[rowID][columnID] : LevelInfo.instance._BubbleList2[rowID][columnID];
			bubbleManager._BubbleType = newColor;
			Transform transform = bubbleManager._Bubble.transform.GetChild(0);
			// Hiding every child of the first child leaves only the effect enabled in the switch
			// below visible.
			foreach (Transform item in transform)
			{
				item.gameObject.SetActive(false);
			}
			// An ID with no case still updates the type and name, but the sprite stays as it was
			// and all effects stay hidden.
			switch (newColor)
			{
			case 1:
				bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_blue;
				bubbleManager._Bubble.transform.Find("ball_shine/color_clone_blue_idle").gameObject.SetActive(true);
				break;
			case 2:
				bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_green;
				bubbleManager._Bubble.transform.Find("ball_shine/color_clone_green_idle").gameObject.SetActive(true);
				break;
			case 4:
				bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_red;
				bubbleManager._Bubble.transform.Find("ball_shine/color_clone_red_idle").gameObject.SetActive(true);
				break;
			case 5:
				bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_violet;
				bubbleManager._Bubble.transform.Find("ball_shine/color_clone_purple_idle").gameObject.SetActive(true);
				break;
			case 6:
				bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_yellow;
				bubbleManager._Bubble.transform.Find("ball_shine/color_clone_yellow_idle").gameObject.SetActive(true);
				break;
			}
			// Storing the new ID means the next event excludes this color.
			base.GetComponent<Block>().typeID = newColor;
			base.transform.name = "block-" + newColor + "(Clone)";
		}
	}

	/// <summary>
	/// Draws candidates from LevelInfo.usedIDs instead of the argument, skips the "Board" parent
	/// check and changes only the sprite.
	/// </summary>
	private void OnColorCloneChanged1(List<int> idListOnScreen)
	{
		List<int> otherColors = new List<int>();
		int typeID = base.GetComponent<Block>().typeID;
		for (int i = 0; i < LevelInfo.instance.usedIDs.Count; i++)
		{
			if (LevelInfo.instance.usedIDs[i] != typeID)
			{
				otherColors.Add(LevelInfo.instance.usedIDs[i]);
			}
		}
		if (otherColors.Count <= 0)
		{
			return;
		}
		int newColor = otherColors[Random.Range(0, otherColors.Count)];
		int rowID = base.GetComponent<Block>().rowID;
		int columnID = base.GetComponent<Block>().columnID;
		BubbleManager bubbleManager = base.transform.parent.name == "Board" ? LevelInfo.instance._BubbleList[rowID][columnID] : LevelInfo.instance._BubbleList2[rowID][columnID];
		bubbleManager._BubbleType = newColor;
		switch (newColor)
		{
		case 1:
			bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_blue;
			break;
		case 2:
			bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_green;
			break;
		case 4:
			bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_red;
			break;
		case 5:
			bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_violet;
			break;
		case 6:
			bubbleManager._Bubble.GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_clone_yellow;
			break;
		}
		base.GetComponent<Block>().typeID = newColor;
		base.transform.name = "block-" + newColor + "(Clone)";
	}
}
