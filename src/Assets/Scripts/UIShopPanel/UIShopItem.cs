/*
 * Shows one shop product in a grid cell. Ready resolves the item data, picks and fills one icon
 * frame, and sets the bonus and free banners. Promotion packs also run a once-per-second countdown
 * of the promotion's exposure time. When that countdown ends or the promotion data is gone, the
 * cell scales down and hides itself; if it was the shop panel's selected item, the scroll view
 * then selects a neighbour. Clicks are forwarded through onClickShopItem with this item.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UIShopItem : MonoBehaviour
{
	public GameObject[] arGoIcon;
	public GameObject goTweenTarget;
	public UILabel labelName;
	public UILabel labelRemainingTime;
	public GameObject goBonusRate;
	public UILabel labelBonusRate;

	public GameObject goFreeBanner;
	public UILabel labelFree;

	public GameObject goIcon { get; private set; }
	public ProductItem pitem { get; private set; }
	ItemData itemData;
	int gridIndex;

	public void Ready (ProductItem thatPitem, int thatGridIndex)
	{
		gridIndex = thatGridIndex;
		pitem = thatPitem;
		itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(pitem.itemID);

		// pitem and itemData are assigned before OnChangedLang, which sets labels only when both
		// are non-null.
		OnChangedLang ();

		goIcon = null;
		// All frames are hidden first so that only the one chosen below stays active.
		for(int i=0;i<arGoIcon.Length;i++)
		{
			arGoIcon[i].SetActive(false);
		}
		
		if (true == itemData.HasProperty (GameEnums.ePromotionPack)) 
		{
			// The promotion items have not relationship FONT.
			goIcon = GetShopIconFrame (itemData.img);
			
			if(null != goIcon)
			{
				goIcon.SetActive(true);
				
				labelRemainingTime.gameObject.SetActive(true);
				// set remaning time
				StartCoroutine (UpdatePackageLeftTime ());
			}
		}
		else 
		{
			goIcon = GetShopIconFrame ("SpriteIcon");
			if(null != goIcon)
			{
				goIcon.SetActive(true);
				
				UISprite s = goIcon.GetComponent<UISprite>();
				s.type = UIBasicSprite.Type.Simple;
				s.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				
				// Set icon
				s.spriteName = itemData.img;
				// The sprite is first sized to its native pixels, then locked to a height-based
				// aspect ratio and set to 300 high, so its width follows the native proportions.
				s.MakePixelPerfect();
				
				// fixed GUI 102016 modi  icon width size
				s.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				s.height = 300;
				
				labelRemainingTime.gameObject.SetActive(false);
			}
		}

		//BonusRate
		goBonusRate.SetActive(false);
		// A positive sale value appears as a bonus percentage; for example, 20 shows as +20%.
		if(0 < pitem.sale)
		{
			goBonusRate.SetActive(true);
			labelBonusRate.text = GHelper.TryStringFormat("+{0}%", pitem.sale);
		}
		
		//buy type
		goFreeBanner.SetActive(false);
		
		if (pitem.payType == GameEnums.ePromotionAd) 
		{
			goFreeBanner.SetActive(true);
			labelFree.text = Singleton<GameMgr>.Instance.dataMgr.GetLang ("LABEL_STAMINA_PROMOTION");
		}
	}

	public event System.Action<UIShopItem> onClickShopItem = delegate {};

	public void OnClick()
	{
		if (null != onClickShopItem)
		{
			onClickShopItem (this);
		}
	}

	public void OnChangedLang ()
	{
		if (null != pitem && null != itemData) 
		{
			labelName.text = GHelper.TryStringFormat ("{0}", Singleton<GameMgr>.Instance.dataMgr.GetLang (itemData.nk));
			labelFree.text = Singleton<GameMgr>.Instance.dataMgr.GetLang ("LABEL_STAMINA_PROMOTION");
		}
	}

	public GameObject GetShopIconFrame(string strIconFrameName)
	{
		for (int i=0; i<arGoIcon.Length; i++)
		{
			if(arGoIcon[i].name == strIconFrameName)
			{
				return arGoIcon[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Stops when the promotion manager, its cached data or a positive exposure item ID is missing,
	/// or when the left-time text comes back empty, and then hides the cell.
	/// </summary>
	IEnumerator UpdatePackageLeftTime()
	{
		while (true) 
		{
			if(null == Singleton<GameMgr>.Instance.promotionMgr) break;

			if(null == Singleton<GameMgr>.Instance.promotionMgr.cachedSpd) break;

			if(0 >= Singleton<GameMgr>.Instance.promotionMgr.cachedSpd.exposureItemID) break;

			// leftTime
			long leftExposureTime = Singleton<GameMgr>.Instance.promotionMgr.cachedSpd.exposureTime - GHelper.GetUnixTimestampWithUtc ();
			string leftTimeString = UIBuffItem.LeftTimeString(leftExposureTime);

			if(string.IsNullOrEmpty(leftTimeString))
			{
				break;
			}

			labelRemainingTime.text = leftTimeString;

			yield return new WaitForSeconds (1.0f);
		}

		DoHide ();
	}

	public void DoHide ()
	{
		transform.DOScale (0.1f, 0.3f).OnComplete (
			delegate {
				gameObject.SetActive(false);

				UIShopPanel p = GetComponentInParent<UIShopPanel>();

				// Only the item that is currently selected passes the selection on.
				if(null == p.selectedShopItem)
				{
					return;
				}
				// 현재 선택된 것이 나임. 다음것을 선택시키자..
				if(gameObject.GetInstanceID() != p.selectedShopItem.gameObject.GetInstanceID())
				{
					return; 
				}

				// The neighbour is the next cell for index 0 and the previous cell otherwise; for
				// example, index 3 selects 2.
				int neighborIndex = gridIndex == 0 ? gridIndex+1 : gridIndex-1;

				p.StartCoroutine(p.shopScrollView.SelectScrollViewItem(neighborIndex));
			}
		);
	}
}
