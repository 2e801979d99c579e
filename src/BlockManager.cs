/*
 * The block manager component on the board, found by LevelInfo with GetComponent("BlockManager").
 */
using UnityEngine;

public class BlockManager : MonoBehaviour, IBlockManager
{
}
