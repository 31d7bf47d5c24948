/*
 * Runs the lobby weapon screen. Category buttons choose an equipment slot, the scroll view lists
 * that slot's weapons, and the selected item decides whether the buy frame or the upgrade frame is
 * shown, along with the stat bars. _selectedItem and _equipedItem are set through callbacks from
 * the list items. selectedWeaponCateIndex and selectedItemID carry a pending category and weapon
 * between the shortcut buttons, OnEnable and OnClickWeaponCategory. Buying, equipping and
 * upgrading change the saved data held by GameMgr and open common popups when stars or currency
 * fall short; each one redraws the frames by calling OnSelectedWeaponItem again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIWeaponPanel : MonoBehaviour {
	public UIWeaponScrollView weaponScrollView;
	public UIButton[] btnWeaponCate;
	public UIWeaponUpgradeFrame uiUpgradeFrame;
	public UIWeaponBuyFrame uiBuyFrame;
	public UILabel labelStarQty;
	public WeaponStatusForUI weaponStatusForUI;
	
	private UIWeaponItem _selectedItem = null;
	private UIWeaponItem _equipedItem = null;
	/// <summary>
	/// Not reset in OnEnable, so reopening the panel returns to the last chosen category.
	/// </summary>
	private int selectedWeaponCateIndex = 0;
	/// <summary>
	/// -1 means no pending weapon. OnClickWeaponCategory passes the value on once and then clears
	/// it.
	/// </summary>
	private int selectedItemID = -1;
	
	private void OnEnable() {
		_selectedItem = null;
		_equipedItem = null;
		
		// Calls MenuDown on the bottom menu and registers a back action on the navigation stack,
		// keyed by this object's instance ID. Going back sends OnClick to the main weapon button.
		UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
		main4.uiBottomMenu.MenuDown();
		
		main4.navi.Push(gameObject.GetInstanceID(), null, () => {
			// 무기 패널에서 뒤로가기.
			main4.goBtnWeapon.SendMessage("OnClick");
		});
		
		if(null != Singleton<GameMgr>.Instance.savedData) {
			this.labelStarQty.text = GHelper.TryStringFormat("{0}", Singleton<GameMgr>.Instance.savedData.CountCompletionMission());
		}
		
		// Hooks the finish of the last UITweener on the damage label so the +damage popup hides
		// itself after its tween. The label is also hidden now as the starting state.
		UITweener[] tweens = weaponStatusForUI.labelDamageTween.gameObject.GetComponents<UITweener>();
		if(null != tweens) {
			// 플레이 시간이 가장 긴 컴포넌트로 선정한다.
			tweens[tweens.Length-1].SetOnFinished(delegate() {
				this.weaponStatusForUI.labelDamageTween.gameObject.SetActive(false);
			});
		}
		this.weaponStatusForUI.labelDamageTween.gameObject.SetActive(false);
		
		StartCoroutine(SelectCateCoroutine());
	}
	
	public IEnumerator SelectCateCoroutine() {
		// Waits one frame, then replays a click on the remembered category button. With no
		// category buttons, nothing is selected.
		yield return null;
		if(null == btnWeaponCate || 0 >= btnWeaponCate.Length) {
			yield break;
		}	

		btnWeaponCate[selectedWeaponCateIndex].gameObject.SendMessage("OnClick");
	}
	
	/// <summary>
	/// No inventory entry means the weapon is not owned yet, so the buy frame shows the product's
	/// price with the matching currency icon. An owned weapon shows the upgrade frame instead.
	/// </summary>
	public void OnSelectedWeaponItem(UIWeaponItem weaponItem, bool isBeginTween) {
		this._selectedItem = weaponItem;
		
		IReadOnlyInvItem inv = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(this._selectedItem.productItem.itemID);
		if(null == inv) {
			// 구매 프레임
			this.uiBuyFrame.goRoot.SetActive(true);
			this.uiUpgradeFrame.goRoot.SetActive(false);
			
			// 가격표시.
			this.uiBuyFrame.spriteHardCurrency.enabled = GameEnums.eHardCurrency == this._selectedItem.productItem.payType;
			this.uiBuyFrame.spriteSoftCurrency.enabled = GameEnums.eSoftCurrency == this._selectedItem.productItem.payType;
			uiBuyFrame.labelPrice.text = GHelper.TryStringFormat("{0}", this._selectedItem.productItem.price.GetValue());
		}
		else {
			// 강화 프레임
			this.uiBuyFrame.goRoot.SetActive(false);
			this.uiUpgradeFrame.goRoot.SetActive(true);
			
			// Level data for the current level gives the upgrade cost. Without it both currency
			// icons stay off and the price reads Max.
			WeaponLv lv = Singleton<GameMgr>.Instance.dataMgr.GetWeaponLv(inv.itemID, inv.level);
			
			// 강화 화폐.
			this.uiUpgradeFrame.spriteHardCurrency.enabled = null != lv && GameEnums.eHardCurrency == lv.paymentType;
			this.uiUpgradeFrame.spriteSoftCurrency.enabled = null != lv && GameEnums.eSoftCurrency == lv.paymentType;
			
			// 강화 가격.
			uiUpgradeFrame.labelPrice.text = GHelper.TryStringFormat("{0}", "Max");
			if(null != lv && inv.level < Singleton<GameMgr>.Instance.dataMgr.GetWeaponMaxLv(inv.itemID)) {
				uiUpgradeFrame.labelPrice.text = GHelper.TryStringFormat("{0}", lv.upgradePrice.GetValue());
			}
			
			// 장착 여부.
			bool isEquiped = Singleton<GameMgr>.Instance.savedData.IsEquiped(inv.serialKey);
			this.uiUpgradeFrame.labelEquip.enabled = !isEquiped;
			this.uiUpgradeFrame.labelEquiped.enabled = isEquiped;
		}
		
		if(true == isBeginTween) {
			GHelper.BeginUITweener(weaponItem.spriteWeapon.gameObject);
		}
		
		// Stat bars are redrawn for every selection, owned or not.
		this.SettingWeaponStatus();
	}

	/// <summary>
	/// Only records which list item is equipped. A repeat call for the same instance changes
	/// nothing.
	/// </summary>
	public void OnEquipedWeaponItem(UIWeaponItem equipedItem, bool isBeginTween) {
		if(null != _equipedItem && _equipedItem.GetInstanceID() == equipedItem.GetInstanceID()) {
			return;
		}
		this._equipedItem = equipedItem;
	}
	
	/// <summary>
	/// Does nothing when there is no selection, when the selection is already the equipped item, or
	/// when the weapon is not owned. Otherwise it equips through EquipToSlot and flips the equip
	/// labels. It then refreshes both the previously equipped item and the new one, and reselects
	/// to redraw the frame with a tween.
	/// </summary>
	public void OnClickEquip() {
		if(null == _selectedItem) {
			return;
		}
		if(null != _equipedItem && _equipedItem.GetInstanceID() == _selectedItem.GetInstanceID()) {
			return;
		}
		
		IReadOnlyInvItem inv = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(_selectedItem.productItem.itemID);
		if(null == inv) {
			return;
		}
		
		Singleton<GameMgr>.Instance.savedData.EquipToSlot(inv.serialKey);
		uiUpgradeFrame.labelEquip.enabled = false;
		uiUpgradeFrame.labelEquiped.enabled = true;
		
		// UI 갱신.
		if(null != this._equipedItem) {
			this._equipedItem.UpdateInfo();
		}
		this._selectedItem.UpdateInfo();
		
		OnSelectedWeaponItem(this._selectedItem, true);
	}

	/// <summary>
	/// Checks run in order: not already owned, then enough completed-mission stars for reqStar,
	/// then enough of the product's currency. A currency shortage opens a popup whose confirm opens
	/// the shop on the matching currency category.
	/// </summary>
	public void OnClickBuy() {
		if(null == _selectedItem) {
			return;
		}
		
		UIWeaponItem selectedWeaponItem = _selectedItem;
		ProductItem pitem = selectedWeaponItem.productItem;

		IReadOnlyInvItem inv = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(pitem.itemID);
		if(null != inv) {
			// 이미 구매하였음.
			return;
		}
		
		WeaponRangeData weapon = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<WeaponRangeData>(pitem.itemID);
		if(weapon.reqStar > Singleton<GameMgr>.Instance.savedData.CountCompletionMission()) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_NEED_STAR");
			return;
		}

		// 보유 재화를 확인 합니다.
		if(GameEnums.eHardCurrency == pitem.payType && Singleton<GameMgr>.Instance.savedData.hardCurrency < pitem.price.GetValue()) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_NEED_SKULLCOIN");
			main4.commonPopup.onConfirm += () => {
				main4.shopPanel.OpenByCategory(GameEnums.eShopHardCurrency);
			};
		}
		else if(GameEnums.eSoftCurrency == pitem.payType && Singleton<GameMgr>.Instance.savedData.softCurrency < pitem.price.GetValue()) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_NEED_BILL");
			main4.commonPopup.onConfirm += () => {
				main4.shopPanel.OpenByCategory(GameEnums.eShopSoftCurrency);
			};
		}
		else {
			
			// 화폐 차감.
			Action actionChargeAndPurchase = () => {
				bool isCharged = false;
				
				// 화폐 차감.
				if(GameEnums.eSoftCurrency == pitem.payType && Singleton<GameMgr>.Instance.savedData.SubSoftCurrency(pitem.price.GetValue())){
					isCharged = true;
				}
				else if(GameEnums.eHardCurrency == pitem.payType && Singleton<GameMgr>.Instance.savedData.SubHardCurrency(pitem.price.GetValue())){
					isCharged = true;
				}
				
				
				if(isCharged) {
					Singleton<GameMgr>.Instance.gaMgr.LogEvent("EconomyStats",
						GameEnums.eHardCurrency == pitem.payType?"WeaponPurchaseHard":"WeaponPurchaseSoft",
						pitem.itemID.ToString(),
						pitem.price.GetValue());
					
					// 구매.
					IReadOnlyInvItem newInv = Singleton<GameMgr>.Instance.savedData.AddItem(pitem.itemID, 1, 1);
					if(null != newInv) {
						// 장착.
						Singleton<GameMgr>.Instance.savedData.EquipToSlot(newInv.serialKey);
					}
					OnClickEquip();
					
					// 무기 구매 업적 도우미.
					Singleton<GameMgr>.Instance.achieveKeeper.BoughtWeapon (pitem.itemID);
				}
			};
			
			// 화폐를 차감해 사겠습니까?
			if(GameEnums.eHardCurrency == pitem.payType) {
				UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
				main4.commonPopup.Open("POPUP_BUY_CONFIRM");
				main4.commonPopup.onConfirm += actionChargeAndPurchase;
			}
			else {
				actionChargeAndPurchase();
			}
		}
	}
	
	/// <summary>
	/// Upgrades an owned weapon below its max level. It uses the same currency checks and shop
	/// shortcut as buying.
	/// </summary>
	public void OnClickUpgrade() {
		if(null == _selectedItem) {
			return;
		}
		
		UIWeaponItem selectedWeaponItem = _selectedItem;
		ProductItem pitem = selectedWeaponItem.productItem;

		IReadOnlyInvItem inv = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(pitem.itemID);
		if(null == inv) {
			// 구매되지 않았습니다.
			return;
		}
		
		// 최대 레벨 체크.
		int maxLv = Singleton<GameMgr>.Instance.dataMgr.GetWeaponMaxLv(inv.itemID);
		if(inv.level >= maxLv) {
			return;
		}
		
		// lv is read before the upgrade, so it holds the atk of the level being left and the price
		// that gets logged.
		WeaponLv lv = Singleton<GameMgr>.Instance.dataMgr.GetWeaponLv(inv.itemID, inv.level);

		// 보유 재화를 확인 합니다.
		if(null == lv) {
			return;
		}
		if(GameEnums.eHardCurrency == lv.paymentType && Singleton<GameMgr>.Instance.savedData.hardCurrency < lv.upgradePrice.GetValue()) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_NEED_SKULLCOIN");
			main4.commonPopup.onConfirm += () => {
				main4.shopPanel.OpenByCategory(GameEnums.eShopHardCurrency);
			};
			return;
		}
		else if(GameEnums.eSoftCurrency == lv.paymentType && Singleton<GameMgr>.Instance.savedData.softCurrency < lv.upgradePrice.GetValue()) {
			UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
			main4.commonPopup.Open("POPUP_NEED_BILL");
			main4.commonPopup.onConfirm += () => {
				main4.shopPanel.OpenByCategory(GameEnums.eShopSoftCurrency);
			};
			return;
		}
		
		// 강화 처리.
		if(true == Singleton<GameMgr>.Instance.savedData.UpgradeWeapon(inv.itemID)) {
			// UI 갱신.
			_selectedItem.UpdateInfo();
			
			// 강화된 수치 그리기.
			WeaponRangeData product = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<WeaponRangeData>(inv.itemID);
			// The popup shows the per-fire damage gained. With lv.atk 10, currentLv.atk 12 and 3
			// attacks per fire, it reads +6.
			WeaponLv currentLv = Singleton<GameMgr>.Instance.dataMgr.GetWeaponLv(inv.itemID, inv.level);
			int prevDamagePerFire = lv.atk * GHelper.CountATKPerFire(product);
			int curDamagePerFire = currentLv.atk * GHelper.CountATKPerFire(product);
			this.weaponStatusForUI.labelDamageTween.text = GHelper.TryStringFormat("+{0}", Math.Abs(curDamagePerFire - prevDamagePerFire));
			this.weaponStatusForUI.labelDamageTween.gameObject.SetActive(true);
			GHelper.BeginUITweener(this.weaponStatusForUI.labelDamageTween.gameObject);

			OnSelectedWeaponItem(this._selectedItem, true);
			
			Singleton<GameMgr>.Instance.gaMgr.LogEvent("EconomyStats",
				"WeaponUpgrade",
				inv.itemID.ToString(),
				lv.upgradePrice.GetValue());
			
			
			// 무기 강화 점수.
			GameEnums weaponCategory = product.GetPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd);
			if(GameEnums.eUnkown == weaponCategory) {
				weaponCategory = product.GetPropertyByRange(GameEnums.eMeleeBegin, GameEnums.eMeleeEnd);
			}
			if(GameEnums.eUnkown == weaponCategory) {
				weaponCategory = product.GetPropertyByRange(GameEnums.eThrowBegin, GameEnums.eThrowEnd);
			}
			Singleton<GameMgr>.Instance.missionMgr.WriteAboutUpgrade(weaponCategory);
		}
	}

	/// <summary>
	/// Maps a category button index to its slot: 0 primary range, 1 secondary range, 2 primary
	/// melee, 3 throw. Any other index falls back to the primary range slot.
	/// </summary>
	public static GameEnums ConvertToSlot(int index) {
		GameEnums en = GameEnums.eSlotRangePrimary;
		switch(index) {
		case 0 :
			en = GameEnums.eSlotRangePrimary;
			break;
		case 1 :
			en = GameEnums.eSlotRangeSecondary;
			break;
		case 2 :
			en = GameEnums.eSlotMeleePrimary;
			break;
		case 3 :
			en = GameEnums.eSlotThrow;
			break;
		default :
			en = GameEnums.eSlotRangePrimary;
			break;
		}
		
		return en;
	}

	/// <summary>
	/// Finds the button's position by instance ID. A button not in the array leaves the index equal
	/// to btnWeaponCate.Length.
	/// </summary>
	public void SelectWeaponCategory(UIButton thatBtn) {
		int cateIndex = 0;

		for(cateIndex=0; cateIndex < btnWeaponCate.Length; ++cateIndex) {
			if(btnWeaponCate[cateIndex].GetInstanceID() != thatBtn.GetInstanceID()) {
				continue;
			}

			break;
		}

		this.selectedWeaponCateIndex = cateIndex;
	}

	public void SelectWeaponItemByID(int selectItemID) {
		this.selectedItemID = selectItemID;
	}
	
	/// <summary>
	/// Shows the list for the clicked category's slot and hands over any pending weapon ID. The ID
	/// is then cleared, so later category clicks fall back to the equipped or first item.
	/// </summary>
	public void OnClickWeaponCategory(UIButton thatBtn) {
		SelectWeaponCategory(thatBtn);

		GameEnums slotType = ConvertToSlot(this.selectedWeaponCateIndex);
		weaponScrollView.ViewWeaponItems(slotType, selectedItemID);
		selectedItemID = -1;
	}
	
	/// <summary>
	/// An unowned weapon is shown at level 1. Damage is the level's atk times attacks per fire.
	/// Each bar divides the weapon's value by a value from GHelper.GetMinMaxOfRangeWeapon for that
	/// field.
	/// </summary>
	public void SettingWeaponStatus() {
		int itemID = this._selectedItem.productItem.itemID;
		IReadOnlyInvItem inv = Singleton<GameMgr>.Instance.savedData.FindInvItemByID(itemID);
		int itemLv = 1;
		if(null != inv) {
			itemLv = inv.level;
		}
			
		HeroLv heroPropLv = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(Singleton<GameMgr>.Instance.savedData.heroLv);
		HeroLv heroPropLvMax = Singleton<GameMgr>.Instance.dataMgr.GetHeroLv(Singleton<GameMgr>.Instance.dataMgr.conf.heroMaxLevel);
		WeaponRangeData product = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<WeaponRangeData>(itemID);
		WeaponLv currentLv = Singleton<GameMgr>.Instance.dataMgr.GetWeaponLv(itemID, itemLv);

		this.weaponStatusForUI.labelDamage.text = GHelper.TryStringFormat("{0}", currentLv.atk * GHelper.CountATKPerFire(product));
		// Rate of fire is inverted: the looked-up repeat is divided by the weapon's repeat. A
		// lookup of 0.1 and a repeat of 0.2 fill half the bar.
		this.weaponStatusForUI.barROF.value 			= GHelper.GetMinMaxOfRangeWeapon<float>("repeat", false) / product.repeat;
		// Critical adds the hero's current-level critical to the weapon's rate, then divides by
		// the looked-up crtRate plus the max-level hero critical. For example, (10 + 5) / (20 +
		// 10) gives 0.5.
		this.weaponStatusForUI.barCTR.value 			= (float)(product.crtRate + heroPropLv.critical) / (float)(GHelper.GetMinMaxOfRangeWeapon<int>("crtRate", true) + heroPropLvMax.critical);
		this.weaponStatusForUI.barMagazineSize.value 	= (float)product.magAmmo / (float)GHelper.GetMinMaxOfRangeWeapon<int>("magAmmo", true);
		this.weaponStatusForUI.barPenetrationRate.value = (float)product.penRate / (float)GHelper.GetMinMaxOfRangeWeapon<int>("penRate", true);
		this.weaponStatusForUI.barKnockBack.value 		= product.knockBack / GHelper.GetMinMaxOfRangeWeapon<float>("knockBack", true);
		this.weaponStatusForUI.barRange.value 			= product.range / GHelper.GetMinMaxOfRangeWeapon<float>("range", true);
	}


	/// <summary>
	/// With no primary weapon equipped, this still opens the weapon screen on the first category.
	/// The secondary and throw shortcuts below just return in that case.
	/// </summary>
	public void OnClickPrimaryWeapon() {
		UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
		
		string skey = Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot(GameEnums.eSlotRangePrimary);
		if(String.IsNullOrEmpty(skey)) {
			SelectWeaponCategory(this.btnWeaponCate[0]);
			
			main4.goBtnWeapon.SendMessage("OnClick");
			return;
		}
		
		IReadOnlyInvItem inv = Singleton<GameMgr>.Instance.savedData.FindInvItemBySK(skey);
		if(null == inv) {
			return;
		}
		
		// Stores the category and weapon ID, then clicks the main weapon button.
		// SelectCateCoroutine and OnClickWeaponCategory read these stored values.
		SelectWeaponCategory(this.btnWeaponCate[0]);
		SelectWeaponItemByID(inv.itemID);
		
		main4.goBtnWeapon.SendMessage("OnClick");
	}

	public void OnClickSecondaryWeapon() {
		string skey = Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot(GameEnums.eSlotRangeSecondary);
		if(String.IsNullOrEmpty(skey)) {
			return;
		}
		
		IReadOnlyInvItem inv = Singleton<GameMgr>.Instance.savedData.FindInvItemBySK(skey);
		if(null == inv) {
			return;
		}
		
		// Button index 1 matches the secondary range slot in ConvertToSlot.
		SelectWeaponCategory(this.btnWeaponCate[1]);
		SelectWeaponItemByID(inv.itemID);
		
		UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
		main4.goBtnWeapon.SendMessage("OnClick");
	}

	public void OnClickThrowWeapon() {
		string skey = Singleton<GameMgr>.Instance.savedData.GetEquipmentSlot(GameEnums.eSlotThrow);
		if(String.IsNullOrEmpty(skey)) {
			return;
		}
		
		IReadOnlyInvItem inv = Singleton<GameMgr>.Instance.savedData.FindInvItemBySK(skey);
		if(null == inv) {
			return;
		}
		
		// Index 3 is the throw slot. Index 2, the melee category, has no shortcut here.
		SelectWeaponCategory(this.btnWeaponCate[3]);
		SelectWeaponItemByID(inv.itemID);
		
		UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
		main4.goBtnWeapon.SendMessage("OnClick");
	}

	/// <summary>
	/// Jumps to the current stage's recommended weapon when its slot is primary range, secondary
	/// range or throw. A missing stage, missing item data or any other slot type leaves the screen
	/// as it is.
	/// </summary>
	public void OnClickRecommendWeapon() {
		StageProperty sp = Singleton<GameMgr>.Instance.dataMgr.GetStagePropertyByID(Singleton<GameMgr>.Instance.savedData.currentStageID);
		if(null == sp) {
			return;
		}
		
		ItemData weapon = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(sp.recommendWeaponID);
		if(null == weapon) {
			return;
		}
		
		if(weapon.st == GameEnums.eSlotRangePrimary) {
			SelectWeaponCategory(this.btnWeaponCate[0]);
		}
		else if(weapon.st == GameEnums.eSlotRangeSecondary) {
			SelectWeaponCategory(this.btnWeaponCate[1]);
		}
		else if(weapon.st == GameEnums.eSlotThrow) {
			SelectWeaponCategory(this.btnWeaponCate[3]);
		}
		else {
			return;
		}
		
		SelectWeaponItemByID(sp.recommendWeaponID);
		
		UIRootMain4 main4 = GetComponentInParent<UIRootMain4>();
		main4.goBtnWeapon.SendMessage("OnClick");
	}
}
