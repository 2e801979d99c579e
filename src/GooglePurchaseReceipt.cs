/*
 * The Google Play purchase fields the game sends for verification and tracking, read out of a
 * Unity IAP receipt by UnityPurchaseManager.GetGooglePurchaseData. orderId and purchaseToken come
 * from the purchase JSON inside the receipt's Payload; signature is the Payload's signature of that
 * JSON.
 */
public class GooglePurchaseReceipt
{
    public string orderId;
    public string purchaseToken;
    public string signature;
}
