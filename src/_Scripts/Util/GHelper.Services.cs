/*
 * General helpers: Unix time conversions, GUID keys, hex decoding, typed reads from loosely typed
 * dictionaries, and finding or creating components. It also maps products to per-store SKU
 * entries, shuffles with a caller-supplied random source, and looks up an upgrade price through
 * GameMgr's data and saved progress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static partial class GHelper
{
    public static long GetUnixTimestampWithUtc()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static long ToUnixTimeByDateTimeUtc(DateTime dateTime)
    {
        // ToUniversalTime treats local and unspecified values as local time, and the cast
        // truncates fractional seconds toward zero.
        return (long)(dateTime.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
    }

    public static DateTime ToDateTimeUtcByUnixTime(long unixTime)
    {
        // Returns a UTC DateTime; negative values give times before the epoch.
        return DateTime.UnixEpoch.AddSeconds(unixTime);
    }

    public static long TimeSectionByLocal()
    {
        // Counts whole local calendar days since the Unix epoch date, so the value changes at
        // local midnight, not at UTC midnight.
        return (long)(DateTime.Now.Date - new DateTime(1970, 1, 1)).TotalDays;
    }

    public static string GetUniqueSerialKey()
    {
        return Guid.NewGuid().ToString("D");
    }

    public static byte[] HexStringToByteArray(string hex)
    {
        // Odd-length or non-hex input throws FormatException.
        return Convert.FromHexString(hex);
    }

    public static bool DicToObject<T>(Dictionary<string, object> dic, string key, T defaultValue, out T value)
    {
        object boxed = null;
        // A null dictionary, a missing key or a null value yields defaultValue and false.
        if (null == dic || !dic.TryGetValue(key, out boxed) || null == boxed)
        {
            value = defaultValue;
            return false;
        }

        if (boxed is T)
        {
            value = (T)boxed;
        }
        else
        {
            // Other types are converted with the invariant culture, such as a boxed long 5 to int
            // or the string "1.5" to float. A conversion that cannot be done throws instead of
            // returning the default.
            value = (T)Convert.ChangeType(boxed, typeof(T), CultureInfo.InvariantCulture);
        }
        return true;
    }

    public static T DicToObject<T>(Dictionary<string, object> dic, string key, T defaultValue)
    {
        T value;
        DicToObject<T>(dic, key, defaultValue, out value);
        return value;
    }

    public static T MakeSingleComponent<T>(Transform parent) where T : Component
    {
        // Searches the parent and all its descendants, inactive ones included, before creating a
        // new child named after the type.
        T found = parent.GetComponentInChildren<T>(true);
        if (null != found)
        {
            return found;
        }

        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    public static T MakeComponentForUnitEditor<T>() where T : Component
    {
        if (!Application.isEditor)
        {
            return null;
        }

        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    public static List<SKUField> ProductItemToSKUMap(List<ProductItem> products)
    {
        List<SKUField> skuFields = new List<SKUField>();
        for (int i = 0; i < products.Count; ++i)
        {
            SKUData skuData = products[i].skuData;
            // Products without a SKU are skipped, and one product can yield an entry for each
            // store, Google Play and App Store.
            if (null == skuData || string.IsNullOrEmpty(skuData.sku))
            {
                continue;
            }

            if (!string.IsNullOrEmpty(skuData.skuForGooglePlay))
            {
                skuFields.Add(new SKUField { sku = skuData.sku, storeName = OnePF.OpenIAB_Android.STORE_GOOGLE, storeSKU = skuData.skuForGooglePlay });
            }

            if (!string.IsNullOrEmpty(skuData.skuForAppStore))
            {
                skuFields.Add(new SKUField { sku = skuData.sku, storeName = OnePF.OpenIAB_iOS.STORE, storeSKU = skuData.skuForAppStore });
            }
        }
        return skuFields;
    }

    public static void Shuffle<T>(List<T> list, Func<int, int, int> random)
    {
        // Fisher-Yates shuffle: random must return a value in [min, max), as MT19937.Range does,
        // so j covers 0..i.
        for (int i = list.Count - 1; 0 < i; --i)
        {
            int j = random(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    public static int GetLvUpPriceByAbilUseItem(int itemID)
    {
        ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(itemID);
        if (null == itemData)
        {
            return 0;
        }

        GameEnums abilType = itemData.GetPropertyByRange(GameEnums.eAbilUseItemBegin, GameEnums.eAbilUseItemEnd);
        int lv = Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(abilType);
        ItemLv itemLv = Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLv>(abilType, lv);
        // Returns 0 when the item, or its level entry for the saved level, is missing.
        if (null == itemLv)
        {
            return 0;
        }
        return itemLv.upgradePrice.GetValue();
    }
}
