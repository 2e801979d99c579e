/*
 * The shop's kinds of screen; UserProfile saves the chosen one in PlayerPrefs "ShopScreenType".
 */
public class ShopManager
{
    public enum ShopType
    {
        StandardShop
    }
}
