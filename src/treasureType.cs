/*
 * Treasure chest of an episode-complete reward.
 */
public enum treasureType
{
    wood,
    silver,
    gold
}
