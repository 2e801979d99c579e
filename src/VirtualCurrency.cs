/*
 * Currencies logged to analytics.
 */
public enum VirtualCurrency
{
    Coin
}
