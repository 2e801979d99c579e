/*
 * Symbol shown on a level of the episode map; ids come from the episode XML and start at 1 (sprite index id - 1).
 */
public enum LevelSymbol
{
    Mouse = 1
}
