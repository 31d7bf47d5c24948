/*
 * Runs a shop screen. On enable it lowers the bottom menu, registers a back action and subscribes
 * to the biller's consume results, then one frame later clicks the button of the category in
 * openedShopType. Picking a category rebuilds the item list through the scroll view, and each item
 * reports its click back to OnClickShopItem. That method shows the description and price; for
 * real-money items it starts a coroutine that polls the biller for the store price and sets
 * isSyncGooglePrice once the price arrives. OnClickBuy checks balances and that flag, then hands
 * off to a Buy method chosen by item property. Real-money purchases lock the UI wall, and
 * BillingEventConsume unlocks it when the biller reports back.
 */
using UnityEngine;
using System.Collections;

public class UIShopPanel : MonoBehaviour {
	public UIShopScrollView     shopScrollView;
	public UIShopCategory[]     arShopCategory;
	public GameObject           goRecommendAlarm;
	public UILabel              labelDescription;

	public UISprite             spriteHardCurrency;
	public UISprite             spriteSoftCurrency;
	public UILabel              labelPrice;
	/// <summary>
	/// Becomes true only after SyncProductViaGoogle has written a store price for the currently
	/// selected item. It is reset on every item selection, and each real-money buy path returns
	/// early while it is false.
	/// </summary>
	bool                        isSyncGooglePrice = false;
	/// <summary>
	/// Handle of the running price poll, so selecting another item can stop it before the old poll
	/// writes a stale price into labelPrice.
	/// </summary>
	Coroutine                   coroutineGooglePrice = null;
	
    /// <summary>
    /// Category that OnEnable re-opens. OpenByCategory and OnClickShop set it, so it keeps its
    /// value across disable and enable.
    /// </summary>
    GameEnums                   openedShopType = GameEnums.eShopRecommend;

	public GameEnums ShopSoftCurrency = GameEnums.eShopSoftCurrency;
	public GameEnums ShopHardCurrency = GameEnums.eShopHardCurrency;
	public GameEnums ShopStamina = GameEnums.eShopStamina;
	public GameEnums ShopBuff = GameEnums.eShopBuff;
	public GameEnums ShopRecommend = GameEnums.eShopRecommend;

	/// <summary>
	/// Cleared on enable and on every category change. OnClickBuy does nothing while it is null.
	/// </summary>
	public UIShopItem selectedShopItem { get; private set; }

	#region life cycle

	void OnEnable() {
		selectedShopItem = null;

        UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
		main4.uiBottomMenu.MenuDown();
        
		// Registers this panel's instance ID with the navigator, with a back action that sends
		// OnClick to the main shop button.
		main4.navi.Push(gameObject.GetInstanceID(), null, () => {
			main4.goBtnShop.SendMessage("OnClick");            
        });

        // Added on every enable and removed in OnDisable, so there is one handler per enabled
        // period.
        Singleton<GameMgr>.Instance.biller.onComsumeResultEvent += BillingEventConsume;

        if (null != goRecommendAlarm) {
            goRecommendAlarm.SetActive(Singleton<GameMgr>.Instance.savedData.HasTempStatus( TempStatus.eTempHasAlarmPromotionPack));
        }

		// Category selection is deferred by one frame inside the coroutine rather than done here.
		StartCoroutine(SelectCateCoroutine ());

		// Retries whichever biller step failed earlier: full initialization first, otherwise only
		// the inventory query. Either way, SKU details can still become available to
		// SyncProductViaGoogle.
		if (Singleton<GameMgr>.Instance.biller.HasStatus(BillerStatus.eBillerInitFailure)) {
			Singleton<GameMgr>.Instance.biller.InitOptions ();
		} else if (Singleton<GameMgr>.Instance.biller.HasStatus(BillerStatus.eBillerQueryFailure)) {
			Singleton<GameMgr>.Instance.biller.QueryInventory();
		}
	}

    public void OnDisable() {
        // Unsubscribes only while Singleton<GameMgr>.isQuitting is false, so GameMgr.Instance is
        // not accessed during quit.
        if (false == Singleton<GameMgr>.isQuitting) {
            Singleton<GameMgr>.Instance.biller.onComsumeResultEvent -= BillingEventConsume;
        }
	}
	#endregion
	
