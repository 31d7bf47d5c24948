/*
 * Keeps a row of boost icons in step with the hero's buff list. Ready adds the buffs that already
 * exist, and new ones arrive through the list's onAdded event. Each item removes itself through
 * RemoveBuff when its buff ends. Icons are keyed by buff type, so at most one icon per type is
 * shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBoostScrollViewInPlay : MonoBehaviour {
	
	public GameObject	boostItem;
	public UIGrid		grid;
	
	Dictionary<HeroBuffTypes, UIBoostItemInPlay> buffDic = new Dictionary<HeroBuffTypes, UIBoostItemInPlay>();
	
	public void Ready(HeroPropertyCache hpc) {
		hpc.heroBuff.ForEach((Buff buff)=>{
			TryAddBuffItem(buff);
		});
		
		hpc.heroBuff.onAdded += OnAddedBuff;
		this.grid.Reposition();
		this.GetComponent<UIScrollView>().ResetPosition();
	}
	
	public void OnAddedBuff(Buff buff) {
		if(TryAddBuffItem(buff)) {
			this.grid.Reposition();
			this.GetComponent<UIScrollView>().ResetPosition();
		}
	}
	
	bool TryAddBuffItem(Buff buff) {
		UIBoostItemInPlay target = null;
		// A buff whose type already has an icon re-readies that icon instead of adding a new one.
		// It returns false so callers skip the grid reposition.
		if(buffDic.TryGetValue(buff.e, out target)) {
			// 교체.
			target.Ready(buff, this);
			return false;
		}
		
		if(buff.e == HeroBuffTypes.eExHP || 
		   buff.e == HeroBuffTypes.eGear ||
		   buff.e == HeroBuffTypes.eExMagazine ||
		   buff.e == HeroBuffTypes.ePowerSkull) {
			// The new item is placed at the current child count times the cell width before the
			// grid repositions. For example, with two icons already present it goes to 2 *
			// cellWidth.
			int orderView = this.grid.transform.childCount;
			
			GameObject go = Instantiate(this.boostItem, Vector3.zero, Quaternion.identity);
			go.transform.SetParent(this.grid.transform);
			go.transform.localPosition = new Vector3(orderView * this.grid.cellWidth, 0.0f, 0.0f);
			go.transform.localScale = Vector3.one;
			
			target = go.GetComponent<UIBoostItemInPlay>();
			target.Ready(buff, this);
			
			buffDic.Add(buff.e, target);
			return true;
		}
		
		return false;
	}
	
	public void RemoveBuff(UIBoostItemInPlay boostItem) {
		if(buffDic.ContainsKey(boostItem.buff.e)) {
			buffDic.Remove(boostItem.buff.e);
			this.grid.RemoveChild(boostItem.transform);
			this.grid.Reposition();
			
			// The item is deactivated first because Destroy only takes effect at the end of the
			// frame.
			boostItem.gameObject.SetActive(false);
			Destroy(boostItem.gameObject);
		}
	}
}
