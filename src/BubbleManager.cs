/*
 * One slot of the staggered bubble board (LevelInfo._BubbleList for Board, _BubbleList2 for the
 * physics Board2). Even rows hold columns 0..LevelInfo.global_col_limit, odd rows one fewer and
 * half a bubble to the right. A slot keeps its place on the board (_PosX/_PosY, local to the
 * board) for its whole life; _Bubble is the bubble object sitting in it, or null when empty.
 */
using UnityEngine;

public class BubbleManager
{
	/// <summary>The bubble object in this slot, a "block-&lt;type&gt;(Clone)" child of the board; null when the slot is empty.</summary>
	public GameObject _Bubble;
	/// <summary>Local x of the slot's centre on its board.</summary>
	public float _PosX;
	/// <summary>Local y of the slot's centre on its board.</summary>
	public float _PosY;
	public int _RowID;
	public int _ColumnID;
	/// <summary>Block type id of the bubble in the slot (1 blue, 2 green, 3 grey, 4 red, 5 violet, 6 yellow, others special); 0 when empty.</summary>
	public int _BubbleType;
	/// <summary>Second type of a bubble that carries a colour besides its own type (a coloured cake's colour); 0 otherwise.</summary>
	public int _BubbleType2;

	public BubbleManager(GameObject bubble, float posX, float posY, int rowID, int columnID, int bubbleType)
	{
		_Bubble = bubble;
		_PosX = posX;
		_PosY = posY;
		_RowID = rowID;
		_ColumnID = columnID;
		_BubbleType = bubbleType;
	}
}
