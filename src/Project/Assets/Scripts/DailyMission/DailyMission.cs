/*
 * Base class for daily missions. It pairs the static mission data with the player's saved progress
 * record, caches the reward ID and quantity from that record, and then lets a subclass read its
 * own parameters in ReadyParams. Subclasses update cachedSDM in their OnWrite methods. Callers
 * raise onComplete and onPaid through OnComplete and OnPaid, which pass this mission's ID.
 */
using UnityEngine;

public class DailyMission
{
    public MissionDailyData missionDailyData
    {
        get; private set;
    }

    public SavedDailyMission cachedSDM
    {
        get; private set;
    }

    public int cachedRewardID
    {
        get; private set;
    }

    public int cachedRewardQty
    {
        get; private set;
    }

    public event System.Action<int> onComplete = delegate (int missionId) { };

    public void OnComplete()
    {
        if (null != onComplete)
        {
            onComplete( missionDailyData.missionID );
        }
    }

    public event System.Action<int> onPaid = delegate (int missionId) { };

    public void OnPaid()
    {
        if (null != onPaid)
        {
            onPaid( missionDailyData.missionID );
        }
    }

    public void Ready(MissionDailyData thatMdd, SavedDailyMission thatSdm)
    {
        missionDailyData = thatMdd;
        cachedSDM = thatSdm;
        
        // The rewards are read before ReadyParams, and both depend on cachedSDM being set just
        // above.
        cachedRewardID = GetPropertiesInt( CRC32B.Checksum( "REWARD_ID" ) );
        cachedRewardQty = GetPropertiesInt( CRC32B.Checksum( "REWARD_QTY" ) );

        ReadyParams();
    }

    /// <summary>
    /// Returns -1 when there is no saved record, and 0 (through int.TryParse) when the stored text
    /// is not an integer.
    /// </summary>
    public int GetPropertiesInt(int checksum)
    {
        int value = -1;

        if (null == cachedSDM) return value;

        int.TryParse(cachedSDM.properties[checksum], out value);

        return value;
    }

    public virtual void ReadyParams()
    {
        
    }

    /// <summary>
    /// The default text fills the language string with all of the raw args.
    /// </summary>
    public virtual string GetContent()
    {
        string content = Singleton<GameMgr>.Instance.dataMgr.GetLang( missionDailyData.nameKey );
        content = GHelper.TryStringFormat( content, missionDailyData.args );

        return content;
    }

    //문자열로 Index에 기입해둔 게임 상태
	public static GameEnums GetTargetGameEnum(string[] args, int index)
	{
		return GameEnumUtil.StringToEnum(args[index]);
	}

    /// <summary>
    /// Returns false when there is no saved record.
    /// </summary>
    public bool HasStatus( MissionStatus status )
    {
        if (null == cachedSDM)
        {
            return false;
        }

        return cachedSDM.status.Has(status);
    }
}
