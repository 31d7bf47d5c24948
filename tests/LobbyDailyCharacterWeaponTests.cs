/*
 * Drives the lobby UI end to end by clicking object paths through Player and reading labels and
 * SavedData. It covers the daily attendance screen and its missions, the weapon list, buying and
 * upgrading weapons with soft and hard currency, jumps from the character screen, persistence over
 * a restart and a language switch. Each test boots to the home screen first. Currency figures
 * start from a new profile with no soft currency, as the failed purchase test shows.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LobbyDailyCharacterWeaponTests : EngineTest
    {
        const string Weapon = "UIRootMain4/WeaponPanel/";
        const string TodayGet = "UIRootMain4/DailyAttendPanel/DailyReward/Today/BtnGet";

        /// <summary>
        /// Read anew on each use, so after ResetEngine it points at the restarted GameMgr's data.
        /// </summary>
        static SavedData saved
        {
            get { return Singleton<GameMgr>.Instance.savedData; }
        }

        /// <summary>
        /// Hides EngineTest.BootToHome to also click BtnClose on the common popup; that click's
        /// reply is not checked, unlike Click.
        /// </summary>
        new static void BootToHome()
        {
            EngineTest.BootToHome();
            Player.Execute("click UIRootMain4/CommonPopup/BtnClose");
        }

        static void Click(string path)
        {
            // Any reply other than an empty string fails the test at the click that caused it; the
            // 0.1 seconds afterwards let the UI react before the next check.
            Assert.Equal("", Player.Execute("click " + path));
            Engine.RunFor(0.1f);
        }

        static string Label(string path)
        {
            return GameObject.Find(path).GetComponent<UILabel>().text;
        }

        static string SoftCurrency()
        {
            return Label("UIRootMain4/TopMenu/SpriteSoftCurrency/LabelSoftCurrency");
        }

        static UIWeaponItem[] Items()
        {
            return GameObject.Find(Weapon + "WeaponScrollView/Grid").GetComponentsInChildren<UIWeaponItem>();
        }

        /// <summary>
        /// Buys whatever the primary category selects first; the tests expect this to be the
        /// Submachine Gun, item 1011.
        /// </summary>
        static void BuyFirstPrimaryGun()
        {
            Click("UIRootMain4/BottomMenu/goBtnWeapon");
            Click(Weapon + "BtnCatePrimary");
            Click(Weapon + "BuyFrame/BtnBuy");
        }

        [Fact]
        public void DailyScreenShowsTheCalendarAndTheMissionsAndClearsTheHomeBadge()
        {
            BootToHome();
            Click("UIRootMain4/EmptyPanel/BtnDailyAttend");
            string screen = Player.Screen();

            Assert.Contains("DailyReward/Day7/LabelDay: 6", screen);
            Assert.Contains("DailyReward/After/LabelDay: In 6 days", screen);
            Assert.Contains("Today/LABEL_ATTEND_PROGRESS: Clear a stage today", screen);
            Assert.Equal(5, GameObject.Find("UIRootMain4/DailyAttendPanel/DailyMissionScrollView/Grid").transform.childCount);
            Assert.Contains("DailyMissionItem(Clone)/LabelProgress: 0/", screen);

            // Returning home after visiting the daily screen must remove the DailyAlarm badge.
            Click("UIRootMain4/BottomMenu/goBtnEmpty");
            Assert.Null(GameObject.Find("UIRootMain4/EmptyPanel/BtnDailyAttend/DailyAlarm"));
        }

        [Fact]
        public void TodaysAttendanceRewardIsPaidOnceAfterAStageClear()
        {
            BootToHome();
            // Records a clear of stage 1010 so the "Clear a stage today" condition is met before
            // the reward is claimed.
            Singleton<GameMgr>.Instance.missionMgr.WriteAboutStageClear(1010, 30f);
            Click("UIRootMain4/BottomMenu/goBtnDailyAttend");
            Click(TodayGet);

            Assert.Equal("200", SoftCurrency());
            Assert.Null(GameObject.Find(TodayGet));
            // The handler is called directly because the button is gone; the balance staying at
            // 200 shows a second claim pays nothing.
            GameObject.Find("UIRootMain4/DailyAttendPanel/DailyReward").SendMessage("OnClickTodayReward");
            Assert.Equal(200L, saved.softCurrency);
        }

        [Fact]
        public void WeaponScreenListsEachCategory()
        {
            BootToHome();
            Click("UIRootMain4/BottomMenu/goBtnWeapon");
            // Select is lazy: the category clicks run only when ToArray enumerates it, in order.
            // The throw category is therefore the one left on screen for the Frag Grenade check.
            var counts = new[] { "BtnCatePrimary", "BtnCateSecondary", "BtnCateMelee", "BtnCateThrow" }.Select(b =>
            {
                Click(Weapon + b);
                return Items().Length;
            });

            Assert.Equal(new[] { 4, 2, 0, 1 }, counts.ToArray());
            Assert.Equal("Frag Grenade", Label(Weapon + "WeaponScrollView/Grid/WeaponItem(Clone)/LabelWeaponName"));
        }

        [Fact]
        public void BuyingAGunTheProfileCannotAffordShowsTheShortCurrencyPopupAndChangesNothing()
        {
            BootToHome();
            BuyFirstPrimaryGun();

            // With no soft currency the purchase stops at the shortage popup, item 1011 is not
            // added and the balance stays 0.
            Assert.Equal("Not enough bills", Label("UIRootMain4/CommonPopup/LabelTitle"));
            Assert.Null(saved.FindInvItemByID(1011));
            Assert.Equal("0", SoftCurrency());

            Click("UIRootMain4/CommonPopup/BtnConfirm");
            Assert.NotNull(GameObject.Find("UIRootMain4/ShopPanel"));
        }

        [Fact]
        public void BuyingAnAffordableGunChargesEquipsAndShowsItOnTheCharacterScreen()
        {
            BootToHome();
            saved.AddSoftCurrency(2500);
            BuyFirstPrimaryGun();

            // 2500 added and 500 left means the gun cost 2000.
            Assert.Equal("500", SoftCurrency());
            Assert.True(saved.IsEquiped(saved.FindInvItemByID(1011).serialKey));
            Click("UIRootMain4/BottomMenu/goBtnCharacter");
            Assert.Equal("Submachine Gun", Label("UIRootMain4/CharacterPanel/SlotPrimary/LabelName"));
            // The equipped gun must also appear as the model 1011_lv1 under the hero's right-hand
            // weapon pivot.
            Assert.NotNull(GameObject.Find("UIRootMain4/CharacterPanel/HeroSummary/Hero(Clone)/Anim/RightHand/WeaponPivot/1011_lv1"));
            Assert.NotNull(GameObject.Find("UIRootMain4/CharacterPanel/SlotPrimary/SpriteSticker"));
        }

        [Fact]
        public void UpgradeRaisesTheLevelAndTheDamageUntilTheTopLevel()
        {
            BootToHome();
            Click("UIRootMain4/BottomMenu/goBtnWeapon");
            Click(Weapon + "BtnCateSecondary");
            // The starting secondary gun, item 1001 at level 1, cannot be upgraded with no
            // currency, so its level stays 1.
            Click(Weapon + "UpgradeFrame/BtnUpgrade");
            Assert.Equal("Not enough bills", Label("UIRootMain4/CommonPopup/LabelTitle"));
            Assert.Equal(1, saved.FindInvItemByID(1001).level);
            Click("UIRootMain4/CommonPopup/BtnClose");

            saved.AddSoftCurrency(5000);
            Click(Weapon + "UpgradeFrame/BtnUpgrade");

            // One upgrade from 5000 leaves 4700, so level 1 to 2 costs 300 and raises damage from
            // 10 to 13.
            Assert.Equal("2 / 5", Label(Weapon + "WeaponScrollView/Grid/WeaponItem(Clone)/LabelLevelQty"));
            Assert.Equal("13", Label(Weapon + "WeaponStatus/LabelDamage"));
            Assert.Equal("+3", Label(Weapon + "WeaponStatus/LabelDamageTween"));
            Assert.Equal("4700", SoftCurrency());

            // Four more upgrades reach the top level 5, where the price reads Max. The 2000 left
            // means the whole climb from level 1 cost 3000.
            for (int i = 0; i < 4; i++)
            {
                Click(Weapon + "UpgradeFrame/BtnUpgrade");
            }
            Assert.Equal(5, saved.FindInvItemByID(1001).level);
            Assert.Equal("Max", Label(Weapon + "UpgradeFrame/LabelPrice"));
            Assert.Equal(2000L, saved.softCurrency);
        }

        [Fact]
        public void ClaimBuyAndUpgradeAreStillThereAfterARestart()
        {
            BootToHome();
            saved.AddSoftCurrency(2200);
            // With the 200 attendance reward the balance reaches 2400. The 2000 purchase and one
            // upgrade of the new gun leave 0, so that upgrade costs 400.
            Singleton<GameMgr>.Instance.missionMgr.WriteAboutStageClear(1010, 30f);
            Click("UIRootMain4/BottomMenu/goBtnDailyAttend");
            Click(TodayGet);
            BuyFirstPrimaryGun();
            Click(Weapon + "UpgradeFrame/BtnUpgrade");
            // After the quit and reset, the checks expect the balance, the level-2 gun and the
            // claimed attendance to carry over from the first run.
            Player.Execute("quit");

            ResetEngine();
            BootToHome();
            Assert.Equal("0", SoftCurrency());
            Click("UIRootMain4/BottomMenu/goBtnCharacter");
            Assert.Equal("Submachine Gun", Label("UIRootMain4/CharacterPanel/SlotPrimary/LabelName"));
            Assert.Equal("2", Label("UIRootMain4/CharacterPanel/SlotPrimary/LabelLevelNum"));
            Click("UIRootMain4/BottomMenu/goBtnDailyAttend");
            Assert.NotNull(GameObject.Find("UIRootMain4/DailyAttendPanel/DailyReward/Today/CheckBox"));
        }

        [Fact]
        public void AHardCurrencyGunNeedsItsStarsAndIsChargedOnlyOnConfirm()
        {
            BootToHome();
            saved.AddHardCurrency(100);
            Click("UIRootMain4/BottomMenu/goBtnWeapon");
            // Selects the Assault Rifle at grid position [3] of the list first shown on the weapon
            // screen.
            Assert.Contains("Grid/WeaponItem(Clone)[3]/LabelWeaponName: Assault Rifle", Player.Screen());
            Click(Weapon + "WeaponScrollView/Grid/WeaponItem(Clone)[3]");
            Click(Weapon + "BuyFrame/BtnBuy");
            // Titles are compared through Lang, so the check follows whichever language is loaded.
            Assert.Equal(Lang("POPUP_NEED_STAR_TITLE"), Label("UIRootMain4/CommonPopup/LabelTitle"));
            Click("UIRootMain4/CommonPopup/BtnOK");

            // Six completed missions, IDs 1 to 6, supply the stars. Buying then only asks for
            // confirmation, and hard currency stays 100 until confirmed.
            saved.AddCompletionMissions(Enumerable.Range(1, 6).Select(id => new CompleteMission { missionID = id }).ToList());
            Click(Weapon + "BuyFrame/BtnBuy");
            Assert.Equal(Lang("POPUP_BUY_CONFIRM_TITLE"), Label("UIRootMain4/CommonPopup/LabelTitle"));
            Assert.Equal(100L, saved.hardCurrency);

            Click("UIRootMain4/CommonPopup/BtnConfirm");
            // Confirming charges 50 of the 100 and equips item 1031.
            Assert.Equal("50", Label("UIRootMain4/TopMenu/SpriteHardCurrency/LabelHardCurrency"));
            Assert.True(saved.IsEquiped(saved.FindInvItemByID(1031).serialKey));
        }

        [Fact]
        public void CharacterSlotsAndTheRecommendationJumpToTheirWeapon()
        {
            BootToHome();
            Click("UIRootMain4/BottomMenu/goBtnCharacter");
            // The throw slot must open the weapon screen on the throw category, whose single item
            // is the Frag Grenade.
            Click("UIRootMain4/CharacterPanel/SlotThrow");
            Assert.Equal("Frag Grenade", Items().Single().labelWeaponName.text);
            Assert.NotNull(GameObject.Find(Weapon + "UpgradeFrame"));

            Click("UIRootMain4/BottomMenu/goBtnEmpty");
            // The expected two items and damage 10 match the secondary category's count and the
            // level-1 damage of gun 1001 in the tests above.
            GameObject.Find("UIRootMain4").GetComponent<UIRootMain4>().weaponPanel.OnClickRecommendWeapon();
            Engine.RunFor(0.1f);
            Assert.Equal(2, Items().Length);
            Assert.Equal("10", Label(Weapon + "WeaponStatus/LabelDamage"));
        }

        [Fact]
        public void FinishedDailyMissionsArePaidOnceEachAndThenTheCompleteAllReward()
        {
            BootToHome();
            saved.TryConsumeStamina(10, GHelper.GetUnixTimestampWithUtc());
            Click("UIRootMain4/BottomMenu/goBtnDailyAttend");
            MissionMgr missionMgr = Singleton<GameMgr>.Instance.missionMgr;
            // The complete-all mission is left out. The loop pairs list items with these missions
            // by position, so it needs them in the same order and no more items than missions.
            var missions = missionMgr.dailyMissions.Where(m => m != missionMgr.GetDailyMissionComplete()).ToList();
            var items = GameObject.Find("UIRootMain4/DailyAttendPanel/DailyMissionScrollView/Grid").GetComponentsInChildren<UIDailyMissionItem>();
            for (int i = 0; i < items.Length; i++)
            {
                missions[i].cachedSDM.status = MSUtil.Inc(missions[i].cachedSDM.status, MissionStatus.eComplete);
                missions[i].OnComplete();
                // Each mission is forced complete, then its reward is collected through the got
                // button, which must tick its checkbox.
                items[i].goGotBtn.SendMessage("OnClick");
                Assert.True(items[i].goCheckBox.activeSelf);
            }
            long hard = saved.hardCurrency;
            // Sending the get message again to an already paid item must not add hard currency.
            items[0].gameObject.SendMessage("OnBtnGetClick");
            Assert.Equal(hard, saved.hardCurrency);

            // With the other missions paid, the complete-all reward is claimed: its status gains
            // ePaid and hard currency rises by its cachedRewardQty.
            Click("UIRootMain4/DailyAttendPanel/DailyMissionReward/BtnGet");
            Assert.True(missionMgr.GetDailyMissionComplete().HasStatus(MissionStatus.ePaid));
            Assert.Equal(hard + missionMgr.GetDailyMissionComplete().cachedRewardQty, saved.hardCurrency);
        }

        [Fact]
        public void GoOnADailyMissionOpensTheScreenWhereItIsDone()
        {
            BootToHome();
            Click("UIRootMain4/BottomMenu/goBtnDailyAttend");
            GameEnums type = Singleton<GameMgr>.Instance.missionMgr.dailyMissions[0].missionDailyData.missionType;
            Click("UIRootMain4/DailyAttendPanel/DailyMissionScrollView/Grid/DailyMissionItem(Clone)/BtnStart");

            // Upgrade-weapon missions lead to the weapon screen, boost and drop-item upgrades to
            // the power-up screen, and any other type to the map.
            string panel = type == GameEnums.eMissionDailyUpgradeWeapon ? "WeaponPanel"
                : type == GameEnums.eMissionDailyUpgradeBoost || type == GameEnums.eMissionDailyUpgradeDropItem ? "PowerUpPanel" : "MapPanel";
            Assert.NotNull(GameObject.Find("UIRootMain4/" + panel));
            Assert.Null(GameObject.Find("UIRootMain4/DailyAttendPanel"));
        }

        [Fact]
        public void ALanguageChangeRenamesTheListedWeapons()
        {
            BootToHome();
            Click("UIRootMain4/BottomMenu/goBtnWeapon");
            Click(Weapon + "BtnCateSecondary");
            // The language handler of the settings panel is called without opening that panel;
            // half a second later the first secondary weapon must show its Korean name.
            GameObject.Find("UIRootMain4").transform.Find("SettingPanel").GetComponent<UISettingPanel1>().OnClickLanguage();
            Engine.RunFor(0.5f);

            Assert.Equal("권총", Items()[0].labelWeaponName.text);
        }

        /// <summary>
        /// Resolves text keys through the current data manager, so expectations follow the loaded
        /// language rather than fixed text.
        /// </summary>
        static string Lang(string key)
        {
            return Singleton<GameMgr>.Instance.dataMgr.GetLang(key);
        }
    }
}