	#region biller event
	/// <summary>
	/// Always unlocks the wall that the real-money Buy methods locked before it branches. Failure
	/// shows the sync popup. Success shows the completion popup and syncs to cloud, then looks up
	/// the product by SKU to run item-specific follow-up.
	/// </summary>
	public void BillingEventConsume(bool success, OnePF.Purchase purchase) {
		UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
		main4.wallPanel.UnlockWithAnim();

		if (false == success) {
			main4.commonPopup.Open("POPUP_SHOP_SYNC", null);
			return;
		}
		
		main4.commonPopup.Open("POPUP_BUY_COMPLETE", null);
		Singleton<GameMgr>.Instance.gameSigner.SyncToCloud();

		// A null purchase or an empty SKU still gets the completion popup and sync, but no
		// item-specific follow-up.
		if (null == purchase) { return; }
		if (string.IsNullOrEmpty(purchase.Sku)) { return; }

		ProductItem pitem = Singleton<GameMgr>.Instance.dataMgr.FindProductItemBySKU(purchase.Sku);
		ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(pitem.itemID);
		if (itemData.HasProperty(GameEnums.eStaminaUL)) {
			main4.uiTopMenu.OnChangedStaminaUnlimited();
		} else if (itemData.HasProperty(GameEnums.ePromotionPack)) {
			Singleton<GameMgr>.Instance.promotionMgr.BoughtPromotionPackage(pitem.itemID);
			
			// Finds the first grid item with the bought pack's item ID and hides it if it is
			// visible. The break ends the search at that first match, even when it was already
			// inactive.
			foreach(Transform child in shopScrollView.grid.transform) {
				UIShopItem shopItem = child.GetComponent<UIShopItem>();
				if (null == shopItem) { continue; }
				if (shopItem.pitem.itemID != itemData.id) { continue; }
				if (shopItem.gameObject.activeSelf) {
					shopItem.DoHide();
				}
				break;
			}
		}		
	}
	#endregion
	#region coroutine
	/// <summary>
	/// Waits one frame so the click happens after OnEnable has returned. If no category matches
	/// openedShopType, nothing gets selected.
	/// </summary>
	public IEnumerator SelectCateCoroutine() {
		yield return null;

		UIShopCategory shopCategory = GetUIShopCategory(openedShopType);
		if (shopCategory == null)
			yield break;
		
		GameObject goCategoryBtn = shopCategory.btn.gameObject;
		goCategoryBtn.SendMessage("OnClick");
	}
	#endregion

    /// <summary>
    /// Stores the category, then clicks the main shop button. If that enables this panel,
    /// OnEnable's SelectCateCoroutine opens the stored category.
    /// </summary>
    public void OpenByCategory (GameEnums thatShopType) {
        openedShopType = thatShopType;
        UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
        main4.goBtnShop.SendMessage("OnClick");
    }

    /// <summary>
    /// Linear search that parses each category's shopTypeName with GameEnumUtil.StringToEnum. It
    /// returns the first match, or null when none matches, so with duplicates the earlier array
    /// entry wins.
    /// </summary>
    public UIShopCategory GetUIShopCategory( GameEnums thatShopType) {
        for (int i = 0; i < arShopCategory.Length; ++i) {
            GameEnums shopType = GameEnumUtil.StringToEnum( arShopCategory[i].shopTypeName);
            if (shopType != thatShopType) { continue; }
            return arShopCategory[i];
        }
        return null;
    }
    
