using UnityEngine;


/// <summary>
/// Base for achievements. Subclasses parse their own args and decide when the goal is met.
/// SetAchieverData must run before SetComplete or TryReport, because both read
/// cachedData.achieverID.
/// </summary>
public abstract class Achiever
{
    // Setter PRIVATE.
    public GameEnums achieverType { get; private set; }
    public AchieverData cachedData { get; private set; } 

    //== Overrided function ===================
    public abstract void SetAchieverArgs(string thatArgs);
    public abstract void TryCompleteWithCheck();

    //== For Achiever ===================
    public void SetAchieverType(GameEnums thatAchieverType)
    {
        this.achieverType = thatAchieverType;
    }

    // 호출된 AchieverData가 Manager를 통해서 직접 매핑해 준다..
    //  그 Manager에서 직접 넣는 것을 보장한다고 판단함.
    public void SetAchieverData(AchieverData thatAchieverData)
    {
        this.cachedData = thatAchieverData;
    }

    public void SetComplete()
    {
        // Marks the achievement completed in saved data. The subclasses' Achieve methods check
        // this state and stop handling further events.
        Singleton<GameMgr>.Instance.savedData.CompleteAchievement(this.cachedData.achieverID);
    }

    public void TryReport()
    {
        // Saved data is only finished when the report callback returns success. A failed report
        // leaves the entry completed but not finished.
        Singleton<GameMgr>.Instance.gameSigner.ReportProgress(this.cachedData.achieverID, 100.0f, (bool success)=>{
            if(success)
            {
                Singleton<GameMgr>.Instance.savedData.FinishAchievement(this.cachedData.achieverID);
            }
        });
    }
                                 
}

// 좀비 몇종이상 해치우기
// 몇개 이상 해치우기
public class AchieverKilledZombie : Achiever
{
    GameEnums targetZombieType;
    long targetValue;

    public override void SetAchieverArgs(string args)
    {
        // 좀비 종류, 만큼
        string[] lrVals = args.Split(GCVs.SEP_COMMA_SPACE_DOT, System.StringSplitOptions.RemoveEmptyEntries);
        // Args must split into at least two entries, the type name and then the amount. An unknown
        // type name becomes eUnkown.
        this.targetZombieType = GameEnumUtil.StringToEnum(lrVals[0]);

        // A non-numeric amount leaves targetValue at 0.
        long.TryParse(lrVals[1], out this.targetValue);
    }

    public override void TryCompleteWithCheck()
    {
        // Completes once curValue reaches the target. For example, a target of 100 with curValue
        // 100 completes.
        if(this.targetValue > this.cachedData.curValue)
            return;

        SetComplete();
        TryReport();
    }

    //== For Achiever ===================
    public void Achieve(GameEnums zombieType, int killedAmt)
    {
        // Complete 상태에서 요청이 온 작업은 서버 전송 후 DB에서 제거 = 완료후 보상 받기.
        if(this.cachedData.HasState(AchieverStatus.eCompleted))
            return;

        // eZombieAny matches every zombie type. Any other target must match exactly.
        if (targetZombieType != GameEnums.eZombieAny && targetZombieType != zombieType)
            return;

        // The increment comes before the check so this kill counts toward completion.
        Singleton<GameMgr>.Instance.savedData.IncrementAchievement(this.cachedData.achieverID, killedAmt);

        TryCompleteWithCheck();
    }
}


// 본작 몇스테이지 이상 클리어
public class AchieverClearedEpisode : Achiever
{
    int clearedEpisodeID;

    public override void SetAchieverArgs(string args)
    {
        int.TryParse(args, out this.clearedEpisodeID);
    }

    public override void TryCompleteWithCheck()
    {
        var stagePropertyList = Singleton<GameMgr>.Instance.dataMgr.GetStagesByEpisodeID(this.clearedEpisodeID);
        // Every stage of the episode needs at least one success. A stage with no ACL counts as not
        // cleared. An empty stage list completes at once.
        for(int i = 0; i < stagePropertyList.Count; ++i)
        {
            var acl = Singleton<GameMgr>.Instance.savedData.GetStageACL(stagePropertyList[i].stageID);
            if(null == acl || 0 >= acl.successCount)
                return;
        }

        SetComplete();
        TryReport();
    }
    //== For Achiever ===================
    public void Achieve(int episodeID, int clearedStageID)
    {
        // Complete 상태에서 요청이 온 작업은 서버 전송 후 DB에서 제거 = 완료후 보상 받기.
        if(this.cachedData.HasState(AchieverStatus.eCompleted))
            return;

        // Events from other episodes are ignored.
        if(this.clearedEpisodeID != episodeID)
            return;

        TryCompleteWithCheck();
    }

}


// 미션 몇개 이상 달성.
public class AchieverAcquiredStar : Achiever
{
    int missionStar;

    public override void SetAchieverArgs(string args)
    {
        int.TryParse(args, out this.missionStar);
    }

    public override void TryCompleteWithCheck()
    {
        // The goal is met when the saved completed-mission count is at least missionStar.
        if(this.missionStar > Singleton<GameMgr>.Instance.savedData.CountCompletionMission())
            return;

        SetComplete();
        TryReport();
    }

    //== For Achiever ===================
    public void Achieve(int amt)
    {
        // Complete 상태에서 요청이 온 작업은 서버 전송 후 DB에서 제거 = 완료후 보상 받기.
        if(this.cachedData.HasState(AchieverStatus.eCompleted))
            return;
            
        TryCompleteWithCheck();
    }
}


// 총 몇종 모으기
public partial class AchieverGunCollector : Achiever
{
    int haveCount;


    public override void SetAchieverArgs(string args)
    {
        int.TryParse(args, out this.haveCount);

        // -1 means collect every item returned for the eGunBegin to eGunEnd range.
        if(-1 == this.haveCount)
        {
            var weaponList = Singleton<GameMgr>.Instance.dataMgr.GetItemDataWithPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd);
            this.haveCount = weaponList.Count;
        }
    }

    //== For Achiever ===================
    public void Achieve(int weaponID)
    {
        // Complete 상태에서 요청이 온 작업은 서버 전송 후 DB에서 제거 = 완료후 보상 받기.
        if(this.cachedData.HasState(AchieverStatus.eCompleted))
            return;

        TryCompleteWithCheck();
    }
}


// 무기 종류별 몇종 모으기.
public partial class AchieverGunCateCollector : Achiever
{
    GameEnums weaponType;
    int weaponCount;

    public override void SetAchieverArgs(string args)
    {
        // String 으로 일차 건너뜀.
        this.weaponType = GameEnumUtil.StringToEnum(args.Trim());

        // The target is the total number of items that carry this property.
        var itemIDList = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByProperty(this.weaponType);
        this.weaponCount = itemIDList.Count;
    }

    //== For Achiever ===================
    public void Achieve(int weaponID)
    {
        // Complete 상태에서 요청이 온 작업은 서버 전송 후 DB에서 제거 = 완료후 보상 받기.
        if(this.cachedData.HasState(AchieverStatus.eCompleted))
            return;

        var itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(weaponID);
        // Unknown weapon IDs are ignored.
        if(null == itemData)
            return;


        if(!itemData.HasProperty(this.weaponType))
            return;

        TryCompleteWithCheck();
    }
}
