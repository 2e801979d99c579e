/*
 * Difficulty of a level's variant (serialized in LevelDifficultiesData).
 */
public enum LevelDifficulty
{
    NotDefined,
    EasyMedium,
    Medium,
    MediumPlus,
    Hard
}
