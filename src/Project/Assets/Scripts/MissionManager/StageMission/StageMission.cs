/*
 * Base class for per-stage missions, holding the mission data, a status flag set, and the current
 * and goal amounts. Ready stores the data, resets status to eNone and passes the args to
 * SetParams. Subclasses then advance currentAmt and add eComplete in their OnWrite methods.
 */
using UnityEngine;

public abstract class StageMission
{
    public MissionData missionData
    {
		get; private set;
    }

    public int status
    {
		get; private set;
    }

	public int currentAmt
	{
		get; protected set;
	}

	public int goalAmt
	{
		get; protected set;
	}

    public void Ready( MissionData thatMissionData )
    {
        this.missionData = thatMissionData;
        this.status = (int)MissionStatus.eNone;

        // SetParams runs last, so subclasses can rely on missionData already being set.
        SetParams( thatMissionData.args );
    }

    public void IncludeStatus(MissionStatus flag)
    {
        this.status = this.status.Inc( flag );
    }

    public void RemoveStatus(MissionStatus flag)
    {
		this.status = this.status.Rem( flag );
    }

    protected StageMission()
    {
    }
    
    protected abstract void SetParams(params string[] param);
}
