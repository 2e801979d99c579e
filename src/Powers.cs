/*
 * Power ids, as UserProfile stores power counts.
 */
public enum Powers
{
    OnfireFireball = 1,
    OnfireRainbow = 2,
    OnfirePump = 3,
    GameplayRainbow = 4,
    GameplaySwap = 5,
    Powerbundle_1 = 6,
    GameplayBigbomb = 7,
    Powerpower = 8,
    Colorpower = 9,
    BossRollingPin = 10
}
