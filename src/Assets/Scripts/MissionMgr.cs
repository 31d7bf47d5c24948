/*
 * Tracks three kinds of missions (stage missions in playMissions, daily missions in dailyMissions
 * and one attendance record in cachedSAM) and pays their rewards. The ReadyStageMissions,
 * TryReadyDailyMissions and TryReadyAttendanceMission methods build this state from saved data and
 * game tables, and they must run before gameplay calls the WriteAbout methods. Each WriteAbout
 * method sends one game event through WriteMissionStageTemplate or WriteMissionDailyTemplate.
 * Those templates pass it only to missions whose receive type and class match. Reward methods
 * first check that a mission is complete and not yet paid. They then grant an item or currency,
 * set ePaid, save, and call OnChangedAlarm so the UI can rebuild its badge from
 * GetDailyAlarmString.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionMgr : MonoBehaviour {
    /// <summary>
    /// Rebuilt on each ReadyStageMissions call. Missions whose IDs are already in the saved
    /// completion list enter marked complete and paid, so the writers and GetCompletedMissionStage
    /// pass over them.
    /// </summary>
    public List<StageMission> playMissions = new List<StageMission>();
    
    /// <summary>
    /// Filled by TryReadyDailyMissions, either from a fresh random draw or from saved records.
    /// Every daily WriteAbout call scans this list.
    /// </summary>
    public List<DailyMission> dailyMissions = new List<DailyMission>();

    /// <summary>
    /// Reloaded from saved data after each new record is stored. TryPayTodayAttendanceReward reads
    /// it directly, so that method expects TryReadyAttendanceMission to have run first.
    /// </summary>
    public SavedAttendanceMission cachedSAM { get; private set; }

    /// <summary>
    /// Starts with an empty delegate, so invoking the event works even when nothing has subscribed.
    /// </summary>
    public event System.Action onChangedDailyAlarm = delegate() { };

    //--------------------------------------------------------------------------------------//
    // public 
    //--------------------------------------------------------------------------------------//
    // 초기화!
    public void Ready() {
        // Subscribes with +=, so calling Ready twice would feed every soft-currency change to the
        // daily missions twice.
        Singleton<GameMgr>.Instance.savedData.onChangedSoftCurrency += WriteAboutChangeSoftCurrency;
    }

	//스테이지 미션 갱신
    public void ReadyStageMissions(List<int> missionIDs) {
        // Clearing first stops missions from a previous stage from receiving this stage's events.
        playMissions.Clear();
        for (int i = 0; i < missionIDs.Count; ++i) {
            int missionID = missionIDs[i];
            // The factory can return null for an ID. Such IDs are dropped, so playMissions may
            // hold fewer entries than missionIDs.
            StageMission stageMission = StageMissionFactory.CreateWithReady(missionID);
            if (null == stageMission) {
                continue;
            }
            if (Singleton<GameMgr>.Instance.savedData.IsCompletionMission(missionID)) {
                // Setting both flags makes the Has checks in WriteMissionStageTemplate and
                // GetCompletedMissionStage pass over a mission that was already finished in an
                // earlier run.
                stageMission.IncludeStatus(MissionStatus.eComplete | MissionStatus.ePaid);
            }
            playMissions.Add(stageMission);
        }
    }

    //일일 미션(6개)갱신
    public void TryReadyDailyMissions() {
        long savedTimeSection = Singleton<GameMgr>.Instance.savedData.dailyMissionTimeSection;
        // Time sections are compared as plain longs; a larger value means a later section.
        long currTimeSection = GHelper.TimeSectionByLocal();
        //일일미션 할당이 필요하다면.
        if (savedTimeSection < currTimeSection
            || Singleton<GameMgr>.Instance.savedData.CountSavedDailyMission() != 6) {
            // Reached when the local section is past the saved one, or when the saved count is not
            // exactly six. A new set then replaces whatever is in memory, even if the old missions
            // were half done.
            dailyMissions.Clear();
            List<MissionDailyData> missionDailyDatas = RandomMissionDailyData();

            //미션을 세이브 한다.
            long heroLv = Singleton<GameMgr>.Instance.savedData.heroLv;
            for (int i = 0; i < missionDailyDatas.Count; ++i) {
                MissionDailyData missionDailyData = missionDailyDatas[i];
                // The saved record is built from the hero level and the table row, and the
                // DailyMission wraps both. Null results are skipped, so fewer than six can be
                // saved, and the != 6 test above then forces a redraw on the next call.
                SavedDailyMission savedDailyMission = SavedDailyMissionFactory.CreateWithReady(heroLv, missionDailyData);
                DailyMission dailyMission = DailyMissionFactory.CreateWithReady(missionDailyData, savedDailyMission);
                if (null == dailyMission) {
                    continue;
                }
                dailyMissions.Add(dailyMission);
            }
            // Saves the missions before the section, so a later call in the same section goes to
            // the else branch rather than drawing again.
            Singleton<GameMgr>.Instance.savedData.SaveSavedDailyMission(dailyMissions);
            Singleton<GameMgr>.Instance.savedData.SetDailyMissionTimeSection(currTimeSection);
            OnChangedAlarm();
        }
        //일일미션 할당이 필요 없을 경우 이전에 저장된 미션으로 
        //일일미션 셋팅 하고 업적 불리게 하자. 
        else if (0 >= dailyMissions.Count && Singleton<GameMgr>.Instance.savedData.CountSavedDailyMission() == 6) {
            // This branch runs only when the memory list is empty and six records are saved, for
            // example on the first call after the app starts. It rebuilds the missions from those
            // records through the daily table.
            Singleton<GameMgr>.Instance.savedData.ForeachSavedDailyMission((SavedDailyMission sdm)=> {
                MissionDailyData missionDailyData = Singleton<GameMgr>.Instance.dataMgr.GetMissionDailyData(sdm.missionID);
                DailyMission dailyMission = DailyMissionFactory.CreateWithReady(missionDailyData, sdm);
                if (null != dailyMission) {
                    dailyMissions.Add(dailyMission);
                }
            });

            // Sends the ID of every mission already marked paid to the DailyMissionComplete
            // missions again. This way the rebuilt list sees the same events it would have seen
            // when those rewards were paid.
            for (int i = 0; i < dailyMissions.Count; ++i) {
                DailyMission dailyMission = dailyMissions[i];
                if (false == dailyMission.HasStatus(MissionStatus.ePaid)) {
                    continue;
                }
                WriteAboutCompleteDailyMission(dailyMission.missionDailyData.missionID);
            }
        }
    }
    //일일미션 6개 뽑기. 
    private List<MissionDailyData> RandomMissionDailyData() {
        // The candidates are every row of the daily table. Grades 1, 2, 3 and 9 are the only ones
        // drawn.
        IList<MissionDailyData> missionDailyPack = Singleton<GameMgr>.Instance.dataMgr.missionDailyPack;
        // The index list covers 0 to Count-1 and is shuffled once. All four pickup passes then
        // walk the table in the same random order, each one keeping only its own grade.
        List<int>               indexPack = new List<int>(missionDailyPack.Count);
        for (short i = 0; i < missionDailyPack.Count; ++i) {
            indexPack.Add(i);
        }
        //인덱싱 순서 섞기.
        GHelper.Shuffle(indexPack, MT19937.Range);

        //뽑힌 놈들 일단 홀딩. (미션타입 중복체크용.)

        //뽑기 시작! 우.. 그 리스트 순회 타입을 왜 이렇게 정의해놨냐? ㅡ,.ㅡ
        List<MissionDailyData> outMissions = new List<MissionDailyData>();

        //1. 누구든 클리어 가능한 미션 뽑기 - 중복 가능
        PickupMissionDailyDataByGrade(1, 3, indexPack, missionDailyPack, (MissionDailyData missionDailyData0)=>{
            // Grade 1 takes the first three grade-1 rows in shuffled order. It has no filter, so
            // repeated mission types are allowed.
            outMissions.Add(missionDailyData0);
            return true;
        });

        //2. 전투력에 따라 클리어 여부 판단 - 미션타입 중복 없음.   
        PickupMissionDailyDataByGrade(2, 1, indexPack, missionDailyPack, (MissionDailyData missionDailyData1)=> {
            // Grade 2 rejects a row whose missionType matches any mission already picked,
            // including the grade-1 picks. A rejected row does not count, so the scan moves on to
            // the next grade-2 row.
            if (null != outMissions.Find((MissionDailyData innerMissionDailyData)=> {
                return missionDailyData1.missionType == innerMissionDailyData.missionType;
            })) {
                return false;
            }
            outMissions.Add(missionDailyData1);
            return true;
        });

        //3. 특수미션(강화타입) - 전투력이나 강화에 영향을 받는 놈들 걸러낸다... ㅠㅠ - 미션타입 중복 없음.
        PickupMissionDailyDataByGrade(3, 1, indexPack, missionDailyPack, (MissionDailyData missionDailyData2)=> {
            if (GameEnums.eMissionDailyUpgradeWeapon == missionDailyData2.missionType) {
                // Grade 3 filters some upgrade-type rows by player progress; rows of any other
                // type pass unchecked. For the weapon-upgrade type, it adds the levels of
                // inventory items whose weapon type is not eUnkown. Weapons at levels 12, 10 and 9
                // give 31, which is above 30, so the row is rejected and the next grade-3 row is
                // tried.
                int upgradedSum = 0;
                IList<InvItem> invs = Singleton<GameMgr>.Instance.savedData.invs;
                for (int i = 0; i < invs.Count; ++i) {
                    ItemData itemData = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(invs[i].itemID);
                    if (GameEnums.eUnkown == Singleton<GameMgr>.Instance.dataMgr.GetWeaponType(itemData)) {
                        continue;
                    }
                    upgradedSum += invs[i].lv;
                }

                //전투력 태반이 강화다.. 무기 강화 미션 거른다.
                if (30 < upgradedSum) {
                    return false;
                }
            }
            else if (GameEnums.eMissionDailyUpgradeBoost == missionDailyData2.missionType) {
                // Adds the levels of the three Ex abilities. For example 6+5+5=16, which is above
                // 15, so the row is rejected.
                int upgradedSum = 0;
                upgradedSum += Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(GameEnums.eAbilUseItemExHealth);
                upgradedSum += Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(GameEnums.eAbilUseItemExMagzine);
                upgradedSum += Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(GameEnums.eAbilUseItemExGrear);
                if (15 < upgradedSum) {
                    return false;
                }
            }
            else if (GameEnums.eMissionDailyUpgradeDropItem == missionDailyData2.missionType) {
                // Adds the levels of the three drop-item abilities, using the same limit of 15 as
                // the boost case.
                int upgradedSum = 0;
                upgradedSum += Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(GameEnums.eAbilUseItemHealth);
                upgradedSum += Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(GameEnums.eAbilUseItemDamageUp);
                upgradedSum += Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem(GameEnums.eAbilUseItemMagazineRate);
                if (15 < upgradedSum) {
                    return false;
                }
            }
            outMissions.Add(missionDailyData2);
            return true;
        });

        //4. 잡동사니 미션 뽑기 - 중복 가능..!!
        PickupMissionDailyDataByGrade(9, 1, indexPack, missionDailyPack, (MissionDailyData missionDailyData3)=> {
            // Grade 9 takes one row with no filter.
            outMissions.Add(missionDailyData3);
            return true;
        });
        // Holds at most six rows (3+1+1+1). It holds fewer when a grade has too few rows or when
        // every row of a grade is rejected.
        return outMissions;
    }
    //등급에 따라서 미션을 뽑는다. 
    private void PickupMissionDailyDataByGrade(int grade, int count, List<int> indexPack, IList<MissionDailyData> missions, System.Func<MissionDailyData, bool> callback) {
        // Counts only rows the callback accepted. Rows of another grade and rejected rows do not
        // use up the quota.
        int check = 0;
        // Stops at the quota or at the end of the table. The bound is missions.Count, which
        // matches the length of indexPack as RandomMissionDailyData builds it.
        for (int i = 0; i < missions.Count && check < count; ++i) {
            // Turns a shuffled position into a real table row.
            int index = indexPack[i];
            MissionDailyData missionDailyData = missions[index];
            
            //못찾았다...
            if (grade != missionDailyData.grade) {
                continue;
            }

            if (callback(missionDailyData)) {
                ++check;
            }
        }
    }

    //--------------------------------------------------------------------------------------//
    // 출석 업적
    //--------------------------------------------------------------------------------------//
    //1. 출석 업적 갱신
    public void TryReadyAttendanceMission() {
        long localTimeSection = GHelper.TimeSectionByLocal();
        // Null here means no attendance record has ever been saved.
        cachedSAM = Singleton<GameMgr>.Instance.savedData.GetSavedAttendanceMission();
        //출석 업적이 지급 가능한가?
        System.Func<bool> callback = ()=> {
            if (null == cachedSAM) {
                return true;
            }

            // A new record starts only in a later time section and only after the current one is
            // complete. An incomplete record carries over, so the day number goes up once per
            // completed attendance, not once per calendar day. The new record's status starts at 0
            // whether or not ePaid was set on the old one.
            if (cachedSAM.timeSection < localTimeSection && MSUtil.Has(cachedSAM.status, MissionStatus.eComplete)) {
                return true;
            }
            return false;
        };

        if (callback()) {
            SavedAttendanceMission savedAM = new SavedAttendanceMission();
            savedAM.timeSection = localTimeSection;
            savedAM.status = 0;
            savedAM.day = 1;
            if (null != cachedSAM) {
                // Continues the count; a record on day 4 is followed by day 5.
                savedAM.day = 1 + cachedSAM.day;
            }
            Singleton<GameMgr>.Instance.savedData.SetSavedAttendanceMission(savedAM);
            // Reads the record back, so cachedSAM becomes the object that saved data now holds.
            cachedSAM = Singleton<GameMgr>.Instance.savedData.GetSavedAttendanceMission();
        }
    }
    //2. 출석 업적 보상.
    public bool TryPayTodayAttendanceReward() {
        // A reward that was already paid is never paid again on the same record.
        if (MSUtil.Has(cachedSAM.status, MissionStatus.ePaid)) {
            return false;
        }

        // eComplete is set by WriteAboutStageClear, so a reward can be paid only after a stage has
        // been cleared in this record.
        if (MSUtil.Has(cachedSAM.status, MissionStatus.eComplete)) {
            bool isPaid = false;
            // dataMgr turns the day count into a table index. A missing table entry or reward item
            // leaves the record unpaid.
            int index = Singleton<GameMgr>.Instance.dataMgr.DayToDailyAttendanceIndex(cachedSAM.day);
            DailyAttendance dailyAttendance = Singleton<GameMgr>.Instance.dataMgr.GetDailyAttendanceByIndex(index);

            if (null == dailyAttendance) {
                return isPaid;
            }

            ItemData rewardItem = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(dailyAttendance.rewardID);
            if (null == rewardItem) {
                return isPaid;
            }

            // Boost items go to the inventory and currencies to their balances. A reward of any
            // other kind returns false without setting ePaid.
            if (rewardItem.HasPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd)) {
                Singleton<GameMgr>.Instance.savedData.AddItem(rewardItem.id, 1, dailyAttendance.rewardQty, 0);
            }
            else if (rewardItem.HasProperty(GameEnums.eSoftCurrency)) {
				Singleton<GameMgr>.Instance.savedData.AddSoftCurrency(dailyAttendance.rewardQty);
            }
            else if (rewardItem.HasProperty(GameEnums.eHardCurrency)) {
                Singleton<GameMgr>.Instance.savedData.AddHardCurrency(dailyAttendance.rewardQty);
            }
            else {
                return isPaid;
            }

            // ePaid is saved before the alarm fires, so GetDailyAlarmString already counts this
            // reward as paid.
            cachedSAM.status = MSUtil.Inc(cachedSAM.status, MissionStatus.ePaid);
            Singleton<GameMgr>.Instance.savedData.SetSavedAttendanceMission(cachedSAM);
            isPaid = true;
            OnChangedAlarm();
            return isPaid;
        }
        return false;
    }

    //--------------------------------------------------------------------------------------//
    // 일일 업적
    //--------------------------------------------------------------------------------------//
    public bool TryPayDailyMission(DailyMission dailyMission) {
        // Only missions that are complete and not yet paid go on to the reward lookup.
        if (null == dailyMission) {
            return false;
        }
        if (dailyMission.HasStatus(MissionStatus.ePaid)) {
            return false;
        }
        if (!dailyMission.HasStatus(MissionStatus.eComplete)) {
            return false;
        }

        // Mission properties are keyed by the CRC32 checksum of the property name.
        int rewardID = dailyMission.GetPropertiesInt(CRC32B.Checksum("REWARD_ID"));
        int rewardQty = dailyMission.GetPropertiesInt(CRC32B.Checksum("REWARD_QTY"));
        ItemData rewardItem = Singleton<GameMgr>.Instance.dataMgr.GetItemDataByID<ItemData>(rewardID);
        if (null == rewardItem) {
            return false;
        }

        bool isPaid = false;
        // Uses the same type checks as the attendance reward, plus stamina charging. An unknown
        // reward type returns false and leaves the mission unpaid.
        if (rewardItem.HasPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd)) {
            Singleton<GameMgr>.Instance.savedData.AddItem(rewardItem.id, 1, rewardQty, 0);
        }
        else if (rewardItem.HasProperty(GameEnums.eSoftCurrency)) {
            Singleton<GameMgr>.Instance.savedData.AddSoftCurrency(rewardQty);
        }
        else if (rewardItem.HasProperty(GameEnums.eHardCurrency)) {
            Singleton<GameMgr>.Instance.savedData.AddHardCurrency(rewardQty);
        }
        else if (rewardItem.HasProperty(GameEnums.eStaminaRF)) {
            Singleton<GameMgr>.Instance.savedData.ChargeStamina(rewardQty, 0);
        }
        else {
            return isPaid;
        }
        isPaid = true;
        // The paid flag is set on the wrapped saved record, and ChangedSavedDailyMission then
        // saves it.
        dailyMission.cachedSDM.status = MSUtil.Inc(dailyMission.cachedSDM.status, MissionStatus.ePaid);
        Singleton<GameMgr>.Instance.savedData.ChangedSavedDailyMission();
        Singleton<GameMgr>.Instance.missionMgr.OnChangedAlarm();

        //완료 미션은 보상 완료되었음을 알림.
        if (GameEnums.eMissionDailyComplete != dailyMission.missionDailyData.missionType) {
            // Paying any other daily mission counts toward the complete-type mission. The
            // complete-type mission is left out, so paying it never counts toward itself.
            WriteAboutCompleteDailyMission(dailyMission.missionDailyData.missionID);
        }

        dailyMission.OnPaid();
        return isPaid;
    }

    //--------------------------------------------------------------------------------------//
    // 완료된 스테이지 미션(새로운 거만) 업데이트
    //--------------------------------------------------------------------------------------//
    public List<CompleteMission> GetCompletedMissionStage() {
        //완료된 미션만 추리자.
        List<CompleteMission> outCompleteMissions = new List<CompleteMission>();
        // Returns only missions that are complete, not paid and not yet in the saved completion
        // list. It then adds them to that list, so a second call with no new completions returns
        // an empty list.
        for (int i = 0; i < playMissions.Count; ++i) {
            StageMission stageMission = playMissions[i];
            if(MSUtil.Has(stageMission.status, MissionStatus.ePaid)) {
                continue;
            }

            if (!MSUtil.Has(stageMission.status, MissionStatus.eComplete)) {
                continue;
            }

            //아직 이건 완료 못했으니 완료 리스트로 줍니다~
            if (!Singleton<GameMgr>.Instance.savedData.IsCompletionMission(stageMission.missionData.missionID)) {
                CompleteMission newCompleteMission = new CompleteMission();
                newCompleteMission.missionID = stageMission.missionData.missionID;
                outCompleteMissions.Add(newCompleteMission);
            }
        }

        // Skips the save call when nothing new was found.
        if (0 < outCompleteMissions.Count) {
            Singleton<GameMgr>.Instance.savedData.AddCompletionMissions(outCompleteMissions);
        }
        return outCompleteMissions;
    }

    //--------------------------------------------------------------------------------------//
    // 완료 미션 가져오기
    //--------------------------------------------------------------------------------------//
    public DailyMission GetDailyMissionComplete() {
        // Returns the first mission of the complete type, or null when none was drawn.
        for (int i = 0; i < dailyMissions.Count; ++i) {
            DailyMission dailyMission = dailyMissions[i];
            if (GameEnums.eMissionDailyComplete == dailyMission.missionDailyData.missionType) {
                return dailyMission;
            }
        }
        return null;
    }
    public void OnChangedAlarm() {
        if (null != onChangedDailyAlarm) {
            // The temporary flag is set before the event fires, so handlers that call
            // GetDailyAlarmString see the alarm.
            Singleton<GameMgr>.Instance.savedData.IncTempStatus(TempStatus.eTempHasAlarmDaily);
            onChangedDailyAlarm();
        }
    }
    /// <summary>
    /// Returns the badge text. It is empty when the flag is not set. Otherwise it is the number of
    /// complete but unpaid entries across the daily missions and attendance, or "!" when nothing is
    /// either complete or paid. For example, 3 complete daily missions with 1 paid, plus an unpaid
    /// complete attendance, give 4-1 and return "3".
    /// </summary>
    public string GetDailyAlarmString() {
        string alarmString = string.Empty;
        if (!Singleton<GameMgr>.Instance.savedData.HasTempStatus(TempStatus.eTempHasAlarmDaily)) {
            return alarmString;
        }

        int hasComplete = 0;
        int hasPaid = 0;
        for (int i = 0; i < dailyMissions.Count; ++i) {
            if (dailyMissions[i].HasStatus(MissionStatus.eComplete)) {
                ++hasComplete;
            }
            if (dailyMissions[i].HasStatus(MissionStatus.ePaid)) {
                ++hasPaid;
            }
        }
        if (null != cachedSAM) {
            if (MSUtil.Has(cachedSAM.status, MissionStatus.eComplete)) {
                ++hasComplete;
            }
            if (MSUtil.Has(cachedSAM.status, MissionStatus.ePaid)) {
                ++hasPaid;
            }
        }

        int diffHasPaidComplete = hasComplete - hasPaid;
        // Paid entries were complete when they were paid, so the difference is the number still
        // waiting for a reward. When every complete entry is paid and at least one exists, the
        // text stays empty.
        if (0 < diffHasPaidComplete) {
            alarmString = diffHasPaidComplete.ToString();
        }
        else if (0 == diffHasPaidComplete && 0 == hasPaid) {
            alarmString = "!";
        }
        return alarmString;
    }
    public void WriteMissionStageTemplate<T>(GameEnums recvType, System.Action<T> writer) where T : StageMission {
        for (int i = 0; i < playMissions.Count; ++i) {
            StageMission stageMission = playMissions[i];
            // Passes over stage missions that MSUtil.Has finds to be complete or paid, using the
            // combined flags.
            if (MSUtil.Has(stageMission.status, MissionStatus.eComplete | MissionStatus.ePaid)) {
                continue;
            }
            if (stageMission.missionData.recvType != recvType) {
                continue;
            }
            // Several mission classes can share one recvType, so the cast sends the event only to
            // the class the caller's writer handles.
            T overrideType = stageMission as T;
            if(null == overrideType) {
                continue;
            }
            writer(overrideType);
        }
    }
    public void WriteMissionDailyTemplate<T>(GameEnums recvType, System.Action<T> writer) where T : DailyMission {
        for (int i = 0; i < dailyMissions.Count; ++i) {
            DailyMission dailyMission = dailyMissions[i];
            if (dailyMission.missionDailyData.recvType != recvType) {
                continue;
            }
            // Daily missions are filtered the same way before the writer runs.
            if (dailyMission.HasStatus(MissionStatus.eComplete | MissionStatus.ePaid)) {
                continue;
            }
            T overrideType = dailyMission as T;
            if (null == overrideType) {
                continue;
            }
            writer(overrideType);
            // The check after the writer catches a mission this event has just finished. It then
            // calls OnComplete and raises the alarm.
            if (overrideType.HasStatus(MissionStatus.eComplete)) {
                overrideType.OnComplete();
                OnChangedAlarm();
            }
        }
    }

    public void WriteAboutKickZombie(GameEnums zombieType) {
        WriteMissionStageTemplate<StageMissionKickZombie>(GameEnums.eMissionRecvKickZombie, (StageMissionKickZombie mission)=> {
            mission.OnWrite(zombieType);
        });
    }

    public void WriteAboutKillZombie(GameEnums zombieType, GameEnums damageOwner1, GameEnums damageOwner2) {
        // A kill feeds stage missions with the type and both damage owners, while daily missions
        // get only the zombie type.
        WriteMissionStageTemplate<StageMissionKillZombie>(GameEnums.eMissionRecvKillZombie, (StageMissionKillZombie mission)=> {
            mission.OnWrite(zombieType, damageOwner1, damageOwner2);
        });

        WriteMissionDailyTemplate<DailyMissionKillZombie>(GameEnums.eMissionRecvKillZombie, (DailyMissionKillZombie mission)=> {
            mission.OnWrite(zombieType);
        });
    }

    public void WriteAboutControl(GameEnums controlType) {
        WriteMissionStageTemplate<StageMissionControl>(GameEnums.eMissionRecvControl, (StageMissionControl mission)=> {
            mission.OnWrite(controlType);
        });
    }

    public void WriteAboutUse(GameEnums useType) {
        WriteMissionStageTemplate<StageMissionUse>(GameEnums.eMissionRecvUse, (StageMissionUse mission)=> {
            mission.OnWrite(useType);
        });

        WriteMissionDailyTemplate<DailyMissionUseBoost>(GameEnums.eMissionRecvUse, (DailyMissionUseBoost mission)=> {
            mission.OnWrite(useType);
        });
    }

    public void WriteAboutStageClear(int stageID, float clearTime) {
        // Clearing a stage feeds both mission lists. It also completes today's attendance record,
        // which is what lets TryPayTodayAttendanceReward pay.
        WriteMissionStageTemplate<StageMissionClearTime>(GameEnums.eMissionRecvClearStage, (StageMissionClearTime mission)=> {
            mission.OnWrite(clearTime);
        });

        WriteMissionDailyTemplate<DailyMissionClearStage>(GameEnums.eMissionRecvClearStage, (DailyMissionClearStage mission)=> {
            mission.OnWrite(stageID, clearTime);
        });

        if (null != cachedSAM) {
            if (!MSUtil.Has(cachedSAM.status, MissionStatus.eComplete)) {
                // Completes the record only once, and saves it at once so the attendance state
                // lasts if the app closes.
                cachedSAM.status = MSUtil.Inc(cachedSAM.status, MissionStatus.eComplete);
                Singleton<GameMgr>.Instance.savedData.SetSavedAttendanceMission(cachedSAM);
                OnChangedAlarm();
            }
        }
    }

    public void WriteAboutHeroDamage(int curHealth, int maxHealth) {
        WriteMissionStageTemplate<StageMissionDamage>(GameEnums.eMissionRecvDamage, (StageMissionDamage mission)=> {
            mission.OnWrite(curHealth, maxHealth);
        });
    }

    public void WriteAboutUpgrade(GameEnums upgradeType) {
        // The three upgrade mission classes all use eMissionRecvUpgrade. The cast in each template
        // call picks out its own class.
        WriteMissionDailyTemplate<DailyMissionUpgradeWeapon>(GameEnums.eMissionRecvUpgrade, (DailyMissionUpgradeWeapon mission)=> {
            mission.OnWrite(upgradeType);
        });

        WriteMissionDailyTemplate<DailyMissionUpgradeBoost>(GameEnums.eMissionRecvUpgrade, (DailyMissionUpgradeBoost mission)=> {
            mission.OnWrite(upgradeType);
        });

        WriteMissionDailyTemplate<DailyMissionUpgradeDropItem>(GameEnums.eMissionRecvUpgrade, (DailyMissionUpgradeDropItem mission)=> {
            mission.OnWrite(upgradeType);
        });
    }

    /// <summary>
    /// Its parameters match onChangedSoftCurrency, which Ready subscribes it to. The current
    /// balance and the change are passed through unchanged.
    /// </summary>
    public void WriteAboutChangeSoftCurrency(long softCurrency, long changedValue) {
        WriteMissionDailyTemplate<DailyMissionCollectSoftCurrency>(GameEnums.eMissionRecvChangedSoftCurrency, (DailyMissionCollectSoftCurrency mission)=> {
            mission.OnWrite(softCurrency, changedValue);
        });
    }

    /// <summary>
    /// Called by TryPayDailyMission and by the rebuild in TryReadyDailyMissions to feed mission IDs
    /// to the complete-type missions.
    /// </summary>
    public void WriteAboutCompleteDailyMission(int missionID) {
        WriteMissionDailyTemplate<DailyMissionComplete>(GameEnums.eMissionRecvCompleteDailyMission, (DailyMissionComplete mission)=> {
            mission.OnWrite(missionID);
        });
    }
}
