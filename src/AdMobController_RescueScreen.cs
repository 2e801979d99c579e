/*
 * The rewarded video of the rescue screen: AdMobController_BoostScreen's video over its own ad unit
 * ("adUnitId_rescue"). AdMobController initialises it, asks IsAdAvailable for the Rescue placement and
 * shows it through ShowRewardedVideo.
 */
public class AdMobController_RescueScreen : AdMobController_BoostScreen<AdMobController_RescueScreen>
{
    protected override string adUnitKey { get { return "adUnitId_rescue"; } }
}
