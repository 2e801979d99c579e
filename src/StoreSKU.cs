/*
 * Replaces the product id set in sku with the store-specific id from the purchase manager's
 * product catalog. It does this right away when enabled if the store is already initialized, or
 * later when the initialization event reports success.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class StoreSKU : MonoBehaviour
{

    public string sku;
    public bool isConsumable;

    void OnEnable()
    {
        if (UnityPurchaseManager.Instance.IsInitialized())
        {
            Product p = UnityPurchaseManager.m_StoreController.products.WithID(sku);
            sku = p.definition.storeSpecificId;
        }
        UnityPurchaseManager.OnInitialized += OnInitializedEvent;
    }
    void OnDisable()
    {
        UnityPurchaseManager.OnInitialized -= OnInitializedEvent;
    }
    void OnInitializedEvent(bool status)
    {
        if (status)
        {
            Product p = UnityPurchaseManager.m_StoreController.products.WithID(sku);
            sku = p.definition.storeSpecificId;
        }
    }

}
