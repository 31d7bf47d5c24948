// Stand-in for OnePF.OpenIAB: a store that answers unpaid (purchases fail as cancelled) unless a test sets testPurchaseSucceeds.
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
    public static class OpenIAB
    {
        public const int userCancelledCode = -1005;
        public static bool testPurchaseSucceeds;
        public static bool billingSupported = true;
        public static bool inventoryAvailable = true;
        public static string defaultPrice = "$0.99";
        public static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        static readonly Dictionary<string, Purchase> _owned = new Dictionary<string, Purchase>();
        static readonly HashSet<string> _mappedSkus = new HashSet<string>();
        static bool _initialized;

        public static void init(Options options)
        {
            ServiceRunner.Later(() =>
            {
                _initialized = billingSupported;
                if (_initialized)
                {
                    OpenIABEventManager.RaiseBillingSupported();
                }
                else
                {
                    OpenIABEventManager.RaiseBillingNotSupported("Billing service unavailable on device");
                }
            });
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            _mappedSkus.Add(sku);
        }

        public static void queryInventory(string[] skus)
        {
            ServiceRunner.Later(() =>
            {
                if (!_initialized || !inventoryAvailable)
                {
                    OpenIABEventManager.RaiseQueryInventoryFailed("Inventory query failed");
                    return;
                }
                var inventory = new Inventory();
                var wanted = new HashSet<string>(_mappedSkus);
                wanted.UnionWith(skus ?? new string[0]);
                foreach (string sku in wanted)
                {
                    prices.TryGetValue(sku, out string price);
                    inventory.details[sku] = new SkuDetails { Price = price ?? defaultPrice };
                }
                foreach (var owned in _owned)
                {
                    inventory.purchases[owned.Key] = owned.Value;
                }
                OpenIABEventManager.RaiseQueryInventorySucceeded(inventory);
            });
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            Debug.Log("OpenIAB: purchase requested " + sku);
            ServiceRunner.Later(() =>
            {
                if (!_initialized || !testPurchaseSucceeds)
                {
                    OpenIABEventManager.RaisePurchaseFailed(userCancelledCode, "User cancelled");
                    return;
                }
                if (_owned.ContainsKey(sku))
                {
                    OpenIABEventManager.RaisePurchaseFailed(7, "Item already owned");
                    return;
                }
                var purchase = new Purchase { Sku = sku };
                _owned[sku] = purchase;
                OpenIABEventManager.RaisePurchaseSucceeded(purchase);
            });
        }

        public static void consumeProduct(Purchase purchase)
        {
            ServiceRunner.Later(() =>
            {
                if (purchase == null || !_owned.Remove(purchase.Sku ?? ""))
                {
                    OpenIABEventManager.RaiseConsumePurchaseFailed("Item not owned");
                    return;
                }
                OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase);
            });
        }
    }
}
