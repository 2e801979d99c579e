/*
 * The board's block manager as LevelInfo holds it (LevelInfo.IBlockManager_instance).
 */
public interface IBlockManager
{
}
