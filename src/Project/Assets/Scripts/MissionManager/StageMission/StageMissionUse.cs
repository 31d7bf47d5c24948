/*
 * Stage mission that counts uses of one boost type, or of any boost when the target is eBoostAny,
 * until the goal is reached.
 */
using UnityEngine;

public class StageMissionUse : StageMission
{
    GameEnums what = GameEnums.None;

    public StageMissionUse()
    {
    }

    protected override void SetParams(params string[] param)
    {
        what = GameEnumUtil.StringToEnum(param[0]);
        this.goalAmt = int.Parse(param[1]);
    }

	public void OnWrite(GameEnums useType)
    {
        if (GameEnums.eBoostAny != what && what != useType)
        {
            return;
        }

        // With the wildcard, the used type must still lie strictly inside the boost range.
        if (GameEnums.eBoostAny == what && (useType <= GameEnums.eBoostBegin || GameEnums.eBoostEnd <= useType))
        {
            return;
        }

        ++this.currentAmt;
        
        if (this.goalAmt <= this.currentAmt)
        {
            IncludeStatus( MissionStatus.eComplete );
        }
    }
}
