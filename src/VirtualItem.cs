/*
 * Items logged to analytics when coins are spent or earned; the powers follow power ids 1-10.
 */
public enum VirtualItem
{
    None,
    OnFireFireBall,
    OnFireBomb,
    OnFireStripe,
    GamePlayRainbow,
    GamePlaySwap,
    RainbowBubbleFusion,
    GamePlayBigBomb,
    OnfirePowerPumper,
    SurpriseBubbleBlower,
    BossRollingPin,
    Life,
    Rescue,
    Spin
}
