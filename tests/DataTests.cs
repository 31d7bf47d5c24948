/*
 * Checks the data layer without the UI. Loading the shipped XML through EngineTest.LoadData must
 * fill every table DataMgr serves. Enum names must parse only on an exact match, and item property
 * ranges must leave out their own bounds. The Security value types and SecurityPlayerPrefs must
 * give back what was stored over the full numeric range, and must refuse stored entries that were
 * altered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Deriving from EngineTest resets the engine and points Application.persistentDataPath at a
    /// fresh temporary folder before each test.
    /// </summary>
    public class DataTests : EngineTest
    {
        [Fact]
        public void LoadXmlFillsEveryTableFromTheShippedData()
        {
            // LoadData runs the LoadXML coroutine to its end within the limit given to
            // Engine.RunUntil, so every lookup below sees finished tables.
            DataMgr dataMgr = LoadData();

            Assert.True(dataMgr.conf.staminaChargeTime > 0);
            Assert.NotNull(dataMgr.GetHeroByID(1));
            Assert.NotNull(dataMgr.GetHeroLv(1));
            // defaultStages must hold at least one ID, since First() throws on an empty sequence
            // before the stage lookup runs.
            Assert.NotNull(dataMgr.GetStagePropertyByID(dataMgr.conf.defaultStages.First()));
            Assert.True(dataMgr.GetStageCountByEpIndex(1) > 0);
            Assert.NotEmpty(dataMgr.GetItemDataWithPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd));
            Assert.NotNull(dataMgr.GetItemDataByID<WeaponRangeData>(dataMgr.conf.baseWeaponID));
            Assert.NotNull(dataMgr.GetWeaponLv(dataMgr.conf.baseWeaponID, 1));
            Assert.NotNull(dataMgr.GetItemLvData<ItemLv>(GameEnums.eAbilUseItemHealth, 1));
            var zombies = new List<ZombieProperty>();
            dataMgr.ForEachZombiePack(zombies.Add);
            Assert.NotEmpty(zombies);
            Assert.NotEmpty(dataMgr.monsterHPTbl);
            Assert.NotEmpty(dataMgr.products);
            Assert.NotEmpty(dataMgr.missionDailyPack);
            Assert.Equal(101, dataMgr.GetDailyAttendanceCount());
            Assert.NotEmpty(dataMgr.achieverTable);
            Assert.NotEmpty(dataMgr.tutorTable);
            Assert.NotEmpty(dataMgr.loadingTipPack);
            Assert.NotNull(dataMgr.GetPopupTableData("POPUP_CONFLICT_PLAY_DATA"));
            Assert.NotEqual("POPUP_CONFLICT_PLAY_DATA", dataMgr.GetLang(dataMgr.GetPopupTableData("POPUP_CONFLICT_PLAY_DATA").titleKey));
        }

        [Fact]
        public void StringToEnumMatchesExactNamesOnly()
        {
            // Only the exact, case-sensitive name maps to a value; other casing, a leading space
            // or null fall back to eUnkown instead of throwing.
            Assert.Equal(GameEnums.eSoftCurrency, GameEnumUtil.StringToEnum("eSoftCurrency"));
            Assert.Equal(GameEnums.eUnkown, GameEnumUtil.StringToEnum("esoftcurrency"));
            Assert.Equal(GameEnums.eUnkown, GameEnumUtil.StringToEnum(" eSoftCurrency"));
            Assert.Equal(GameEnums.eUnkown, GameEnumUtil.StringToEnum(null));
            // The index counts from the begin marker: with eInvSlotBegin as base, the primary slot
            // range is 0 and the secondary one is 1.
            Assert.Equal(0, GameEnumUtil.IndexByGameEnums(GameEnums.eInvSlotBegin, GameEnums.eSlotRangePrimary));
            Assert.Equal(1, GameEnumUtil.IndexByGameEnums(GameEnums.eInvSlotBegin, GameEnums.eSlotRangeSecondary));
        }

        [Fact]
        public void ItemRangesAreStrict()
        {
            var item = new ItemData { properties = new List<GameEnums> { GameEnums.eGunBegin, GameEnums.eGunSMG } };
            // Both markers are excluded: eGunBegin comes first in the list, yet eGunSMG is
            // returned, and a list holding only eGunEnd is outside the gun range. An item with no
            // properties set gives false.
            Assert.Equal(GameEnums.eGunSMG, item.GetPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd));
            Assert.False(item.HasPropertyByRange(GameEnums.eThrowBegin, GameEnums.eThrowEnd));
            Assert.False(new ItemData().HasPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd));
            Assert.False(new ItemData { properties = new List<GameEnums> { GameEnums.eGunEnd } }.HasPropertyByRange(GameEnums.eGunBegin, GameEnums.eGunEnd));
        }

        [Fact]
        public void SecurityValuesGiveBackWhatWasSetOverTheWholeRange()
        {
            // Zero, -1 and both ends of the int and long ranges are covered, so any encoding that
            // overflows or drops the sign fails here.
            foreach (int v in new[] { 0, 1, -1, int.MaxValue, int.MinValue, 123456789 })
            {
                var si = new SecurityInt();
                si.SetValue(v);
                Assert.Equal(v, si.GetValue());
            }
            foreach (long v in new[] { 0L, -1L, long.MaxValue, long.MinValue, 9876543210L })
            {
                var sl = new SecurityLong();
                sl.SetValue(v);
                // Setting twice checks that a write over an existing value still reads back
                // exactly.
                sl.SetValue(v);
                Assert.Equal(v, sl.GetValue());
            }
        }

        [Fact]
        public void SecurityPlayerPrefsRoundTripsAndRejectsTamperedValues()
        {
            SecurityPlayerPrefs.SetInt("i", -42);
            SecurityPlayerPrefs.SetLong("l", 1L << 40);
            SecurityPlayerPrefs.SetFloat("f", 2.5f);
            // Non-ASCII text with a literal {0} must come back unchanged, neither formatted nor
            // re-encoded.
            SecurityPlayerPrefs.SetString("s", "좀비 {0}");
            SecurityPlayerPrefs.SetBool("b", true);
            SecurityPlayerPrefs.Save();
            Assert.Equal(-42, SecurityPlayerPrefs.GetInt("i", 0));
            Assert.Equal(1L << 40, SecurityPlayerPrefs.GetLong("l", 0));
            Assert.Equal(2.5f, SecurityPlayerPrefs.GetFloat("f", 0f));
            Assert.Equal("좀비 {0}", SecurityPlayerPrefs.GetString("s", ""));
            Assert.True(SecurityPlayerPrefs.GetBool("b", false));
            Assert.Equal(7, SecurityPlayerPrefs.GetInt("missing", 7));

            // Rebuilds the stored entry for "i" by hand. The key is the MD5 of the name plus
            // AES256.Salt(), and the value encrypts the text -43 followed by the MD5 of -42.
            // Because the value and its hash disagree, GetInt must return the default 5.
            string storedKey = GHelper.HashMD5("i" + AES256.Salt());
            PlayerPrefs.SetString(storedKey, AES256.Encrypt("-43" + GHelper.HashMD5("-42")));
            Assert.Equal(5, SecurityPlayerPrefs.GetInt("i", 5));
            // A value that is not AES output at all must also give the default.
            PlayerPrefs.SetString(storedKey, "not encrypted");
            Assert.Equal(5, SecurityPlayerPrefs.GetInt("i", 5));
            SecurityPlayerPrefs.DeleteKey("s");
            Assert.Equal("gone", SecurityPlayerPrefs.GetString("s", "gone"));
        }
    }
}