    /// <summary>
    /// An unknown category returns before any state changes. Otherwise it records the type, clicks
    /// the category button, refreshes promotion data for the recommend tab, clears the selection
    /// and rebuilds the list.
    /// </summary>
    public void OnClickShop(GameEnums thatShopType) {		
        UIShopCategory category = GetUIShopCategory(thatShopType);
        if (category == null) { return; }

		openedShopType = thatShopType;
        GameObject goCategoryBtn = category.btn.gameObject;
		goCategoryBtn.SendMessage("OnClick");

        // 프로모션 패키지를 위한 루틴
        if (openedShopType == GameEnums.eShopRecommend) {
            // Must run before ViewShopScrollView, because IsViewProductItem asks promotionMgr
            // which promotion packs to show.
            Singleton<GameMgr>.Instance.promotionMgr.UpdatePromotionPack(Singleton<GameMgr>.Instance.savedData.cachedHighStageID);

            if (null != goRecommendAlarm) {
                // The alarm status is removed only when the alarm object exists. Without it, the
                // temp status stays set.
                Singleton<GameMgr>.Instance.savedData.RemTempStatus(TempStatus.eTempHasAlarmPromotionPack);
                goRecommendAlarm.SetActive(false);
            }
        }

        selectedShopItem = null;
        shopScrollView.ViewShopScrollView(openedShopType);
    }

	// SHOP ITEM EVENT CALLBACK
	public void OnClickShopItem(UIShopItem shopItem) {
		// Each item created by UIShopScrollView subscribes this method. The description is
		// refreshed first; then any earlier price poll is cancelled and the sync flag reset before
		// the new price is shown.
		selectedShopItem 	= shopItem;
		ProductItem pitem 	= selectedShopItem.pitem;

		OnChangedLang();

		isSyncGooglePrice = false;
		if (null != coroutineGooglePrice) {
			StopCoroutine(coroutineGooglePrice);
			coroutineGooglePrice = null;
		}

		// 광고 보고 받은 스태미나
		if (selectedShopItem.pitem.payType == GameEnums.ePromotionAd) {
			spriteHardCurrency.enabled 	= false;
			spriteSoftCurrency.enabled 	= false;
			labelPrice.text 			= Singleton<GameMgr>.Instance.dataMgr.GetLangWithOutLog("LABEL_STAMINA_PROMOTION");
        } else if (selectedShopItem.pitem.payType == GameEnums.eSoftCurrency) {
            spriteHardCurrency.enabled = false;
            spriteSoftCurrency.enabled = true;
            labelPrice.text = GHelper.TryStringFormat("{0}", pitem.price.GetValue());
        } else if (pitem.payType == GameEnums.eHardCurrency) {
            spriteHardCurrency.enabled = true;
            spriteSoftCurrency.enabled = false;
            labelPrice.text = GHelper.TryStringFormat("{0}", pitem.price.GetValue());
        }
        // 실제 금액
        else if (pitem.payType == GameEnums.eRealCurrency) {
			spriteHardCurrency.enabled 	= false;
			spriteSoftCurrency.enabled 	= false;
				
			// For real money both icons stay hidden, and labelPrice is filled by the poll, first
			// with waiting dots and then with the store price.
			coroutineGooglePrice = StartCoroutine(SyncProductViaGoogle());
		}
    }
	
