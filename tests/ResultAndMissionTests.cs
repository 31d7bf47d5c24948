/*
 * Drives the stage result flow and stage missions through the running game. Helpers boot to the
 * home screen, ready a stage's result record and missions, and build a minimal hero or stage
 * object in code. Tests then feed kills, damage and clears straight into ResultMgr and MissionMgr
 * and read the result panel back as screen text. Outcome builds a throwaway stage and captures its
 * StageMgr success and failure events as a string. ResultScreen has to follow a GoToResult call,
 * because it waits for the result panel to appear.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class ResultAndMissionTests : EngineTest
    {
        /// <summary>
        /// Scene path of the result panel; Star and the screen assertions build their child paths
        /// on it.
        /// </summary>
        const string Result = "UIRootMain4/ResultPanel";

        static GameMgr Boot()
        {
            // Set before booting, so the boot runs with a sign-in that succeeds.
            Local.signInSucceeds = true;
            BootToHome();
            return Singleton<GameMgr>.Instance;
        }

        static GameMgr PlayStage(int stageID)
        {
            GameMgr gm = Singleton<GameMgr>.Instance;
            // Readies the result record and the stage's own missions from the stage's data row
            // before any kill, damage or clear is written. Tests call it again for each new round.
            gm.savedData.SetCurrentStageID(stageID);
            StageProperty spty = gm.dataMgr.GetStagePropertyByID(stageID);
            gm.resultMgr.BeginToCollectRecord(spty);
            gm.missionMgr.ReadyStageMissions(spty.missionIDs);
            return gm;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        static HeroPropertyCache PutHero(GameMgr gm)
        {
            GameObject hero = new GameObject("Hero");
            // The hero is built inactive, and Unity defers Awake of components added to an
            // inactive object until SetActive(true). By then every child and component below is
            // already in place.
            hero.SetActive(false);
            GameObject anim = Child(hero, "Anim");
            anim.AddComponent<Animator>();
            anim.AddComponent<SkinnedMeshRenderer>();
            GameObject gun = Child(Child(hero, "Holster"), "Gun");
            gun.SetActive(false);
            // The holster's current ranged weapon is wired by hand to the gun, which stays
            // inactive.
            gun.transform.parent.gameObject.AddComponent<Holster>().curRngWpn = gun.AddComponent<RngWpn>();
            Child(Child(hero, "SkillCommander"), "ThrowGrenade").AddComponent<SkillThrowGrenade>();
            hero.transform.Find("SkillCommander").gameObject.AddComponent<SkillCommander>();
            HeroPropertyCache hpc = hero.AddComponent<HeroPropertyCache>();
            hero.AddComponent<HeroBehaviour>();
            hero.SetActive(true);
            // GameMgr.heroPropertyCache is assigned through reflection, so code reaching the hero
            // through GameMgr finds this one.
            typeof(GameMgr).GetProperty("heroPropertyCache").SetValue(gm, hpc);
            return hpc;
        }

        /// <summary>
        /// Makes a tagged child holding a trigger BoxCollider plus a component of type T. It is
        /// used for the stage's escape areas and the escaper's damage and existence colliders.
        /// </summary>
        static GameObject Trigger<T>(GameObject parent, string name, string tag) where T : Component
        {
            GameObject go = Child(parent, name);
            go.tag = tag;
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.AddComponent<T>();
            return go;
        }

        static string Outcome(int stageID, System.Action<StageMgr> play)
        {
            GameMgr gm = Singleton<GameMgr>.Instance;
            GameObject stage = new GameObject("Stage");
            // Inactive while built, so StageMgr wakes only after HeroPos and both escape areas
            // exist.
            stage.SetActive(false);
            Child(stage, "HeroPos");
            Trigger<PropEscapeArea>(stage, "EscapeArea", "Untagged");
            Trigger<PropEscapeAreaForZombie>(stage, "ZombieEscapeArea", "Untagged");
            StageMgr sm = stage.AddComponent<StageMgr>();
            stage.SetActive(true);
            // Assigned through reflection so GameMgr hands out this StageMgr.
            typeof(GameMgr).GetProperty("stageMgr").SetValue(gm, sm);
            sm.StartCoroutine(sm.Ready(gm.dataMgr.GetStagePropertyByID(stageID)));
            // Stays "play" when neither StageMgr event fires in the simulated time around the play
            // step.
            string outcome = "play";
            sm.onStageSuccess += () => outcome = "success";
            sm.onStageFailure += () => outcome = "failure";
            // One second lets the Ready coroutine run before play acts on the stage.
            Engine.RunFor(1f);
            play(sm);
            Engine.RunFor(1f);
            // Unity defers Destroy to the end of the frame, so the tick removes the stage before
            // the next Outcome call builds another.
            Object.Destroy(stage);
            Engine.Tick();
            return outcome;
        }

        static void Kill(StageMgr sm, GameEnums type, int id, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Each kill is polled separately with a count of one, so Kill(sm, type, id, 15)
                // makes 15 polls.
                sm.Poll(new ArgsByKilledZombie { killedZombieType = type, killedZombieID = id, killedZombieCount = 1 });
            }
        }

        static void Enter(StageMgr sm, string area, Collider c)
        {
            // Calls OnTriggerEnter on the named child directly with the given collider, so no
            // physics step is needed to enter the area.
            sm.transform.Find(area).SendMessage("OnTriggerEnter", c);
        }

        static string ResultScreen()
        {
            // The first wait is not checked and lets a panel from an earlier round close. The
            // second must see the new panel within 20 s. The panel then runs 5 more seconds before
            // its text is read.
            Engine.RunUntil(() => GameObject.Find(Result) == null, 20f);
            Assert.True(Engine.RunUntil(() => GameObject.Find(Result) != null, 20f));
            Engine.RunFor(5f);
            return Player.Screen();
        }

        static bool Star(int n)
        {
            // GameObject.Find returns only active objects, so a star counts as shown only while
            // its sprite is active.
            return GameObject.Find(Result + "/Missions/Mission" + n + "/SpriteStar") != null;
        }

        [Fact]
        public void ClearedStageShowsItsResultAndKeepsTheCreditAcrossARestart()
        {
            Boot();
            GameMgr gm = PlayStage(1010);
            // Item 6001 is added as a buff reward before the result, and the screen shows it as
            // separate BuffBonus lines for EXP and bill.
            gm.resultMgr.AddBuffRewardItem(gm.dataMgr.GetItemDataByID<ItemData>(6001));
            for (int i = 0; i < 20; i++)
            {
                gm.resultMgr.CountKilledZombie(GameEnums.eZombieWalker);
                gm.missionMgr.WriteAboutKillZombie(GameEnums.eZombieWalker, GameEnums.eDamageOwnerBullet, GameEnums.eGunPistol);
            }
            gm.resultMgr.EarnSoftCurrency(100);
            gm.missionMgr.WriteAboutHeroDamage(40, 100);
            gm.missionMgr.WriteAboutStageClear(1010, 200f);
            // GoToResult(true, true) leads to the "Stage Clear!" title; the failure test passes
            // false as the second argument and gets "Stage Failed".
            gm.resultMgr.GoToResult(true, true);

            string screen = ResultScreen();
            Assert.Contains("LabelResultTitle: Stage Clear!", screen);
            Assert.Contains("EXP/LabelClearBonusEXP: 50", screen);
            Assert.Contains("EXP/LabelBuffBonusEXP: 25", screen);
            Assert.Contains("EXP/LabelResultEXP: 75", screen);
            Assert.Contains("Bill/LabelEarnedBill: 100", screen);
            Assert.Contains("Bill/LabelBuffBonusBill: 200", screen);
            Assert.Contains("Bill/LabelResultBill: 600", screen);
            Assert.Contains("Mission1/LabelMissionName: Kill 20 zombies (any weapon)", screen);
            // Only the first mission's star shows; the other two stay off.
            Assert.True(Star(1));
            Assert.False(Star(2));
            Assert.False(Star(3));
            Assert.Contains("LabelSoftCurrency: 800", screen);

            // The more-bonus button must open the shop on its buff type, read from UIShopPanel's
            // private openedShopType field.
            Player.Execute("click " + Result + "/BtnMoreBonus");
            UIShopPanel shop = GameObject.Find("UIRootMain4/ShopPanel").GetComponent<UIShopPanel>();
            Assert.Equal(GameEnums.eShopBuff, typeof(UIShopPanel).GetField("openedShopType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shop));

            // After quitting and resetting the engine, the reboot must show the same soft currency
            // and keep mission 1 completed in saved data.
            Player.Execute("quit");
            ResetEngine();
            Assert.Contains("LabelSoftCurrency: 800", BootToHome());
            Assert.True(Singleton<GameMgr>.Instance.savedData.IsCompletionMission(1));
        }

        [Fact]
        public void EveryThirdFailureOffersTheRecommendedWeaponAndTheResultLeadsOnToTheMap()
        {
            Boot();
            string screen = null;
            // Three failed rounds of stage 1020, each earning 40, so the last screen shows 3 × 40
            // = 120 soft currency.
            for (int i = 0; i < 3; i++)
            {
                GameMgr gm = PlayStage(1020);
                PutHero(gm);
                gm.resultMgr.EarnSoftCurrency(40);
                gm.resultMgr.GoToResult(true, false);
                screen = ResultScreen();
                // The weapon popup must appear only on the third failure (i == 2), not on the
                // first two.
                Assert.Equal(i == 2, GameObject.Find("UIRootMain4/CommonPopup") != null);
                if (i == 1)
                {
                    // On the second round the back-to-map button is checked to open the map panel.
                    Player.Execute("click " + Result + "/BtnBackToMap");
                    Assert.NotNull(GameObject.Find("UIRootMain4/MapPanel"));
                }
            }

            Assert.Contains("LabelResultTitle: Stage Failed", screen);
            Assert.Contains("Bill/LabelClearBonusBill: 0", screen);
            Assert.Contains("LabelSoftCurrency: 120", screen);
            Assert.Contains("CommonPopup/LabelTitle: New weapon", screen);
            // Confirming the popup closes it and opens the weapon panel.
            Player.Execute("click UIRootMain4/CommonPopup/BtnConfirm");
            Assert.Null(GameObject.Find("UIRootMain4/CommonPopup"));
            Assert.NotNull(GameObject.Find("UIRootMain4/WeaponPanel"));
        }

        [Fact]
        public void KicksAndThrowsReachTheStageMissions()
        {
            Boot();
            GameMgr gm = PlayStage(2050);
            HeroPropertyCache hpc = PutHero(gm);
            // OnKickResult is private, so it is invoked through reflection. Each call reports a
            // kick on a walker, with null as the second argument.
            MethodInfo onKickResult = typeof(HeroBehaviour).GetMethod("OnKickResult", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < 10; i++)
            {
                onKickResult.Invoke(hpc.beh, new object[] { GameEnums.eZombieWalker, null });
            }
            for (int i = 0; i < 3; i++)
            {
                // Each of the three throws must be accepted, with 1.1 s of play after each.
                Assert.True(hpc.beh.TryThrow());
                Engine.RunFor(1.1f);
            }

            var completed = gm.missionMgr.GetCompletedMissionStage().ConvertAll(cm => cm.missionID);
            // Stage 2050's completed missions must be exactly 7 and 15, in that order.
            Assert.Equal(new[] { 7, 15 }, completed);
        }

        [Fact]
        public void OnACommaDecimalDeviceTheDataAndTheDamageMissionKeepTheirDecimals()
        {
            CultureInfo device = CultureInfo.CurrentCulture;
            // German culture uses a comma as the decimal separator. The device culture is saved
            // and put back in finally, so later tests run under it.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Boot();
                // Closes the common popup, then goes through the map to stage 1-1, whose third
                // mission text must keep its 50%.
                Player.Execute("click UIRootMain4/CommonPopup/BtnClose");
                Player.Execute("click UIRootMain4/BottomMenu/goBtnMap");
                Player.Execute("click UIRootMain4/MapPanel/StageScrollView/Grid/1-1");
                Player.Execute("click UIRootMain4/MapPanel/BtnSelect");
                Engine.RunFor(1f);
                Assert.Contains("Mission3/LabelMissionName: Clear taking less than 50% damage", Player.Screen());

                GameMgr gm = PlayStage(1010);
                // Weapon 1201's cool time must read as 0.5 under the comma culture.
                Assert.Equal(0.5f, gm.dataMgr.GetItemDataByID<WeaponMeleeData>(1201).coolTime);
                // Only damage is written, with no stage clear, and no mission may be completed by
                // it.
                gm.missionMgr.WriteAboutHeroDamage(40, 100);
                Assert.Empty(gm.missionMgr.GetCompletedMissionStage());
            }
            finally
            {
                CultureInfo.CurrentCulture = device;
            }
        }

        [Fact]
        public void KillRulesEndOnTheirCountsTimeAndEscaper()
        {
            // The hero is put in its stand status. The escaper is a zombie object with damage and
            // existence trigger children, placed at x = 100, with a property of id 112 and the
            // escaper type.
            HeroPropertyCache hpc = PutHero(Boot());
            hpc.beh.IncludeStatus(HeroStatus.eHeroStatusStand);
            GameObject escaper = new GameObject("Escaper");
            Child(escaper, "Anim").AddComponent<Animator>().gameObject.AddComponent<SkinnedMeshRenderer>();
            Trigger<BoxCollider>(escaper, "ColliderDamage", "MonsterDamage");
            GameObject existence = Trigger<BoxCollider>(escaper, "ColliderExistence", "MonsterExistence");
            escaper.transform.position = new Vector3(100f, 0f, 0f);
            escaper.AddComponent<ZombiePropertyCache>().pty = new ZombieProperty { id = 112, zombieType = GameEnums.eZombieEscaper };

            // Stage 1020: 15 walker kills win. 14 walker kills plus 5 robber kills still end in
            // failure once 120 s pass, so the robbers do not make up the walker count.
            Assert.Equal("success", Outcome(1020, sm => Kill(sm, GameEnums.eZombieWalker, 101, 15)));
            Assert.Equal("failure", Outcome(1020, sm =>
            {
                Kill(sm, GameEnums.eZombieWalker, 101, 14);
                Kill(sm, GameEnums.eZombieRobber, 110, 5);
                Engine.RunFor(120f);
            }));
            // Stage 1030: 9 walker kills leave the stage in play, and 10 win.
            Assert.Equal("play", Outcome(1030, sm => Kill(sm, GameEnums.eZombieWalker, 101, 9)));
            Assert.Equal("success", Outcome(1030, sm => Kill(sm, GameEnums.eZombieWalker, 101, 10)));
            // Stage 2010: killing the escaper wins, while its existence collider entering the
            // zombie escape area loses.
            Assert.Equal("success", Outcome(2010, sm => Kill(sm, GameEnums.eZombieEscaper, 112, 1)));
            Assert.Equal("failure", Outcome(2010, sm => Enter(sm, "ZombieEscapeArea", existence.GetComponent<Collider>())));
        }

        [Fact]
        public void StageMissionsCountOnlyTheKillsControlsAndBoostsTheyName()
        {
            Boot();
            MissionMgr missions = Singleton<GameMgr>.Instance.missionMgr;
            // Readies missions 2, 3, 5 and 8 directly, without a stage.
            missions.ReadyStageMissions(new List<int> { 2, 3, 5, 8 });
            // Each of the ten rounds writes a walker killed by pistol bullet, a runner killed by
            // kick, a runner killed by an eGunSG bullet, and a reload. One swap and one use each
            // of the primary and secondary range slots follow.
            for (int i = 0; i < 10; i++)
            {
                missions.WriteAboutKillZombie(GameEnums.eZombieWalker, GameEnums.eDamageOwnerBullet, GameEnums.eGunPistol);
                missions.WriteAboutKillZombie(GameEnums.eZombieRunner, GameEnums.eDamageOwnerKick, GameEnums.None);
                missions.WriteAboutKillZombie(GameEnums.eZombieRunner, GameEnums.eDamageOwnerBullet, GameEnums.eGunSG);
                missions.WriteAboutControl(GameEnums.eControlReload);
            }
            missions.WriteAboutControl(GameEnums.eControlSwap);
            missions.WriteAboutUse(GameEnums.eSlotRangePrimary);
            missions.WriteAboutUse(GameEnums.eSlotRangeSecondary);
            // Of these writes, only mission 3 is reported completed.
            Assert.Equal(new[] { 3 }, missions.GetCompletedMissionStage().ConvertAll(cm => cm.missionID));

            // An ExGear boost use and ten kick kills on walkers then complete 2 and 8, and mission
            // 3 no longer appears in the list.
            missions.WriteAboutUse(GameEnums.eBoostExGear);
            for (int i = 0; i < 10; i++)
            {
                missions.WriteAboutKillZombie(GameEnums.eZombieWalker, GameEnums.eDamageOwnerKick, GameEnums.None);
            }
            Assert.Equal(new[] { 2, 8 }, missions.GetCompletedMissionStage().ConvertAll(cm => cm.missionID));

            // After readying the same missions again, three swaps complete mission 5, which the
            // single earlier swap had not.
            missions.ReadyStageMissions(new List<int> { 2, 3, 5, 8 });
            missions.WriteAboutControl(GameEnums.eControlSwap);
            missions.WriteAboutControl(GameEnums.eControlSwap);
            missions.WriteAboutControl(GameEnums.eControlSwap);
            Assert.Equal(new[] { 5 }, missions.GetCompletedMissionStage().ConvertAll(cm => cm.missionID));
        }

        [Fact]
        public void SecondClearLevelsUpWithItsRewardAndThirdAsksForARating()
        {
            Boot();
            var screens = new List<string>();
            // Three clears of stage 1010, each closing whatever popup is open through its OK and
            // Close buttons before the next round.
            for (int i = 0; i < 3; i++)
            {
                PlayStage(1010).resultMgr.GoToResult(true, true);
                screens.Add(ResultScreen());
                Player.Execute("click UIRootMain4/CommonPopup/BtnOK");
                Player.Execute("click UIRootMain4/CommonPopup/BtnClose");
            }
            // First clear: no popup. Second: a level-up popup with a reward of 1000 and 1600 soft
            // currency. Third: the rating prompt, whose closing counts once in rateItDeniedCount.
            Assert.DoesNotContain("CommonPopup", screens[0]);
            Assert.Contains("CommonPopup/LabelTitle: Level up!", screens[1]);
            Assert.Contains("Reward/LabelRewardQty: 1000", screens[1]);
            Assert.Contains("LabelSoftCurrency: 1600", screens[1]);
            Assert.Contains("CommonPopup/LabelTitle: Enjoying the game?", screens[2]);
            Assert.Equal(1, Singleton<GameMgr>.Instance.savedData.rateItDeniedCount);

            // Back from the result panel must land on EmptyPanel, the panel the boot tests see at
            // home, with the result panel gone.
            Player.Execute("back");
            Assert.NotNull(GameObject.Find("UIRootMain4/EmptyPanel"));
            Assert.Null(GameObject.Find(Result));
        }
    }
}
