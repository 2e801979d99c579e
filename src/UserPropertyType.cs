/*
 * Values of the EventPlayers user property (by name).
 */
public enum UserPropertyType
{
    Star,
    Blast,
    Gift,
    Level_5,
    Level_10
}
