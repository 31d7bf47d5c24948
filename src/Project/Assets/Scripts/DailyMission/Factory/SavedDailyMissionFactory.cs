/*
 * Creates the saved progress record for a newly assigned daily mission. CreateWithReady starts the
 * record at zero progress. BindTargetProperties sets the goal and, for targeted stage clears,
 * picks a random stage ID; BindRewardProperties picks one reward line at random and stores its
 * item ID and quantity. If either binder meets an unknown mission type or any thrown exception, it
 * returns false and CreateWithReady returns null instead of a half-filled record. Values parsed
 * from mission args become 0 when they are not numeric.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SavedDailyMissionFactory
{
	/// <summary>
	/// Text that cannot be parsed gives 0; an index out of range throws, which the binders catch.
	/// </summary>
	public static long GetTargetValue(string[] args, int index)
	{
		long targetValue = 0;
		long.TryParse(args[index], out targetValue);

		return targetValue;
	}

    static public bool BindTargetProperties(long heroLv, MissionDailyData thatMdd, SavedDailyMission thatSdm)
	{
		try
		{
			// Each case reads the goal from the fixed args index that the matching DailyMission
			// subclass expects, for example args[3] for stage clears.
			switch (thatMdd.missionType)
			{
				case GameEnums.eMissionDailyKillZombie:
					{
						thatSdm.targetValue = GetTargetValue(thatMdd.args, 1);
					} break;

				case GameEnums.eMissionDailyClearStage:
					{
						GameEnums reqStageType = GameEnumUtil.StringToEnum(thatMdd.args[0]);

						if (reqStageType == GameEnums.eTargetStage)
						{
							int stageIdBegin = -1;
							int.TryParse(thatMdd.args[1], out stageIdBegin);

							int stageIdEnd = -1;
							int.TryParse(thatMdd.args[2], out stageIdEnd);

							//1, 2, 3..
							int stageId = MT19937.Range(stageIdBegin / 10, (stageIdEnd / 10) + 1); //각각 나머지는 0으로 시작하므로 노상관
							// The picked value is multiplied by 10, so the stored ID is always a
							// multiple of 10: args 1015 and 1030 give range bounds 101 and 104.
							stageId = stageId * 10;

							// Stored under the STAGE_ID checksum, which
							// DailyMissionClearStage.ReadyParams reads back.
							thatSdm.properties.Add(CRC32B.Checksum("STAGE_ID"), stageId.ToString());
						}

						thatSdm.targetValue = GetTargetValue(thatMdd.args, 3);
					} break;

					//현재 Lv에 비례
				case GameEnums.eMissionDailyCollectSoftCurrency:
					{
						// The goal scales with hero level: level 5 with args[0] 200 gives 1000.
						thatSdm.targetValue = heroLv * GetTargetValue(thatMdd.args, 0);
					} break;

				case GameEnums.eMissionDailyUseBoost:
					{
						thatSdm.targetValue = GetTargetValue(thatMdd.args, 1);
					} break;
					
				case GameEnums.eMissionDailyUpgradeWeapon:
					{
						thatSdm.targetValue = GetTargetValue(thatMdd.args, 0);
					} break;

				case GameEnums.eMissionDailyUpgradeBoost:
					{
						thatSdm.targetValue = GetTargetValue(thatMdd.args, 0);
					} break;

				case GameEnums.eMissionDailyUpgradeDropItem:
					{
						thatSdm.targetValue = GetTargetValue(thatMdd.args, 0);
					} break;

					//다중 목표 완료
				case GameEnums.eMissionDailyComplete:
					{
						thatSdm.targetValue = GetTargetValue(thatMdd.args, 0);
					} break;

				// An unlisted mission type makes the whole creation fail.
				default:
					return false;
			}
		}
		catch (System.Exception)
		{
			return false;
		}

		return true;
	}

    public static bool BindRewardProperties(long heroLv, MissionDailyData thatMdd, SavedDailyMission thatSdm)
	{
		try
		{
			int rand = MT19937.Range(0, thatMdd.rewards.Count);
			string thatReward = thatMdd.rewards[rand];
			// The chosen reward line is split on the GCVs separators; its first token names the
			// reward kind.
			string[] rewardArgs = thatReward.Split(GCVs.SEP_COMMA_SPACE_TAB, System.StringSplitOptions.RemoveEmptyEntries);

			GameEnums thatType = GameEnumUtil.StringToEnum(rewardArgs[0]);
		
			int rewardID = 0;
			int rewardQTY = 0;

			switch (thatType)
			{
				case GameEnums.eMDRSoftCurrency:
					{
                        rewardID = Singleton<GameMgr>.Instance.dataMgr.GetItemIDByProperty(GameEnums.eSoftCurrency);
						rewardQTY = RandomValueWithArgs(rewardArgs[1], rewardArgs[2]);
						// The rolled amount is multiplied by hero level before the flat bonus is
						// added.
						rewardQTY = rewardQTY * ((int)heroLv);
						
						//최소 70
						rewardQTY = rewardQTY + 70;
						
						// Rounds up to the next multiple of 10: a roll of 13 at level 3 gives 39 +
						// 70 = 109, and (10 - 9) % 10 adds 1 for 110; an even 120 gets (10 - 0) %
						// 10 = 0 and stays 120.
						rewardQTY = rewardQTY + (10 - (rewardQTY % 10)) % 10;
					} break;

				case GameEnums.eMDRHardCurrency:
					{
                        rewardID = Singleton<GameMgr>.Instance.dataMgr.GetItemIDByProperty( GameEnums.eHardCurrency );
						rewardQTY = RandomValueWithArgs(rewardArgs[1], rewardArgs[2]);
					} break;

				case GameEnums.eMDRBoostItem:
					{
                        // Boost rewards take a random item whose property lies in the boost range;
                        // the quantity is the fixed args[1] value, not a random range.
                        List<ItemData> itemList = Singleton<GameMgr>.Instance.dataMgr.GetItemDataWithPropertyByRange( GameEnums.eBoostBegin, GameEnums.eBoostEnd );
						int rewardIndex = MT19937.Range(0, itemList.Count);
						rewardID = itemList[rewardIndex].id;

						int.TryParse(rewardArgs[1], out rewardQTY);
					} break;

				case GameEnums.eMDRStamina:
					{
						rewardID = Singleton<GameMgr>.Instance.dataMgr.GetItemIDByProperty( GameEnums.eStaminaRF );
						rewardQTY = RandomValueWithArgs(rewardArgs[1], rewardArgs[2]);
					} break;
			}

			// A reward kind not listed above still stores ID 0 and quantity 0.
			thatSdm.properties.Add( CRC32B.Checksum( "REWARD_ID" ),  rewardID.ToString() );
			thatSdm.properties.Add( CRC32B.Checksum( "REWARD_QTY" ),  rewardQTY.ToString() ); 
		}
		catch(System.Exception)
		{
			return false;
		}

		return true;
	}

    public static SavedDailyMission CreateWithReady( long heroLv, MissionDailyData thatMdd)
	{
        SavedDailyMission thatSdm = new SavedDailyMission();
        thatSdm.currentValue = 0;
        thatSdm.missionID = thatMdd.missionID;

        //이후, BindTargetProperties를 통해서 값 셋팅
        if( false == BindTargetProperties( heroLv, thatMdd, thatSdm ) )
        {
            return null;
        }

        // The status starts with no flags once the target has been bound.
        thatSdm.status = (int)MissionStatus.eNone;

		//이후, BindRewardProperties를 통해서 값 셋팅
        if( false == BindRewardProperties( heroLv, thatMdd, thatSdm ) )
        {
            return null;
        }

		return thatSdm;
	}

	/// <summary>
	/// Uses the two args as bounds and passes arg2 + 1 as the upper bound; args that cannot be
	/// parsed become 0.
	/// </summary>
	static int RandomValueWithArgs(string strArg1, string strArg2)
	{
		int arg1 = 0;
		int.TryParse(strArg1, out arg1);
		
		int arg2 = 0;
		int.TryParse(strArg2, out arg2);
		
		return MT19937.Range( arg1, arg2 + 1 );
	}
}
