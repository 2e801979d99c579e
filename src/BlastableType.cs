/*
 * Bubble type ids of the blastable (colour) bubbles.
 */
public enum BlastableType
{
    BLUE = 1,
    GREEN = 2,
    RANDOM = 3,
    RED = 4,
    VIOLET = 5,
    YELLOW = 6,
    RAINBOW = 76
}
