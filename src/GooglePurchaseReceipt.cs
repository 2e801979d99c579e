/*
 * The Google Play purchase fields the game sends for verification and tracking, read out of a
 * Unity IAP receipt by UnityPurchaseManager.GetGooglePurchaseData. orderId and purchaseToken come
 * from the purchase JSON inside the receipt's Payload; signature is the Payload's signature of that
 * JSON. A field the receipt does not carry stays an empty string.
 */
public class GooglePurchaseReceipt
{
    public string orderId = string.Empty;
    public string purchaseToken = string.Empty;
    public string signature = string.Empty;
}
