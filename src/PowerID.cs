/*
 * Ids of the boost powers offered for a watched video (Content_06/08/09/10).
 */
public enum PowerID
{
    RainbowBomb = 6,
    FireBomb = 8,
    SpecialColorBubble = 9,
    PipeBombBoost = 10
}
