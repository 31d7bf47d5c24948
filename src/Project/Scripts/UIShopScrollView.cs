/*
 * Rebuilds the shop list for one category. It destroys the old grid children, then creates one
 * prefab per product, in data order, whose placeType matches and that passes the visibility
 * filter. Items are laid out in a row by cellWidth and wired to the parent UIShopPanel. One frame
 * later the first item is clicked so the panel has a selection; after another frame the scroll
 * view is clamped to its bounds.
 */
using UnityEngine;
using System.Collections;

public class UIShopScrollView : MonoBehaviour {
    public GameObject prefabShopItem;
    public UIGrid grid;
      
    public void ViewShopScrollView(GameEnums cate) {
        foreach (Transform child in grid.transform) {
            // Destroy takes effect at the end of the frame, so deactivating hides old items
            // immediately. The one-frame wait in SelectScrollViewItem lets them be gone before
            // index 0 is looked up.
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

        UIShopPanel panel = GetComponentInParent<UIShopPanel>();
        int shown = 0;
        for (int i = 0; i < Singleton<GameMgr>.Instance.dataMgr.products.Count; ++i) {
            ProductItem pitem = Singleton<GameMgr>.Instance.dataMgr.products[i];
                        
            if (cate != pitem.placeType) { continue; }
            if (false == IsViewProductItem(pitem) ) { continue; }
            
            GameObject go = Instantiate(prefabShopItem, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(grid.transform);
            go.transform.localScale = Vector3.one;
            // shown counts only accepted products, so filtering leaves no gaps. For example, with
            // cellWidth 200 the third shown item sits at x=400.
            go.transform.localPosition = new Vector3(grid.cellWidth * shown, 0, 0);

            UIShopItem shopItem = go.GetComponent<UIShopItem>();
            shopItem.Ready(pitem, shown);
            shopItem.onClickShopItem += panel.OnClickShopItem;

            ++shown;
        }
        
        StartCoroutine(SelectScrollViewItem(0));
    }
    
    public IEnumerator SelectScrollViewItem(int index) {
        yield return null;

        Transform child = (index >= 0 && index < grid.transform.childCount) ? grid.transform.GetChild(index) : null;
        if (null != child) {
            child.gameObject.SendMessage("OnClick");
        }
        yield return null;

		GetComponent<UIScrollView>().RestrictWithinBounds(false, true, false);
    }
    
    /// <summary>
    /// Only recommend-tab products are filtered. Missing item data hides a product, and promotion
    /// packs appear only when promotionMgr allows them.
    /// </summary>
    bool IsViewProductItem(ProductItem pitem) {
        if (GameEnums.eShopRecommend == pitem.placeType) {
            ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(pitem.itemID);
            if (null == itemData) { return false; }
            
            if (itemData.HasProperty(GameEnums.ePromotionPack)) {
                if (Singleton<GameMgr>.Instance.promotionMgr.IsViewPromotionPackage(pitem.itemID) == false) {
                    return false;
                }
            }   
        }

        return true;
    }
}
