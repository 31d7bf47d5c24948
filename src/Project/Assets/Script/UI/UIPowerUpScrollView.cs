/*
 * Rebuilds the grid of power-up cells for one category range and wires each cell's click to the
 * parent UIPowerUpPanel1. One frame later it clicks the middle cell, so a non-empty list opens
 * with a selection.
 */
using UnityEngine;
using System.Collections;

public class UIPowerUpScrollView : MonoBehaviour
{
    public GameObject prefabPowerUpItem;
    public UIGrid grid;
    
    public void ViewPowerUpItems(GameEnums cateBegin, GameEnums cateEnd)
    {
        if ( null == Singleton<GameMgr>.Instance.dataMgr ) {
            return;
        }
        
        foreach ( Transform item in grid.transform ) {
            // Destroy takes effect only at the end of the frame, so old cells are deactivated
            // first to hide them immediately.
            item.gameObject.SetActive(false);
            Destroy(item.gameObject);
        }
        
        UIPowerUpPanel1 powerUpPanel = GetComponentInParent<UIPowerUpPanel1>();
        
        Singleton<GameMgr>.Instance.dataMgr.ForEachItemPack(delegate(ItemData itemData) {
            // Items without a property in the range are skipped, so an empty range leaves the grid
            // empty.
            if ( false == itemData.HasPropertyByRange(cateBegin, cateEnd) ) {
                return;
            }
            GameObject goPowerUpItem = Instantiate(prefabPowerUpItem, Vector3.zero, Quaternion.identity);
            goPowerUpItem.transform.SetParent(grid.transform);
            goPowerUpItem.transform.localScale = Vector3.one;
            UIPowerUpItem itemClass = goPowerUpItem.GetComponent<UIPowerUpItem>();
            itemClass.Ready(itemData);
            itemClass.onClickPowerUpItem += powerUpPanel.OnClickPowerUpItem;
        });
        grid.Reposition();
        
        StartCoroutine(this.SelectCoroutine());
    }
    
    public IEnumerator SelectCoroutine()
    {
        // Waiting a frame lets destroyed cells leave the hierarchy, so childCount and GetChild see
        // only the new cells.
        yield return null;
        if ( 0 >= grid.transform.childCount ) {
            yield break;
        }
        // The middle index is floor(count / 2). For example, 5 cells pick index 2, and 4 cells
        // also pick index 2.
        int childIndex = Mathf.FloorToInt(grid.transform.childCount * 0.5f);
        Transform middleChild = grid.transform.GetChild(childIndex);
        if ( null != middleChild ) {
            middleChild.gameObject.SendMessage("OnClick");
        }
    }
}
