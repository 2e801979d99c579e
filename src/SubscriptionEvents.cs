/*
 * Subscription buttons pressed, logged to analytics.
 */
public enum SubscriptionEvents
{
    shop_freerescue,
    shop_freepowers,
    shop_freecoins,
    shop_close_white,
    shop_blue,
    episode_red_white,
    episode_red,
    session_red_white,
    session_red,
    rescue_blue
}
