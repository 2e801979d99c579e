/*
 * Look of a subscription popup, logged to analytics.
 */
public enum SubscriptionScreenTypes
{
    blue,
    red,
    red_white,
    blue_white,
    shop
}
