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

        public List<Purchase> GetAllPurchases()
        {
            return new List<Purchase>(purchases.Values);
        }
    }
}
