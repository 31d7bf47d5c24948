/*
 * Plays stages in the play scene and checks pause, retry, revival, stage failure, the first-stage
 * tutorial, auto-play and the HUD, reading scene objects, the GameMgr's saved data and captured
 * log lines. The static constructor subscribes once to the log into a shared list, and each
 * instance constructor clears it, so a test sees only its own lines. Play sets the stage ID before
 * TryPlayStage loads the scene, then WaitForStage waits for loading to end and the play panel to
 * appear. ResultScreen waits for the lobby's result panel and returns the screen text after five
 * more seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class PlayPauseDeathTutorialTests : EngineTest
    {
        const string Root = "UIRootPlay5/";
        static readonly List<string> log = new List<string>();

        /// <summary>
        /// A static constructor runs once per type, so the handler is added only once; adding it
        /// per instance would stack duplicate handlers.
        /// </summary>
        static PlayPauseDeathTutorialTests()
        {
            Debug.logged += (text, type) => log.Add(text);
        }

        public PlayPauseDeathTutorialTests()
        {
            log.Clear();
        }

        static GameMgr Boot()
        {
            // Sign-in is set to succeed before booting, so the game reaches home signed in.
            Local.signInSucceeds = true;
            BootToHome();
            return Singleton<GameMgr>.Instance;
        }

        static GameMgr Play(GameMgr gm, int stageID)
        {
            gm.savedData.SetCurrentStageID(stageID);
            Assert.True(gm.TryPlayStage("Scene_Ep3_Fix", 5));
            WaitForStage();
            return gm;
        }

        static void WaitForStage()
        {
            Assert.True(Engine.RunUntil(() => !SceneLoader.isLoading && GameObject.Find(Root + "PlayPanel") != null, 30f));
            // One extra second lets the stage settle before any input.
            Engine.RunFor(1f);
        }

        /// <summary>
        /// Unlike the lobby helpers, it takes full paths, asserts that the object exists and
        /// ignores the harness reply.
        /// </summary>
        static void Click(string path)
        {
            Assert.NotNull(GameObject.Find(path));
            Player.Execute("click " + path);
        }

        static string ResultScreen()
        {
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIRootMain4/ResultPanel") != null, 30f));
            Engine.RunFor(5f);
            return Player.Screen();
        }

        [Fact]
        public void PauseResumesAfterItsCountdownRetriesForStaminaAndReturnsToTheMainScene()
        {
            GameMgr gm = Play(Boot(), 1010);
            int stamina = gm.savedData.stamina;

            Click(Root + "PlayPanel/BtnPause");
            // Pausing freezes time with a time scale of 0.
            Assert.Equal(0f, Time.timeScale);
            // Resume starts a countdown: after 2 s it shows 2, and by 4 s the panel is gone and
            // time runs again.
            Click(Root + "PausePanel/BtnResume");
            Engine.RunFor(2f);
            Assert.Contains("PausePanel/LabelPauseCount: 2", Player.Screen());
            Engine.RunFor(2f);
            Assert.Null(GameObject.Find(Root + "PausePanel"));
            Assert.Equal(1f, Time.timeScale);

            // The back key pauses as well; two retries remain.
            Player.Execute("back");
            Assert.Contains("PausePanel/BtnRetry/LabelRetryCount: 2", Player.Screen());
            Click(Root + "PausePanel/BtnRetry");
            WaitForStage();
            // A retry costs 3 stamina and logs a retry event for stage 1010.
            Assert.Equal(stamina - 3, gm.savedData.stamina);
            Assert.Contains(log, l => l.Contains("StageStats/StageRetry/1010"));

            Click(Root + "PlayPanel/BtnPause");
            // One retry is left after using one.
            Assert.Contains("PausePanel/BtnRetry/LabelRetryCount: 1", Player.Screen());
            Click(Root + "PausePanel/BtnReturnToMain");
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIRootMain4/EmptyPanel") != null, 30f));
            // Returning to main records no result and logs a cancel close.
            Assert.False(gm.resultMgr.HasFlag(ResultFlags.eResultFlagHas));
            Assert.Contains(log, l => l.Contains("StageStats/StageCloseToCancel/1010"));
        }

        [Fact]
        public void DeadHeroRevivesForSkullCoinsNotThroughAnUnpaidPurchaseThenRetiresToTheFailureResult()
        {
            GameMgr gm = Play(Boot(), 1030);
            HeroPropertyCache hpc = gm.heroPropertyCache;
            // The hero is left uncontrolled until it dies, with a limit of 120 s.
            Assert.True(Engine.RunUntil(() => hpc.health.IsDead(), 120f));
            Engine.RunFor(4f);
            // The revive panel appears between 4 and 5.5 s after death, and the first revive costs
            // 5 hard currency.
            Assert.Null(GameObject.Find(Root + "ReviveOrRetryPanel"));
            Engine.RunFor(1.5f);
            Assert.Contains("BtnRevive/LabelHardCurrency: -5", Player.Screen());

            Click(Root + "ReviveOrRetryPanel/BtnRevive");
            Engine.RunFor(1f);
            // With no hard currency, pressing revive requests a purchase instead, and the hero
            // stays dead.
            Assert.Contains(log, l => l.Contains("purchase requested revive_pack"));
            Assert.True(hpc.health.IsDead());
            Assert.False(GameObject.Find(Root + "ReviveOrRetryPanel/ConsumeWall"));

            gm.savedData.AddHardCurrency(5);
            // With 5 added, reviving spends all of it, restores full health and closes the panel.
            Click(Root + "ReviveOrRetryPanel/BtnRevive");
            Assert.False(hpc.health.IsDead());
            Assert.Equal(hpc.health.maxHealthAmt, hpc.health.healthAmt);
            Assert.Equal(0, gm.savedData.hardCurrency);
            Assert.Null(GameObject.Find(Root + "ReviveOrRetryPanel"));

            Assert.True(Engine.RunUntil(() => hpc.health.IsDead(), 120f));
            Engine.RunFor(6f);
            string screen = Player.Screen();
            // On the second death the cost rises to 15 and the revival count shows 2.
            Assert.Contains("BtnRevive/LabelHardCurrency: -15", screen);
            Assert.Contains("BtnRevive/LabelRevivalCount: 2", screen);
            Click(Root + "ReviveOrRetryPanel/BtnRetire");

            Assert.Contains("LabelResultTitle: Stage Failed", ResultScreen());
            // Retiring to the failure result shows no interstitial ad.
            Assert.DoesNotContain(AndroidPlugins.calls, c => c.Contains("showInterstitial"));
            Assert.Contains(log, l => l.Contains("StageStats/HeroRevive/1030"));
            Assert.Contains(log, l => l.Contains("StageStats/StageCloseToFail/1030"));
        }

        [Fact]
        public void StageFailurePanelRetriesForStaminaAndRetiresToTheFailureResult()
        {
            GameMgr gm = Boot();
            // Setting the second clear argument of stage 1020 to "5" before playing makes the
            // failure panel appear within the 30 s waits below.
            gm.dataMgr.GetStagePropertyByID(1020).clearArgs[1] = "5";
            Play(gm, 1020);
            int stamina = gm.savedData.stamina;
            // The first round retries, which costs 3 stamina and replays the stage; the second
            // round retires to the failure result.
            for (int i = 0; i < 2; i++)
            {
                Assert.True(Engine.RunUntil(() => GameObject.Find(Root + "StageFailurePanel") != null, 30f));
                // The failure panel pauses time and has requested an interstitial load.
                Assert.Equal(0f, Time.timeScale);
                Assert.Contains(AndroidPlugins.calls, c => c.Contains("loadInterstitial"));
                Click(Root + "StageFailurePanel/" + (i == 0 ? "BtnRetry" : "BtnRetire"));
                if (i == 0)
                {
                    WaitForStage();
                    Assert.Equal(stamina - 3, gm.savedData.stamina);
                }
            }
            Assert.Contains("LabelResultTitle: Stage Failed", ResultScreen());
        }

        [Fact]
        public void FirstPlayOfTheFirstStageTeachesItsControlsOnce()
        {
            GameMgr gm = Play(Boot(), 1010);
            Transform kit = GameObject.Find(Root + "TutorKit").transform;
            // The first play of 1010 counts tutorial 1 exactly once.
            Assert.Equal(1, gm.savedData.CountTutorial(1));
            GameObject moveArrow = kit.Find("SpriteArrow(Clone)").gameObject;
            Assert.True(moveArrow.activeSelf);
            Player.Execute("press " + Root + "PlayPanel/TriggerRight");
            Engine.RunFor(2f);
            Player.Execute("release " + Root + "PlayPanel/TriggerRight");
            // Holding right for 2 s completes the move step. The arrow is destroyed, and Unity's
            // overloaded bool then yields false.
            Assert.False(moveArrow);

            UIFollower[] fireMarks = kit.GetComponentsInChildren<UIFollower>().Where(f => f.name == "SpriteFire(Clone)").ToArray();
            Assert.NotEmpty(fireMarks);
            UIFollower mark = fireMarks[0];
            // Each fire mark follows a zombie, and its search key equals that zombie's instance
            // ID.
            ZombiePropertyCache walker = gm.stageMgr.activeZombies.First(z => z.gameObject.GetInstanceID() == mark.searchKey);
            Vector3 at = walker.transform.position;
            // Moving the zombie 20 units away hides its mark, and moving it back shows the mark
            // again.
            walker.transform.position = at + new Vector3(20f, 0f, 0f);
            Engine.RunFor(0.1f);
            Assert.False(mark.goSprite.activeSelf);
            walker.transform.position = at;
            Engine.RunFor(0.1f);
            Assert.True(mark.goSprite.activeSelf);

            Click(Root + "PlayPanel/BtnPause");
            Click(Root + "PausePanel/BtnRetry");
            WaitForStage();
            // After a retry, the tutorial kit must have exactly 6 children.
            Assert.Equal(6, GameObject.Find(Root + "TutorKit").transform.childCount);
        }

        [Fact]
        public void AutoPlayClearsTheFirstStageAndItsMissionStarsShowOnTheResultAndMap()
        {
            GameMgr gm = Play(Boot(), 1010);
            HeroPropertyCache hpc = gm.heroPropertyCache;
            // Auto-play runs until the hero passes x = 3; the second press stops it and clears its
            // machine, and the third resumes it to the clear.
            Click(Root + "BtnAutoPlay");
            Assert.True(Engine.RunUntil(() => hpc.transform.position.x > 3f, 20f));
            Click(Root + "BtnAutoPlay");
            Assert.Null(hpc.autoPlay.machine);
            Click(Root + "BtnAutoPlay");

            Assert.Contains("LabelResultTitle: Stage Clear!", ResultScreen());
            // Stars come from each mission's saved completion, and at least one mission must be
            // complete.
            bool[] stars = gm.dataMgr.GetStagePropertyByID(1010).missionIDs.Select(id => gm.savedData.IsCompletionMission(id)).ToArray();
            Assert.Contains(true, stars);
            for (int i = 0; i < 3; i++)
            {
                // The result panel shows a star sprite exactly for the completed missions among
                // the first three.
                Assert.Equal(stars[i], GameObject.Find("UIRootMain4/ResultPanel/Missions/Mission" + (i + 1) + "/SpriteStar") != null);
            }
            Click("UIRootMain4/ResultPanel/BtnBackToMap");
            Engine.RunFor(1f);
            UIStageItem1 item = GameObject.Find("UIRootMain4/MapPanel/StageScrollView/Grid/1-1").GetComponent<UIStageItem1>();
            // The 1-1 map item enables the same stars in the same order.
            Assert.Equal(stars, item.spriteStars.Select(s => s.enabled).ToArray());
        }

        [Fact]
        public void HudShowsBoostsReloadZombieHpBarsAndAZombieBehindOffScreen()
        {
            GameMgr gm = Boot();
            // Zombie HP labels are turned on, and boosts 3001 and 3003 are added, so the HUD lists
            // the health and armor icons in that order.
            gm.dataMgr.conf.isDebugZombieHP = true;
            gm.savedData.AddItem(3001, 1, 1);
            gm.savedData.AddItem(3003, 1, 1);
            Play(gm, 1010);
            HeroPropertyCache hpc = gm.heroPropertyCache;
            string[] icons = GameObject.Find(Root + "BoostScrollView/Grid").GetComponentsInChildren<UIBoostItemInPlay>().Select(b => b.spriteIcon.spriteName).ToArray();
            Assert.Equal(new[] { "NewUI_Play_IconBoosts_Health", "NewUI_Play_IconBoosts_Armor" }, icons);

            Assert.True(Engine.RunUntil(() => gm.stageMgr.activeZombies.Count > 0, 20f));
            ZombiePropertyCache zpc = gm.stageMgr.activeZombies[0];
            // A 10-damage pistol hit must be reflected in the zombie's "current/max" label.
            zpc.health.OnBeHit(new BeHitParams { dmgAmt = 10, dmgOwner1 = GameEnums.eDamageOwnerBullet, dmgOwner2 = GameEnums.eGunPistol });
            Assert.Contains("/LabelHP: " + zpc.health.healthAmt + "/" + zpc.health.maxHealthAmt, Player.Screen());

            Player.Execute("press " + Root + "PlayPanel/TriggerFire");
            Player.Execute("release " + Root + "PlayPanel/TriggerFire");
            Engine.RunFor(0.5f);
            // Reloading right after firing shows the reload bar within 0.3 s.
            Player.Execute("press " + Root + "PlayPanel/TriggerReload");
            Player.Execute("release " + Root + "PlayPanel/TriggerReload");
            Engine.RunFor(0.3f);
            Assert.Contains(Root + "ReloadBar/Bar: ", Player.Screen());

            // Putting the zombie 7.6 units behind the hero moves it off screen, and the left
            // counter shows 1.
            zpc.transform.position = hpc.transform.position - new Vector3(7.6f, 0f, 0f);
            Engine.RunFor(0.5f);
            Assert.Contains("ZombieLeft/LabelCount: 1", Player.Screen());
        }
    }
}
