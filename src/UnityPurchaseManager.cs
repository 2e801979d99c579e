/*
 * The store side of in-app purchases, over Unity IAP. InAppDataManager calls Init once its catalog
 * is read: every SKU of the catalog is added to the store configuration (a SKU whose name holds
 * "subscription" as a subscription, otherwise consumable or not by the catalog's iscosumable flag)
 * and the store is initialised with this object as its listener. The results come back through the
 * static events: OnInitialized with the outcome, OnProductRequestSuccess with the store's products
 * (prices, owned subscriptions and remove-ads), OnSuccess for each purchase the store reports and
 * OnFailure with the store's failure reason as text (for example "DuplicateTransaction").
 * RestorePurchases asks the store to restore what the player owns; InAppDataManager treats the
 * purchases reported meanwhile as restored rather than bought, the products are handed out again
 * so owned subscriptions and remove-ads are applied, and, when asked, the restore result is shown
 * on the "CommonMessage1" screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public class UnityPurchaseManager : Singleton<UnityPurchaseManager>, IStoreListener
{
    public static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// The Google Play licence key of the app, which receipt validation needs. Read from the
    /// plugin keys in Init; the inspector value is the fallback.
    /// </summary>
    public string androidKey = string.Empty;

    public static event Action<Product> OnSuccess;
    public static event Action<Product, string> OnFailure;
    public static event Action<Product[]> OnProductRequestSuccess;
    public static event Action<bool> OnInitialized;

    private bool showRestoreMessage = false;

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void Init()
    {
        if (IsInitialized())
        {
            return;
        }
        androidKey = KeyManager.Instance.GetPlugInKey("InApp", "androidKey", androidKey);

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (SkuData skuData in Singleton<InAppDataManager>.Instance.InAppData)
        {
            ProductType type = ProductType.NonConsumable;
            if (skuData.sku.Contains("subscription"))
            {
                type = ProductType.Subscription;
            }
            else if (skuData.isconsumable == 1)
            {
                type = ProductType.Consumable;
            }
            builder.AddProduct(skuData.sku, type);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void Purchase(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null)
            {
                m_StoreController.InitiatePurchase(product);
            }
        }
    }

    /// <summary>
    /// Asks the store (Google Play: the game is built for Android only) to restore the player's
    /// purchases. With showMessage the "CommonMessage1" screen then says whether anything was
    /// restored.
    /// </summary>
    public void RestorePurchases(bool showMessage)
    {
        if (!IsInitialized())
        {
            if (showMessage)
            {
                ShowRestoreResult(false);
            }
            return;
        }
        showRestoreMessage = showMessage;
        Singleton<InAppDataManager>.Instance.IsFromRestore = true;
        m_StoreExtensionProvider.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(OnTransactionsRestored);
    }

    void OnTransactionsRestored(bool result)
    {
        Singleton<InAppDataManager>.Instance.IsFromRestore = false;
        Singleton<SubscriptionController>.Instance.isNeedToRestore = false;

        Product[] products = m_StoreController.products.all;
        if (OnProductRequestSuccess != null)
        {
            OnProductRequestSuccess(products);
        }

        if (showRestoreMessage)
        {
            showRestoreMessage = false;
            bool restored = result && products.Any(p => p.hasReceipt && p.definition.type != ProductType.Consumable);
            ShowRestoreResult(restored);
        }
    }

    void ShowRestoreResult(bool restored)
    {
        GameController.instance.IsRestoreInApp = restored;
        GameController.instance.SpawnUIScreen("CommonMessage1", false, 1.75f);
    }

    /// <summary>
    /// Reads orderId, purchaseToken and signature from a Unity IAP receipt of Google Play:
    /// {"Store":..,"Payload":"{\"json\":\"{..orderId..purchaseToken..}\",\"signature\":\"..\"}"}.
    /// </summary>
    public GooglePurchaseReceipt GetGooglePurchaseData(string receipt)
    {
        Dictionary<string, object> receiptWrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        Dictionary<string, object> payload = (Dictionary<string, object>)MiniJson.JsonDecode((string)receiptWrapper["Payload"]);
        Dictionary<string, object> purchaseJson = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload["json"]);
        GooglePurchaseReceipt purchaseReceipt = new GooglePurchaseReceipt();
        purchaseReceipt.orderId = (string)purchaseJson["orderId"];
        purchaseReceipt.purchaseToken = (string)purchaseJson["purchaseToken"];
        purchaseReceipt.signature = (string)payload["signature"];
        return purchaseReceipt;
    }

    #region IStoreListener

    // Implemented explicitly: the class's own name OnInitialized is the static event.
    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        if (OnInitialized != null)
        {
            OnInitialized(true);
        }
        if (OnProductRequestSuccess != null)
        {
            OnProductRequestSuccess(controller.products.all);
        }
        // A subscription that ran out asks for a restore, so a renewal is picked up.
        if (Singleton<SubscriptionController>.Instance.isNeedToRestore)
        {
            RestorePurchases(false);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP OnInitializeFailed: " + error);
        if (OnInitialized != null)
        {
            OnInitialized(false);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (OnSuccess != null)
        {
            OnSuccess(args.purchasedProduct);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("IAP OnPurchaseFailed: " + product.definition.storeSpecificId + " " + failureReason);
        if (OnFailure != null)
        {
            OnFailure(product, failureReason.ToString());
        }
    }

    #endregion
}
