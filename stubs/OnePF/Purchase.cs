// Stand-in for OnePF.Purchase and OnePF.SkuDetails: a store purchase and a product's store details.
namespace OnePF
{
    public class Purchase
    {
        public string Sku { get; internal set; }
    }

    public class SkuDetails
    {
        public string Price { get; internal set; }
    }
}
