/*
 * A filled cell of the level data (LevelInfo.BlockData) met by the flood fill of a ghost-mode
 * screen (LevelInfo.getGhostAdjecent): its row, column and block type id.
 */
public class GhostManager
{
	public int _RowID;
	public int _ColumnID;
	public int _BubbleType;

	public GhostManager(int row, int col, int type)
	{
		_RowID = row;
		_ColumnID = col;
		_BubbleType = type;
	}
}
