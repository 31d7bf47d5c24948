/*
 * Builds stage missions from mission data looked up by ID, and formats their display text.
 * CreateWithReady looks up the data and lets Create pick the subclass after checking the arg
 * count. It then calls Ready, which makes the subclass parse its args. A missing record, an
 * unknown type or a wrong arg count gives null. CreateContent fills the language string with
 * per-type arguments and returns an empty string when the data is missing or the key has no
 * translation.
 */
using UnityEngine;
using System.Globalization;

public static class StageMissionFactory
{
	public static string CreateContent(int missionID)
	{
		string content = string.Empty;

		MissionData missionData = Singleton<GameMgr>.Instance.dataMgr.GetMissionData(missionID);

		if( null == missionData ) return content;

		string tempContent = Singleton<GameMgr>.Instance.dataMgr.GetLang( missionData.nameKey );

		// If GetLang returns the key itself, the key is treated as untranslated and the text is
		// empty.
		if( missionData.nameKey == tempContent ) return content;

		string[] args = missionData.args;

		switch(missionData.missionType)
		{
			case GameEnums.eMissionControl:
			case GameEnums.eMissionKickZombie:
			case GameEnums.eMissionUse:				
				// These three types share one layout: the translated name from args[0], then the
				// raw amount from args[1].
				content = GHelper.TryStringFormat( tempContent, Singleton<GameMgr>.Instance.dataMgr.GetLang(args[0]), args[1]);
				break;

			case GameEnums.eMissionKillZombie:
				content = GHelper.TryStringFormat( tempContent, 
					Singleton<GameMgr>.Instance.dataMgr.GetLang(args[0]),
					args[1],
					Singleton<GameMgr>.Instance.dataMgr.GetLang(args[2]));
				break;

			case GameEnums.eMissionClearTime:
				content = GHelper.TryStringFormat( tempContent, args[0]);
				break;

			case GameEnums.eMissionDamage:
				float value = 0;
				// Parsed with the invariant culture, so "0.25" reads the same in every locale and
				// shows as 25; text that cannot be parsed gives 0.
				float.TryParse( args[ 0 ], NumberStyles.Float, CultureInfo.InvariantCulture, out value );
				content = GHelper.TryStringFormat( tempContent, GHelper.TryStringFormat("{0:F0}", value * 100) );
				
				break;

		}

		return content;
	}

	/// <summary>
	/// Only an exact count passes; extra or missing args both fail.
	/// </summary>
	public static bool CheckSetParams( int count, string[] param )
	{
		return count == param.Length ? true : false;
	}

    public static StageMission Create(MissionData missionData)
	{
        StageMission missionInstance = null;

        switch(missionData.missionType)
        {
            case GameEnums.eMissionControl:
                // Each count here must match the indexes the subclass reads in SetParams, or
                // construction is refused.
                missionInstance = CheckSetParams( 2, missionData.args ) ? new StageMissionControl() : null;
                break;
		 	case GameEnums.eMissionKillZombie:
				missionInstance = CheckSetParams( 3, missionData.args ) ? new StageMissionKillZombie() : null;
                break;
			case GameEnums.eMissionKickZombie:
				missionInstance = CheckSetParams( 2, missionData.args ) ? new StageMissionKickZombie() : null;
                break;
			case GameEnums.eMissionUse:
				missionInstance = CheckSetParams( 2, missionData.args ) ? new StageMissionUse() : null;
                break;
			case GameEnums.eMissionClearTime:
				missionInstance = CheckSetParams( 1, missionData.args ) ? new StageMissionClearTime() : null;
                break;
            case GameEnums.eMissionDamage:
                missionInstance = CheckSetParams( 1, missionData.args ) ? new StageMissionDamage() : null;
                break;
            default: break;
        }

        return missionInstance;
	}

    public static StageMission CreateWithReady(int missionID)
	{
		MissionData dataMission = Singleton<GameMgr>.Instance.dataMgr.GetMissionData(missionID);

        if (null == dataMission) return null;

        StageMission missionInstance = Create( dataMission );
		
        if (null == missionInstance) return null;

        missionInstance.Ready( dataMission );

        return missionInstance;
	}
}
