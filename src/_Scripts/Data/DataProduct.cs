/*
 * Serializable shop records: a product row with place, item, quantity, payment type, price and
 * sale, its SKUs per store, and a generic SKU-to-store mapping.
 */
using System;


[Serializable]
public class ProductItem
{
    public int shopID;
    public GameEnums placeType;
    public int itemID;
    public SecurityInt qty = new SecurityInt();
    public GameEnums payType;
	public SecurityInt price = new SecurityInt();
    public int sale;
    public SKUData skuData;
}

[Serializable]
public class SKUData
{
    public string sku;
    public string skuForGooglePlay;
    public string skuForAppStore;
}

[Serializable]
public class SKUField
{
    public string sku;
    public string storeName;
    public string storeSKU;
}
