/*
 * The level tournaments; names are parsed from the server's tournament details ("Level_5:...").
 */
public enum TournamentTypes
{
    None,
    Level_5,
    Level_10
}
