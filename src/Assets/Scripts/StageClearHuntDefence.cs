/*
 * Two stage-clear rules are driven by zombie-kill events. In the timed hunt, the player must reach
 * a kill count before the hero's survival clock advances by a set number of seconds. In the
 * defence, the stage succeeds as soon as enough kills are counted. Both rules read their targets
 * from the stage's clearArgs in Strategize and feed kills through Count. They report each change
 * to the stage manager with OnChangedClearProgress and clamp the remaining kills for
 * GetStageClearProgress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using fastJSON;

/// <summary>
/// Timed kill target: success when killedCount reaches reqKillCount, failure if the time limit runs
/// out first.
/// </summary>
public class StageClearHunt : StageClear
{
    public int            reqKillCount   { get; private set; }
    public int            killedCount    { get; private set; }
    public float          beginLimitTime{ get; private set; }
    public float          reqLimitTime   { get; private set; }
    public int            remainingTime  { get; private set; }

    protected HeroPropertyCache _hpc;
    
    public override void Strategize(StageMgr thatStageMgr)
    {
        base.Strategize(thatStageMgr);

        int tReqKillCount = 0;
        // clearArgs[0] is the required kill count; a value that does not parse leaves 0, which
        // lets the hunt succeed on its first checked frame.
        int.TryParse(stageMgr.pty.clearArgs[0], out tReqKillCount);
        reqKillCount = tReqKillCount;

        float tReqLimitTime = 0;
        // clearArgs[1] is the time limit in seconds, parsed with the invariant culture so a
        // decimal point reads the same under every device locale.
        float.TryParse(stageMgr.pty.clearArgs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tReqLimitTime);
        reqLimitTime = tReqLimitTime;

        // The timer runs as a coroutine hosted on the stage manager.
        stageMgr.StartCoroutine(WaitForLimitTime());
    }

    public override void Count(StageClearArg thatArgs)
    {
        switch (thatArgs.e)
        {
            case StageClearArg.EventEnums.eKilledZombie:
                CountKilledZombie(thatArgs as ArgsByKilledZombie);
                break;
        }
        

    }

    IEnumerator WaitForLimitTime()
    {
        yield return stageMgr.StartCoroutine(Singleton<GameMgr>.Instance.WaitForHeroToFind());
        _hpc = Singleton<GameMgr>.Instance.heroPropertyCache;
        // Elapsed time is the hero's survivalTime counted from this baseline, not real time, so
        // the limit advances only as that counter does.
        beginLimitTime = _hpc.beh.survivalTime;
        remainingTime = 0;
        
        // The do-while runs at least one frame even with a zero limit, so the kill check always
        // gets one chance inside the loop.
        do
        {
            yield return null; 
            
            if(reqKillCount <= killedCount){
                state = StageState.eSuccess;
                break;
            }
            
            // Whole seconds left, rounded up: a 60 s limit with 12.3 s elapsed gives ceil(47.7) =
            // 48, and progress is pushed only when this number changes.
            int currentRemainingTime = Mathf.CeilToInt(reqLimitTime - (_hpc.beh.survivalTime - beginLimitTime));
            
            if(remainingTime != currentRemainingTime){
                remainingTime = currentRemainingTime;
                stageMgr.OnChangedClearProgress();
            }
        }
        while (reqLimitTime > (_hpc.beh.survivalTime - beginLimitTime));
        
        stageMgr.OnChangedClearProgress();
        
        // A kill landing on the final frame, after the in-loop check, still turns the timeout into
        // a success here.
        if(state != StageState.eSuccess){
            if(reqKillCount <= killedCount){
                state = StageState.eSuccess;                
            }else{
                state = StageState.eFail;
            }
        }
    }

    void CountKilledZombie(ArgsByKilledZombie args)
    {
        if(null == args){
            return;
        }
        
        if(GameEnums.eZombieRobber == args.killedZombieType){
            return; // 죽인 게 강도좀비면 카운트 하지 않는다.
        }
        
        // One event can carry several kills, so the count advances by killedZombieCount rather
        // than by one.
        killedCount += args.killedZombieCount;
        
        stageMgr.OnChangedClearProgress();
    }

    public override string GetStageClearProgress()
    {
        // Remaining kills are clamped at zero, so overshooting the target (30 required, 33 killed)
        // shows 0 instead of -3.
        return GHelper.TryStringFormat(_progressFormat, remainingTime, (0 <= reqKillCount-killedCount)?reqKillCount - killedCount:0);
    }

}

public class StageClearDefence : StageClear
{
    protected int       _reqKillCount;
    protected int       _killedCount;
    
    public override void Strategize(StageMgr thatStageMgr)
    {
        base.Strategize(thatStageMgr);

        // A non-numeric clearArgs[0] leaves 0 required kills.
        int.TryParse(stageMgr.pty.clearArgs[0], out _reqKillCount);
        
        // The content text is filled with the required kill count once here, while the progress
        // text is formatted on each request.
        _contentFormat = GHelper.TryStringFormat(_contentFormat, _reqKillCount);        
    }
    
    public override void Count(StageClearArg thatArgs)
    {
        switch (thatArgs.e)
        {
        case StageClearArg.EventEnums.eKilledZombie:
            CountKilledZombie(thatArgs as ArgsByKilledZombie);
            break;
        }
    }
    
    void CountKilledZombie(ArgsByKilledZombie args)
    {
        if(null == args){
            return;
        }
        
        if(GameEnums.eZombieRobber == args.killedZombieType){
            return; // 죽인 게 강도좀비면 카운트 하지 않는다.
        }
        
        _killedCount += args.killedZombieCount;
        
        stageMgr.OnChangedClearProgress();
        
        //////////////////////////////////////////////////////////////////////////2020.04.01  마지막에 낙하시킨 폭발물이 있으면, 처치 숫자가 채워진 후 다른 틱보다 먼저, 죽인 좀비의 근처 좀비들이 모두 쓰러지는 현상.
        if(_reqKillCount <= _killedCount){
            // Defence has no timer, so this check inside the kill event is the only place the
            // stage becomes a success.
            state = StageState.eSuccess;
        }
    }
    
    
    public override string GetStageClearProgress()
    {
        return GHelper.TryStringFormat(_progressFormat, (0 <= (_reqKillCount-_killedCount))?(_reqKillCount - _killedCount):0 );
    }
}
