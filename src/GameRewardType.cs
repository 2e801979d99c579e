/*
 * Kinds of reward. Server strings "Type_Amount" are parsed by name, and names find the reward's child objects.
 */
public enum GameRewardType
{
    Coin,
    InfiniteLife,
    OnFireFireBall,
    OnFireBomb,
    OnFireStripe,
    GamePlayRainbow,
    GamePlaySwap,
    RainbowBubbleFusion,
    GamePlayBigBomb,
    OnfirePowerPumper,
    SurpriseBubbleBlower,
    BossRollingPin
}
