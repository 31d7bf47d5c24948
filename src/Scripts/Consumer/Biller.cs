/*
 * Runs in-app purchases through OpenIAB, with Google Play as the preferred store. Init maps app
 * SKUs to store SKUs and starts the library. Once billing is supported, the inventory is queried
 * and every purchase in it is consumed, as is each new purchase. Only after a consume succeeds
 * does consumeSku apply the item, and its result goes out through onComsumeResultEvent. Handlers
 * are attached only while the component is enabled.
 */
using System;
using System.Collections.Generic;
using OnePF;
using UnityEngine;

public class Biller : MonoBehaviour
{
    const string googlePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    public event Action<bool, Purchase> onComsumeResultEvent = delegate { };

    Func<string, bool> _consumeSku;
    /// <summary>
    /// Replaced by Init. Starting empty lets a QueryInventory call made before Init send an empty
    /// list.
    /// </summary>
    List<SKUField> _skuFields = new List<SKUField>();
    Inventory _inventory;
    /// <summary>
    /// Failure bits. The matching success event clears each bit, so they reflect the latest
    /// outcome.
    /// </summary>
    BillerStatus _status;

    void OnEnable()
    {
        OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
    }

    void OnDisable()
    {
        OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
    }

    public void Init(Func<string, bool> consumeSku, List<SKUField> skuFields)
    {
        _consumeSku = consumeSku;
        // Kept by reference, so later changes the caller makes to the list affect QueryInventory.
        _skuFields = skuFields;

        for (int i = 0; i < _skuFields.Count; ++i)
        {
            // Several entries may share one sku for different stores, and each is mapped to that
            // store's ID.
            OpenIAB.mapSku(_skuFields[i].sku, _skuFields[i].storeName, _skuFields[i].storeSKU);
        }

        InitOptions();
    }

    public void InitOptions()
    {
        Options options = new Options();
        options.checkInventory = false;
        options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
        options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, googlePublicKey);
        options.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
        OpenIAB.init(options);
    }

    public void QueryInventory()
    {
        List<string> skus = new List<string>();
        for (int i = 0; i < _skuFields.Count; ++i)
        {
            // Duplicates are skipped because those store mappings repeat the same sku.
            if (!skus.Contains(_skuFields[i].sku))
            {
                skus.Add(_skuFields[i].sku);
            }
        }
        OpenIAB.queryInventory(skus.ToArray());
    }

    public bool HasStatus(BillerStatus status)
    {
        return 0 != (_status & status);
    }

    public SkuDetails GetSKUDetails(string sku)
    {
        if (null == _inventory)
        {
            return null;
        }
        return _inventory.GetSkuDetails(sku);
    }

    public void PurchaseProduct(string sku)
    {
        OpenIAB.purchaseProduct(sku);
    }

    void OnBillingSupported()
    {
        _status &= ~BillerStatus.eBillerInitFailure;
        QueryInventory();
    }

    void OnBillingNotSupported(string error)
    {
        _status |= BillerStatus.eBillerInitFailure;
    }

    void OnQueryInventorySucceeded(Inventory inventory)
    {
        _status &= ~BillerStatus.eBillerQueryFailure;
        _inventory = inventory;

        // Consuming leftovers routes any purchase not consumed earlier through consumeSku now.
        List<Purchase> pendingPurchases = inventory.GetAllPurchases();
        for (int i = 0; i < pendingPurchases.Count; ++i)
        {
            OpenIAB.consumeProduct(pendingPurchases[i]);
        }
    }

    void OnQueryInventoryFailed(string error)
    {
        _status |= BillerStatus.eBillerQueryFailure;
    }

    void OnPurchaseSucceeded(Purchase purchase)
    {
        OpenIAB.consumeProduct(purchase);
    }

    void OnPurchaseFailed(int errorCode, string error)
    {
        // Listeners can't tell a failed purchase from a failed consume: both give false and null,
        // and the error text is dropped.
        onComsumeResultEvent(false, null);
    }

    void OnConsumePurchaseSucceeded(Purchase purchase)
    {
        // The store purchase is already consumed here, whatever consumeSku returns; its bool is
        // only passed on.
        bool consumed = _consumeSku(purchase.Sku);
        onComsumeResultEvent(consumed, purchase);
    }

    void OnConsumePurchaseFailed(string error)
    {
        onComsumeResultEvent(false, null);
    }
}