	/// <summary>
	/// Exits without setting the flag when nothing is selected, the item is not real-money, or it
	/// has no skuData. Otherwise it waits for a biller, then polls GetSKUDetails until details
	/// arrive, with no limit on attempts. The flag is set only after the price is written.
	/// </summary>
	public IEnumerator SyncProductViaGoogle() {
		if (null == selectedShopItem) { yield break; }
		
		ProductItem pitem = selectedShopItem.pitem;
		if (pitem.payType != GameEnums.eRealCurrency) { yield break; }
		if (pitem.skuData == null) yield break;
		
		string[] waitingDots = { ".", "..", "...", "....", ".....", "......" };
		while (null == Singleton<GameMgr>.Instance.biller) { yield return null; }
			
		long i = 0;
		string price = string.Empty;
		while (true) {
			OnePF.SkuDetails skuDetails = Singleton<GameMgr>.Instance.biller.GetSKUDetails(pitem.skuData.sku);
			if (skuDetails != null) {
				price = skuDetails.Price;
				break;
			}

			++i;
			// i is incremented before indexing, so the first frame shows "..". For example, i=5
			// shows "......" and i=6 wraps to ".".
			labelPrice.text = waitingDots[i % waitingDots.Length];
			// Each retry waits 0.2 s plus a random 0.125–0.33 s, roughly 0.33–0.53 s in total.
			yield return new WaitForSeconds( 0.2f + MT19937.Range(0.125f, 0.33f));
		}
		labelPrice.text = price;
			
		isSyncGooglePrice = true;
	}
	// 재화 구매
	public void BuySoftCurrency(ProductItem pitem, ItemData itemData) {
        if (pitem.payType == GameEnums.eHardCurrency) {
            if (!Singleton<GameMgr>.Instance.savedData.SubHardCurrency(pitem.price.GetValue()))
				return;
            
            Singleton<GameMgr>.Instance.gaMgr.LogEvent("EconomyStats", "SoftCurrencyPurchase", pitem.qty.GetValue().ToString(), Singleton<GameMgr>.Instance.savedData.softCurrency);
			Singleton<GameMgr>.Instance.savedData.AddSoftCurrency(pitem.qty.GetValue());
            Singleton<GameMgr>.Instance.achieveKeeper.BoughtProductItem( pitem.itemID, pitem.qty.GetValue());
            Singleton<GameMgr>.Instance.gameSigner.SyncToCloud();
        }
    }
    /// <summary>
    /// Requires a real-money item with a SKU and a synced price. The wall is locked before
    /// PurchaseProduct; BillingEventConsume unlocks it when the consume result arrives.
    /// </summary>
    public void BuyHardCurrency(ProductItem pitem, ItemData itemData) {		
		if (pitem.payType != GameEnums.eRealCurrency) { return; }
		if (null == pitem.skuData) { return; }
		if (string.IsNullOrEmpty(pitem.skuData.sku)) { return; }
		if (!isSyncGooglePrice) {
			return;
		}
		
		UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
		main4.wallPanel.LockWithAnim();
		Singleton<GameMgr>.Instance.biller.PurchaseProduct(pitem.skuData.sku);		
	}
	// 스태미나 회복
	public void BuyStaminaRF(ProductItem pitem, ItemData itemData) {
		// The cap is the hero level's stamina plus staminaEx. The refill amount is the stamina
		// value of the highest cached stage, or pitem.qty when that stage property is missing.
		HeroLv heroLv = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(Singleton<GameMgr>.Instance.savedData.heroLv);
		int maxStamina = heroLv.stamina + Singleton<GameMgr>.Instance.savedData.staminaEx;
		StageProperty spty = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(Singleton<GameMgr>.Instance.savedData.cachedHighStageID);
		int staminaQty = (spty == null)? pitem.qty.GetValue() : spty.stamina;

		// The full check comes before any payment, so a full bar costs nothing.
		if (maxStamina <= Singleton<GameMgr>.Instance.savedData.stamina ) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_FOOD_FULL", null);
			return;
		}

