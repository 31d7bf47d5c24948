// Stand-in for OnePF.Inventory: the SKU details and owned purchases a query answers.
using System.Collections.Generic;

namespace OnePF
{
    public class Inventory
    {
        internal readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
        internal readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();

        public SkuDetails GetSkuDetails(string sku)
        {
            details.TryGetValue(sku, out SkuDetails d);
            return d;
        }

        public bool HasDetails(string sku)
        {
            return details.ContainsKey(sku);
        }

        public Purchase GetPurchase(string sku)
        {
            purchases.TryGetValue(sku, out Purchase p);
            return p;
        }

        public bool HasPurchase(string sku)
        {
            return purchases.ContainsKey(sku);
        }

        public List<Purchase> GetAllPurchases()
        {
            return new List<Purchase>(purchases.Values);
        }

        public List<SkuDetails> GetAllAvailableSkus()
        {
            return new List<SkuDetails>(details.Values);
        }
    }
}
