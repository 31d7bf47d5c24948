/*
 * Grants the rewards of a real-money purchase identified by its SKU string. ConsumeSKU finds the
 * product whose skuData.sku matches and requires that it is paid in real currency. It then looks
 * up the product's item and branches on that item's properties: hard currency, unlimited stamina,
 * buff reward or promotion pack. Each granting branch writes to the saved data through
 * GameMgr.Instance. The result is false when the SKU is unknown, the product is not paid in real
 * currency, or the item matches no branch.
 */
using UnityEngine;


public class GConsumer
{
	/// <summary>
	/// Consumes the SKU.
	/// </summary>
	/// <returns><c>true</c>, if SKU was consumed, <c>false</c> otherwise.</returns>
	/// <param name="sku">Sku.</param>
	public static bool ConsumeSKU(string sku)
	{
		// FindIndex returns -1 when nothing matches. Products without skuData or with an empty sku
		// are skipped, so an empty or null argument never matches.
		int skuIndex = GameMgr.Instance.dataMgr.products.FindIndex(pitem => 
			{
				if (null == pitem.skuData)
					return false;

				if (string.IsNullOrEmpty(pitem.skuData.sku))
					return false;

				return pitem.skuData.sku.Equals(sku);
			});

		// Not in sku list
		if (0 > skuIndex)
			return false;
		
		var p = GameMgr.Instance.dataMgr.products[skuIndex];

		// Not a product items
		if (GameEnums.eRealCurrency != p.payType)
			return false;
		
		var item = GameMgr.Instance.dataMgr.GetItemDataByID<ItemData>(p.itemID);

		// Checking product type and add
		if (item.HasProperty(GameEnums.eHardCurrency))
		{
			// Logged before the add, so the value reported is the balance from before this
			// purchase.
			GameMgr.Instance.gaMgr.LogEvent("EconomyStats", "HardCurrencyPurchase", p.qty.GetValue().ToString(), GameMgr.Instance.savedData.hardCurrency);
			GameMgr.Instance.savedData.AddHardCurrency(p.qty.GetValue());
			GameMgr.Instance.achieveKeeper.BoughtProductItem(p.itemID, p.qty.GetValue());
		}
		else if (item.HasProperty(GameEnums.eStaminaUL))
		{
			GameMgr.Instance.gaMgr.LogEvent("EconomyStats", "FoodUnlimitPurchase", p.itemID.ToString(), GameMgr.Instance.savedData.heroLv);
			GameMgr.Instance.savedData.AddItem(p.itemID, 1, 1, p.qty.GetValue());
			GameMgr.Instance.achieveKeeper.BoughtProductItem(p.itemID, p.qty.GetValue());
		}
		else if (item.HasPropertyByRange(GameEnums.eBuffRewardBegin, GameEnums.eBuffRewardEnd))
		{
			GameMgr.Instance.gaMgr.LogEvent("EconomyStats", "BuffPurchase", p.itemID.ToString(), GameMgr.Instance.savedData.heroLv);
			GameMgr.Instance.savedData.AddItem(p.itemID, 1, 1, p.qty.GetValue());
			GameMgr.Instance.achieveKeeper.BoughtProductItem(p.itemID, p.qty.GetValue());
		}
		else if (item.HasProperty(GameEnums.ePromotionPack))
		{
			// If the item is not really a PromotionPack, nothing is granted and the method returns
			// false.
			var pack = item as PromotionPack;
			if (null != pack)
			{
				for (int q = 0; q < pack.packages.Count; ++q)
				{
					var pd = pack.packages[q];
					var pdItem = GameMgr.Instance.dataMgr.GetItemDataByID<ItemData>(pd.itemID);
					if (null == pdItem)
						continue;

					// Each entry is granted by the first property check it matches. Entries whose
					// item is missing, or that match no check, are skipped, and the pack still
					// returns true.
					if (pdItem.HasPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd))
					{
						// Save a gun if we don't the one
						if (null == GameMgr.Instance.savedData.FindInvItemByID(pdItem.id))
						{
							GameMgr.Instance.savedData.AddItem(pdItem.id, 1, 1, 0);
						}
					}
					else if (pdItem.HasProperty(GameEnums.eHardCurrency))
					{
						// Add HC
						GameMgr.Instance.savedData.AddHardCurrency(pd.qty.GetValue());
					}
					else if (pdItem.HasProperty(GameEnums.eSoftCurrency))
					{
						// Add SC
						GameMgr.Instance.savedData.AddSoftCurrency(pd.qty.GetValue());
					}
					else if (pdItem.HasPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd))
					{
						// Add Boost
						GameMgr.Instance.savedData.AddItem(pdItem.id, 1, pd.qty.GetValue(), 0);
					}
					else if (pdItem.HasProperty(GameEnums.eStaminaEX))
					{
						// Raises stamina capacity by the package quantity, then charges the same
						// amount.
						GameMgr.Instance.savedData.ExpandStamina(pd.qty.GetValue());
						GameMgr.Instance.savedData.ChargeStamina(pd.qty.GetValue(), -1);
					}
					else if (pdItem.HasPropertyByRange(GameEnums.eBuffRewardBegin, GameEnums.eBuffRewardEnd))
					{
						GameMgr.Instance.savedData.AddItem(pd.itemID, 1, 1, pd.qty.GetValue());
					}
				}

				GameMgr.Instance.gaMgr.LogEvent("EconomyStats", "PromotionPackPurchase", p.itemID.ToString(), 0);
				return true;
			}

			return false;
		}
		else
		{
			return false;
		}

		// Reached only by the hard-currency, unlimited-stamina and buff branches.
		return true;
	}
}