		// For hard currency, stamina is charged and the achievement recorded only after
		// SubHardCurrency succeeds. The log records stamina before the charge.
		if (pitem.payType == GameEnums.eHardCurrency) {
			if (Singleton<GameMgr>.Instance.savedData.SubHardCurrency(pitem.price.GetValue())) {
				
				long before = Singleton<GameMgr>.Instance.savedData.stamina;
				Singleton<GameMgr>.Instance.gaMgr.LogEvent("EconomyStats", "FoodPurchase", pitem.itemID.ToString(), before);
				
				Singleton<GameMgr>.Instance.savedData.ChargeStamina( staminaQty, -1);
				Singleton<GameMgr>.Instance.achieveKeeper.BoughtProductItem( pitem.itemID, staminaQty);

				Singleton<GameMgr>.Instance.gameSigner.SyncToCloud();
			}
		}
		else if (pitem.payType == GameEnums.ePromotionAd) {
			
			// Promo counters are refreshed first, so the remaining-amount check uses current
			// values. When none remain, the promotion popup is shown and no ad plays.
			Singleton<GameMgr>.Instance.savedData.UpdateStaminaPromoVariation();
			if (0 >= Singleton<GameMgr>.Instance.savedData.staminaPromoRemainAmt) {
				UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
				main4.commonPopup.Open("POPUP_STAMINA_PROMOTION", null);
				return;
			}

			UIRootMain4 rootMain4 = GetComponentInParent<UIRootMain4>();
			rootMain4.wallPanel.LockWithAnim();
			// The wall and the hardware key stay locked until the ad callback runs. Every path
			// through that callback unlocks both.
			rootMain4.navi.LockHWKey();

			System.Action<bool> callback = (bool success) => {
				rootMain4.navi.UnlockHWKey();
				rootMain4.wallPanel.UnlockWithAnim();

				if (success) {
					long before = Singleton<GameMgr>.Instance.savedData.stamina;
					Singleton<GameMgr>.Instance.gaMgr.LogEvent("EconomyStats", "FoodFreePurchase", pitem.itemID.ToString(), before);
					
					Singleton<GameMgr>.Instance.savedData.ChargeStamina( staminaQty, -1);					
					Singleton<GameMgr>.Instance.savedData.ConsumeStaminaPromo();
				}
			};
			// When the video cannot be shown, the callback is invoked with false only to undo the
			// locks; no stamina is granted.
			if (false == Singleton<GameMgr>.Instance.adMgr.ShowRewardVideo(callback) ) {
				callback(false);
				rootMain4.commonPopup.Open("POPUP_STAMINA_PROMOTION", null);		
			}
		}
	}
	// 스태미나 확충
	public void BuyStaminaEx(ProductItem pitem, ItemData itemData) {
        // Refuses when staminaEx has already reached staminaExpandMax. Only hard-currency items go
        // further.
        if (Singleton<GameMgr>.Instance.dataMgr.conf.staminaExpandMax <= Singleton<GameMgr>.Instance.savedData.staminaEx) {
            UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
            main4.commonPopup.Open("POPUP_FOOD_FULL", null);
            return;
        }

        if (pitem.payType == GameEnums.eHardCurrency) {
            // Price and quantity are captured now, so a callback confirmed later uses these
            // values.
            int productItemPrice = pitem.price.GetValue();
            int productItemQty = pitem.qty.GetValue();

            System.Action ExpandStaminaCallback = () => {
				if (Singleton<GameMgr>.Instance.savedData.SubHardCurrency(productItemPrice)) {
					Singleton<GameMgr>.Instance.savedData.ExpandStamina(productItemQty);
					Singleton<GameMgr>.Instance.savedData.ChargeStamina( productItemQty, -1);
					
					Singleton<GameMgr>.Instance.gaMgr.LogEvent("EconomyStats", "FoodBagPurchase", pitem.itemID.ToString(), Singleton<GameMgr>.Instance.savedData.staminaEx);
					Singleton<GameMgr>.Instance.achieveKeeper.BoughtProductItem( pitem.itemID, productItemQty);
					Singleton<GameMgr>.Instance.gameSigner.SyncToCloud();
				}
			};

			// If the purchase would pass the cap, the expansion runs only after the player
			// confirms; otherwise it runs at once. For example, cap 30, staminaEx 25 and qty 10
			// give 35 > 30, which needs confirmation.
			if (Singleton<GameMgr>.Instance.dataMgr.conf.staminaExpandMax < Singleton<GameMgr>.Instance.savedData.staminaEx + pitem.qty.GetValue()) {
				UIRootMain4 rootMain4 = GetComponentInParent<UIRootMain4>();
				rootMain4.commonPopup.Open("POPUP_MAXFOOD_FULL", null);
                rootMain4.commonPopup.onConfirm += ExpandStaminaCallback;
			} else {
				ExpandStaminaCallback();
			}
		}
	}
	// 스태미나 무한
	public void BuyStaminaUL(ProductItem pitem, ItemData itemData) {
		// Same gate as BuyHardCurrency: real money, a non-empty SKU and a synced price, then lock
		// the wall and purchase. Other pay types do nothing.
		if (pitem.payType == GameEnums.eRealCurrency) {
			if (null == pitem.skuData) { return; }
			if (string.IsNullOrEmpty(pitem.skuData.sku)) { return; }
			if (!isSyncGooglePrice) {
				return;
			}

			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.wallPanel.LockWithAnim();

			Singleton<GameMgr>.Instance.biller.PurchaseProduct(pitem.skuData.sku);		
		}
	}
	/// <summary>
	/// Same real-money gate and purchase flow as BuyStaminaUL.
	/// </summary>
	public void BuyRewardBuff(ProductItem pitem, ItemData itemData) {
		if (pitem.payType == GameEnums.eRealCurrency) {
			if (null == pitem.skuData) { return; }
			if (string.IsNullOrEmpty(pitem.skuData.sku)) { return; }
			if (!isSyncGooglePrice) {
				return;
			}

			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.wallPanel.LockWithAnim();

			Singleton<GameMgr>.Instance.biller.PurchaseProduct(pitem.skuData.sku);		
		}
	}
	// 프로모션 패키지
	public void BuyPromotionPackage(ProductItem pitem, ItemData itemData) {
		// Same real-money gate and purchase flow. BillingEventConsume later records the pack and
		// hides its grid item.
		if (pitem.payType == GameEnums.eRealCurrency) {
			if (null == pitem.skuData) { return; }
			if (string.IsNullOrEmpty(pitem.skuData.sku)) { return; }
			if (!isSyncGooglePrice) {
				return;
			}

			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.wallPanel.LockWithAnim();

			Singleton<GameMgr>.Instance.biller.PurchaseProduct(pitem.skuData.sku);		
			return;
		}
	}
	
	public void OnClickBuy() {
		if (null == selectedShopItem) { return; }

		// Captures the selection now, so a confirm that arrives later still buys the item that was
		// clicked.
		UIShopItem curShopItem = selectedShopItem;
		ProductItem pitem = curShopItem.pitem;
		
		// 해당 상점의 모든 아이템은 아이템ID는 하나이다. 그러므로 하나를 알면 속성을 알아낼 수 있다.
		ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(pitem.itemID);

		// If hard currency is short, a popup offers to jump to the hard-currency tab on confirm,
		// and nothing is bought.
		if (pitem.payType == GameEnums.eHardCurrency &&
			Singleton<GameMgr>.Instance.savedData.hardCurrency < pitem.price.GetValue()) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_NEED_SKULLCOIN", null);
            main4.commonPopup.onConfirm += () => {
                main4.shopPanel.OnClickShop(GameEnums.eShopHardCurrency);
            };
            return;
        } else if (pitem.payType == GameEnums.eSoftCurrency && 
			Singleton<GameMgr>.Instance.savedData.softCurrency < pitem.price.GetValue()) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_NEED_BILL", null);
            main4.commonPopup.onConfirm += () => {
                main4.shopPanel.OnClickShop(GameEnums.eShopSoftCurrency);
            };
            return;
		} else if (pitem.payType == GameEnums.eRealCurrency && isSyncGooglePrice == false) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_SHOP_SYNC", null);
			return;
		}

		// Properties are tested in this order, so an item with several properties goes to the
		// first matching branch only.
		System.Action buyAction = () => { 
			if (itemData.HasProperty(GameEnums.eSoftCurrency)) {
				BuySoftCurrency(pitem, itemData);
			}
			// 현질 - 캐쉬
			else if (itemData.HasProperty(GameEnums.eHardCurrency)) {
				BuyHardCurrency(pitem, itemData);
			}
			// 음식(스태미나) - 실패 회복
			else if (itemData.HasProperty(GameEnums.eStaminaRF)) {
				BuyStaminaRF(pitem, itemData);
			} 
			// 음식(스태미나) - 확장
			else if (itemData.HasProperty(GameEnums.eStaminaEX)) {
				BuyStaminaEx(pitem, itemData);
			}
			// 음식(스태미나) - 무한
			else if (itemData.HasProperty(GameEnums.eStaminaUL)) {
				BuyStaminaUL(pitem, itemData);
			}
			// 지역광역 - S계약 - 3번공작
			// 난이도팩 - S계약 - 채굴
			else if (itemData.HasPropertyByRange(GameEnums.eBuffRewardBegin, GameEnums.eBuffRewardEnd)) {
				BuyRewardBuff(pitem, itemData);
			}
			// 프로모션 
			else if (itemData.HasProperty(GameEnums.ePromotionPack)) {
				BuyPromotionPackage(pitem, itemData); 
			}

			// The tween plays after the dispatch even when the Buy method returned early or no
			// property matched.
			GHelper.BeginUITweener(curShopItem.goTweenTarget);
		};

		// 내돈 내산
		if (pitem.payType == GameEnums.eHardCurrency) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_BUY_CONFIRM", null);
			main4.commonPopup.onConfirm += buyAction;
		} else {
			buyAction();
		}
	}
	
	#region IndexProvider
    /// <summary>
    /// Picks the description in this order: a stamina property in the stamina range, then a
    /// promotion pack, then the item's plain localized text.
    /// </summary>
    void OnChangedLang() {
		if (null == selectedShopItem)
			return;
		
		ProductItem pitem = selectedShopItem.pitem;
		ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(pitem.itemID);

		GameEnums sCate = itemData.GetPropertyByRange(GameEnums.eStaminaBegin, GameEnums.eStaminaEnd);
		if (GameEnums.eUnkown != sCate) {
			labelDescription.text = FormatStaminaDescription(itemData, pitem, sCate);			
		} else if (itemData.HasProperty(GameEnums.ePromotionPack)) {
			labelDescription.text = FormatPromotionPackage(itemData);
		} else {
			// 문구
			labelDescription.text = Singleton<GameMgr>.Instance.dataMgr.GetLang(itemData.dk);
		}
	}

	/// <summary>
	/// Fills the localized format with an amount chosen by stamina type. The refill amount matches
	/// BuyStaminaRF.
	/// </summary>
	string FormatStaminaDescription(ItemData itemData, ProductItem pitem, GameEnums staminaType) {
		// 음식
		string strLang = string.Empty;

		if (staminaType == GameEnums.eStaminaRF) {
			StageProperty spty = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(Singleton<GameMgr>.Instance.savedData.cachedHighStageID);

			strLang = GHelper.TryStringFormat(Singleton<GameMgr>.Instance.dataMgr.GetLang(itemData.dk), 
				(spty == null)? pitem.qty.GetValue() : spty.stamina);
		} 
		else if (staminaType == GameEnums.eStaminaUL) {
			// Unlimited stamina converts seconds to whole hours with integer division. For
			// example, 7200 gives 2 and 5400 gives 1.
			strLang = GHelper.TryStringFormat(Singleton<GameMgr>.Instance.dataMgr.GetLang(itemData.dk), 
			                                  pitem.qty.GetValue() / 3600 );
		} else {
			strLang = GHelper.TryStringFormat(Singleton<GameMgr>.Instance.dataMgr.GetLang(itemData.dk), 
			                                  pitem.qty.GetValue() );
		}

		return strLang;
	}

	// format: DLC Basic 모두 해제 - 각종 자원 INF, 각 슬롯 +1, 광역 최대 30스테이지, 스태미나 30
	string FormatPromotionPackage(ItemData itemData) {
		string format = string.Empty;
		
		PromotionPack pp = itemData as PromotionPack;
		if (null == pp) { return format; }
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int i = 0; i < pp.packages.Count; ++i) {
			ItemIDQty itemIdQty = pp.packages[i];
			
			ItemData pkgItemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(itemIdQty.itemID);
			if (null == pkgItemData) { continue; }

			string pkgKey = Singleton<GameMgr>.Instance.dataMgr.GetLang(pkgItemData.sdk);
			int qty = itemIdQty.qty.GetValue();
			if (pkgItemData.HasPropertyByRange(GameEnums.eBuffRewardBegin, GameEnums.eBuffRewardEnd)) {
				// Buff reward quantities are converted from seconds to whole days. For example,
				// 172800 gives 2 and 100000 gives 1.
				qty = qty / 60 / 60 / 24;
			}

			sb.Append(GHelper.TryStringFormat(pkgKey, qty));
			// The separator depends on the index, so it goes after every entry except the one at
			// the last index.
			if ((i+1) < pp.packages.Count) {
				sb.Append( ",  ");				
			}
		}
		
		return sb.ToString();
	}
	#endregion
}
