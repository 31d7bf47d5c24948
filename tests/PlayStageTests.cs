/*
 * Plays the first stage end to end through the engine harness. Each test calls StartFirstStage,
 * then drives the hero by pressing and releasing the play panel's trigger objects through
 * Player.Execute, and checks the state of the GameMgr singleton and the screen text. Game time
 * passes only inside Engine.RunFor and Engine.RunUntil, so every check of movement, damage,
 * pickups or the result waits for one of those calls first.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlayStageTests : EngineTest
    {
        /// <summary>
        /// The trailing slash lets a trigger name be appended directly, giving paths such as
        /// "UIRootPlay5/PlayPanel/TriggerFire".
        /// </summary>
        const string Play = "UIRootPlay5/PlayPanel/";

        /// <summary>
        /// Shared setup: boots to the home screen, stores stage 1010 as the current stage, starts
        /// the play scene and waits up to 30 seconds. Both the loader must be idle and the play UI
        /// root must exist before the test continues.
        /// </summary>
        static GameMgr StartFirstStage()
        {
            BootToHome();
            GameMgr gameMgr = Singleton<GameMgr>.Instance;
            gameMgr.savedData.SetCurrentStageID(1010);
            // The call's result is asserted, so a refused start fails the test here rather than at
            // a later wait.
            Assert.True(gameMgr.TryPlayStage("Scene_Ep3_Fix", 5));
            Assert.True(Engine.RunUntil(() => !SceneLoader.isLoading && GameObject.Find("UIRootPlay5") != null, 30f));
            return gameMgr;
        }

        [Fact]
        public void TheFirstStageIsSetUpWithHeroWeaponZombiesAndHud()
        {
            GameMgr gameMgr = StartFirstStage();

            Assert.Equal(GameEnums.eClearBreak, gameMgr.stageMgr.pty.clearType);
            // A fresh magazine holds 12 rounds, and the HUD label checked below must show the same
            // count.
            Assert.Equal(12, gameMgr.heroPropertyCache.holster.curRngWpn.magRemainAmmo);
            // Passing true also counts inactive zombies under the parent, so a zombie that is
            // spawned but not yet shown still counts.
            Assert.NotEmpty(gameMgr.parentMgr.zombieParent.GetComponentsInChildren<ZombiePropertyCache>(true));
            string screen = Player.Screen();
            Assert.Contains("IndicationWidget/LabelStageTitle: Downtown", screen);
            Assert.Contains("Weapon1/LabelAmmoInMag: 12", screen);
        }

        [Fact]
        public void MoveAndFireTriggersReachTheHero()
        {
            HeroPropertyCache hpc = StartFirstStage().heroPropertyCache;
            // The starting x is taken before any input, so the movement check below is relative to
            // the spawn point.
            float x = hpc.transform.position.x;

            // Fire is tapped while Right is held, and Right is held for one second of game time.
            // The hero must cover more than 3 units in that second, and the magazine must drop
            // from 12 to 11.
            Player.Execute("press " + Play + "TriggerRight");
            Player.Execute("press " + Play + "TriggerFire");
            Player.Execute("release " + Play + "TriggerFire");
            Engine.RunFor(1f);
            Player.Execute("release " + Play + "TriggerRight");

            Assert.True(hpc.transform.position.x > x + 3f);
            Assert.Equal(11, hpc.holster.curRngWpn.magRemainAmmo);
        }

        [Fact]
        public void BulletsHurtZombiesAndZombiesLowerTheHeroHpBar()
        {
            GameMgr gameMgr = StartFirstStage();
            HeroPropertyCache hpc = gameMgr.heroPropertyCache;
            // Waits up to 20 seconds for a zombie whose x is less than 8 beyond the hero's. A
            // zombie to the hero's left also meets this test, because its difference is negative.
            Assert.True(Engine.RunUntil(() => gameMgr.stageMgr.activeZombies.Exists(z => z.transform.position.x - hpc.transform.position.x < 8f), 20f));

            // Four shots, each followed by 0.4 seconds of game time, give the bullets time to
            // reach the zombie.
            for (int i = 0; i < 4; i++)
            {
                Player.Execute("press " + Play + "TriggerFire");
                Player.Execute("release " + Play + "TriggerFire");
                Engine.RunFor(0.4f);
            }
            Assert.Contains(gameMgr.stageMgr.activeZombies, z => z.health.healthAmt < z.health.maxHealthAmt);

            Assert.True(Engine.RunUntil(() => hpc.health.healthAmt < hpc.health.maxHealthAmt, 20f));
            // The extra 0.1 seconds gives the HUD a frame to reflect the lost health before the
            // bar's fill value is read.
            Engine.RunFor(0.1f);
            Assert.True(GameObject.Find("UIRootPlay5").GetComponent<UIRootPlay5>().playerHPBar.barHP.value < 1f);
        }

        [Fact]
        public void AKilledZombieDropsBillsThatTheHeroPicksUp()
        {
            GameMgr gameMgr = StartFirstStage();
            // The drop rate is raised before the kill, so the kill below yields bills.
            gameMgr.dataMgr.conf.moneyDropRate = 100;
            Assert.True(Engine.RunUntil(() => gameMgr.stageMgr.activeZombies.Count > 0, 10f));
            ZombiePropertyCache zpc = gameMgr.stageMgr.activeZombies[0];

            // 1000 damage kills the zombie in one hit. The bullet and pistol owners mark it as a
            // gunshot kill.
            zpc.health.OnBeHit(new BeHitParams { dmgAmt = 1000, dmgOwner1 = GameEnums.eDamageOwnerBullet, dmgOwner2 = GameEnums.eGunPistol });
            Engine.RunFor(1f);
            // Walking right carries the hero over the dropped bills. The test then waits until the
            // earned currency is above zero.
            Player.Execute("press " + Play + "TriggerRight");
            Assert.True(Engine.RunUntil(() => gameMgr.resultMgr.earnedSoftCurrency.GetValue() > 0, 10f));

            Assert.Equal(1, gameMgr.resultMgr.killCounter[zpc.pty.zombieType]);
            Assert.Contains("CurrencyWidget/LabelCurrency: " + gameMgr.resultMgr.earnedSoftCurrency.GetValue(), Player.Screen());
        }

        [Fact]
        public void ReachingTheEscapeAreaClearsTheStageAndHandsTheResultToTheMainScene()
        {
            GameMgr gameMgr = StartFirstStage();
            // The saved balance is taken before play, so the payout can be measured against it.
            long bills = gameMgr.savedData.softCurrency;

            Player.Execute("press " + Play + "TriggerRight");
            Assert.True(Engine.RunUntil(() => gameMgr.stageMgr.strategy.state == StageState.eSuccess, 30f));
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIRootMain4/ResultPanel") != null, 20f));

            Assert.True(gameMgr.resultMgr.HasFlag(ResultFlags.eResultFlagHas | ResultFlags.eResultFlagSuccess));
            // The saved balance must grow by at least the bills picked up plus 300.
            Assert.True(gameMgr.savedData.softCurrency >= bills + gameMgr.resultMgr.earnedSoftCurrency.GetValue() + 300);
            Assert.Equal(50, gameMgr.resultMgr.clearBonusEXP.GetValue());
        }
    }
}
