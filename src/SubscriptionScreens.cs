/*
 * Where a subscription popup was opened, logged to analytics.
 */
public enum SubscriptionScreens
{
    shop_close_other,
    session,
    episode,
    shop_close_powers,
    shop_close_rescue,
    rescue,
    free_rescue,
    free_powers,
    free_coins
}
