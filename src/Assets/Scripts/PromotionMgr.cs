/*
 * Picks one promotion pack to show at a time and saves it in SavedPromotionData as an item ID plus
 * an expiry timestamp. Ready loads or creates that record. UpdatePromotionPack draws a random
 * eligible pack for a stage once the current one has expired. TryViewPackageName and
 * IsViewPromotionPackage report the pack only while it has not expired. BoughtPromotionPackage
 * expires it and records the purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PromotionMgr : MonoBehaviour {
    public SavedPromotionData cachedSpd { get; private set; }
    public PromotionPack cachedPromotionPack { get; private set; }

    public void Ready() {
        cachedSpd = Singleton<GameMgr>.Instance.savedData.GetSavedPromotionData();
        if(null == cachedSpd) {
            cachedSpd = new SavedPromotionData();
            // An ID of -1 means nothing is shown. Both Ready and UpdatePromotionPack treat an ID
            // of zero or less as no pack.
            cachedSpd.exposureItemID = -1;
            cachedSpd.exposureTime = 0;
            Singleton<GameMgr>.Instance.savedData.SetSavedPromotionData(cachedSpd);
        }

        if (0 < cachedSpd.exposureItemID) {
            cachedPromotionPack = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<PromotionPack>(cachedSpd.exposureItemID);
        }
    }

    //할당해 줄 때. 프로모션 팩 유사한 것 중에 
    //이미 구매한 적이 있는 것으로 ( 구매한 리스트 보유 )
    //패키지 노출 시간이 지났으면 ( 시간 보유 )
    public void UpdatePromotionPack(int thatStageID) {
        //현재시간
        long currentTime = GHelper.GetUnixTimestampWithUtc();
        PromotionPack curPromotionPack = null;
        if (null != cachedSpd && 0 < cachedSpd.exposureItemID) {
            curPromotionPack = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<PromotionPack>(cachedSpd.exposureItemID);
            // A pack that has not expired is kept, and no new draw happens.
            if(currentTime < cachedSpd.exposureTime) {
                return;
            }
        }

        //--------------------------------------------------------------------------------------//
        // 저장된 패키지 검사 완료.. 할당 시작.
        //--------------------------------------------------------------------------------------//
        List<PromotionPack> promotionPackList = null;
        // A pack is eligible when the stage is within its min and max, both inclusive. It must
        // also never have been bought. If it has the same grade as the current pack, it must also
        // wait until the saved expiry plus its own exposurePeriod; an expiry of 1000 with a period
        // of 500 blocks it until 1500.
        Singleton<GameMgr>.Instance.dataMgr.ForeachPromotionPack((PromotionPack innerPromotionPack)=>{
            //스테이지 체크.
            if (thatStageID < innerPromotionPack.minStageID) {
                return;
            }
            if (thatStageID > innerPromotionPack.maxStageID) {
                return;
            }

            if (null != cachedSpd) {
				//구매 히스토리 이미 구매했던 같은 아이템인가?
                for (int i = 0; i < cachedSpd.purcharseList.Count; ++i) {
                    if (innerPromotionPack.id != cachedSpd.purcharseList[i]) {
                        continue;
                    }
                    return;
                }
				//구매 히스토리 등급이 갯수.
                if (null != curPromotionPack && curPromotionPack.grade == innerPromotionPack.grade) {
                    long baseExposurePack = cachedSpd.exposureTime + innerPromotionPack.exposurePeriod;
                    if (currentTime < baseExposurePack) {
                        return;
                    }
                }
            }

            //drawable...
            if (null == promotionPackList) {
                promotionPackList = new List<PromotionPack>();
            }
            promotionPackList.Add(innerPromotionPack);
        });

        //여기까지 오면 DRAWABLE CHECK 끝!!!!
        if (null == promotionPackList || 0 >= promotionPackList.Count) {
            // When nothing is eligible, the expired selection stays saved, and the view methods
            // report nothing.
            return;
        }

        // MT19937.Range(0, Count) is used directly as an index, so it must return a value below
        // Count.
        cachedPromotionPack = promotionPackList[MT19937.Range(0, promotionPackList.Count)];
        cachedSpd.exposureItemID = cachedPromotionPack.id;
        // exposureTime holds an expiry time: now plus the pack's own exposure length.
        cachedSpd.exposureTime = cachedPromotionPack.exposureTime + currentTime;
        Singleton<GameMgr>.Instance.savedData.SetSavedPromotionData(cachedSpd);
        // Sets a temporary alarm flag so the UI can show that a new pack is available.
        Singleton<GameMgr>.Instance.savedData.IncTempStatus(TempStatus.eTempHasAlarmPromotionPack);
    }

    /// <summary>
    /// Returns the pack's image name, or empty when there is no record, the pack has expired or no
    /// pack is loaded.
    /// </summary>
    public string TryViewPackageName() {
        if (null == cachedSpd) {
            return string.Empty;
        }

        if(cachedSpd.exposureTime < GHelper.GetUnixTimestampWithUtc()) {
            return string.Empty;
        }

        if (null == cachedPromotionPack) {
            return string.Empty;
        }

        return cachedPromotionPack.img;
    }

    public bool IsViewPromotionPackage(int itemID) {
        if(null == cachedSpd) {
            return false;
        }

        if (cachedSpd.exposureItemID != itemID) {
            return false;
        }

        if (cachedSpd.exposureTime < GHelper.GetUnixTimestampWithUtc()) {
            return false;
        }
        return true;
    }

    public void BoughtPromotionPackage(int itemID) {
        if (null == cachedSpd) {
            return;
        }
        if (cachedSpd.exposureItemID != itemID) {
            return;
        }

        // Setting the expiry one second in the past ends the display at once and lets the next
        // UpdatePromotionPack draw again. The purchase list keeps this pack out of all later
        // draws.
        cachedSpd.exposureTime = GHelper.GetUnixTimestampWithUtc() - 1;
        cachedSpd.purcharseList.Add(itemID);
        Singleton<GameMgr>.Instance.savedData.SetSavedPromotionData(cachedSpd);
    }
}
