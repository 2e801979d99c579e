/*
 * Where a pre-level boost power came from.
 */
public enum BoostPowerFrom
{
    IsFromWatchVideo,
    IsFromDirectBoost,
    IsFromCrownTournament
}
