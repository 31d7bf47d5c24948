/*
 * Fills the weapon list grid for one slot type and then selects an item. ViewWeaponItems destroys
 * the old entries and creates one item per weapon-shop product whose item data matches the slot.
 * It hooks each item's selection and equip events to the parent UIWeaponPanel, and a coroutine
 * then picks which item to click.
 */
using UnityEngine;
using System.Collections;

public class UIWeaponScrollView : MonoBehaviour {
	
	public GameObject	prefabUIWeaponItem;
	public UIGrid		grid;
	
	public void ViewWeaponItems(GameEnums thatSlotType, int selectedItemID) {
		if(null == Singleton<GameMgr>.Instance.dataMgr) {
			return;
		}
		
		UIWeaponPanel weaponPanel = GetComponentInParent<UIWeaponPanel>();
		
		// 뷰 초기화.
		foreach(Transform tr in grid.transform) {
			// Each entry is deactivated before Destroy because destruction is deferred to the end
			// of the frame.
			tr.gameObject.SetActive(false);
			GameObject.Destroy(tr.gameObject);
		}
		
		foreach(ProductItem pitem in Singleton<GameMgr>.Instance.dataMgr.products) {
			if(GameEnums.eShopWeapon != pitem.placeType) {
				continue;
			}
			
			ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(pitem.itemID);
			
			if(thatSlotType != itemData.st) {
				continue;
			}
			
			// 아이템을 생성 뿌림.
			GameObject go = Instantiate(prefabUIWeaponItem, Vector3.zero, Quaternion.identity);
			go.transform.SetParent(grid.transform);
			go.transform.localScale = Vector3.one;
			
			UIWeaponItem weaponItem = go.GetComponent<UIWeaponItem>();
			weaponItem.onSelected 		+= weaponPanel.OnSelectedWeaponItem;
			weaponItem.onEquiped 		+= weaponPanel.OnEquipedWeaponItem;
			weaponItem.Ready(pitem);
		}
		
		grid.Reposition();
		StartCoroutine(TaskSelectWeaponItem(selectedItemID));
	}

	private IEnumerator TaskSelectWeaponItem(int selectedItemID) {
		// Waits a frame so the destroyed entries are gone and the new items are ready before
		// searching.
		yield return null;

		// A positive ID clicks the matching item, and nothing is selected if none matches.
		// Otherwise the item showing the equipped marker is clicked, falling back to the first
		// grid child.
		if(0 < selectedItemID) {
			foreach(UIWeaponItem weaponItem in this.grid.GetComponentsInChildren<UIWeaponItem>(true)) {
				if(weaponItem.productItem.itemID != selectedItemID) {
					continue;
				}
				
				weaponItem.gameObject.SendMessage("OnClick");
				break;
			}
		}
		else {
			// 장착된 아이템을 찾아서 선택되게 한다.
			foreach(UIWeaponItem weaponItem in this.grid.GetComponentsInChildren<UIWeaponItem>(true)) {
				if(false == weaponItem.spriteEquiped.gameObject.activeSelf) {
					continue;
				}

				weaponItem.gameObject.SendMessage("OnClick");
				yield break;
			}
			
			// 첫번째 아이템을 선착으로 선택되게 한다.
			Transform firstTransform = 0 < this.grid.transform.childCount ? this.grid.transform.GetChild(0) : null;
			if(null != firstTransform) {
				firstTransform.gameObject.SendMessage("OnClick");
			}
		}
	}
}
