/*
 * Stage mission that is already complete and paid from construction, and takes no parameters.
 */
using UnityEngine;

public class MissionDummy : StageMission
{
    MissionDummy()
    {
        this.IncludeStatus( MissionStatus.eComplete | MissionStatus.ePaid );
    }

    protected override void SetParams(params string[] param)
    {
    }
}
