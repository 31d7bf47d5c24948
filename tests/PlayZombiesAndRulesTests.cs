/*
 * Tests single zombie kinds and the stage rules end to end, entering each stage through the real
 * home-screen UI. PlayStage clicks through to a running stage and by default switches off the
 * SpawnerZombiePivotTarget, so only zombies made by Spawn appear. Spawn, Tap, Kill and WalkTo set
 * up each situation. Outcome runs the stage until it leaves ePlay and returns the state joined to
 * the screen text, which the rule tests match. ResetEngine lets one test play a stage a second
 * time from scratch.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class PlayZombiesAndRulesTests : EngineTest
    {
        const string Panel = "UIRootPlay5/PlayPanel/";

        /// <summary>
        /// The GameMgr singleton and its hero are read again on every access, so after ResetEngine
        /// these properties refer to the new game.
        /// </summary>
        static GameMgr gm
        {
            get { return Singleton<GameMgr>.Instance; }
        }

        static HeroPropertyCache hero
        {
            get { return gm.heroPropertyCache; }
        }

        /// <summary>
        /// Boots with sign-in set to succeed and stores stageID. It then closes the home popup,
        /// opens the ready panel, waits one second and starts. The stage counts as ready when the
        /// play panel exists and the hero is set, with up to 60 seconds allowed.
        /// </summary>
        static StageMgr PlayStage(int stageID, bool quiet = true)
        {
            Local.signInSucceeds = true;
            BootToHome();
            gm.savedData.SetCurrentStageID(stageID);
            Player.Execute("click UIRootMain4/CommonPopup/BtnClose");
            Player.Execute("click UIRootMain4/BottomMenu/goBtnReady");
            Engine.RunFor(1f);
            Player.Execute("click UIRootMain4/ReadyPanel/BtnStart");
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIRootPlay5/PlayPanel") != null && null != hero, 60f));
            // With quiet on, the pivot spawner object is deactivated so no zombies arrive on their
            // own. The hunt and defence tests pass false because they need arrivals to kill.
            if (quiet)
            {
                gm.stageMgr.GetComponentInChildren<SpawnerZombiePivotTarget>().gameObject.SetActive(false);
            }
            Engine.RunFor(1f);
            return gm.stageMgr;
        }

        static ZombiePropertyCache Spawn(GameEnums kind, float dx)
        {
            int before = Object.FindObjectsOfType<ZombiePropertyCache>().Length;
            Vector3 pos = hero.transform.position + new Vector3(dx, 0f, 0f);
            // The yaw faces the new zombie toward the hero. At dx 3 it stands to the right with
            // yaw -90, whose forward is -x.
            gm.stageMgr.GenerateZombieBy(kind, pos, Quaternion.Euler(0f, dx > 0f ? -90f : 90f, 0f), 1, 0f, 0f, null);
            ZombiePropertyCache made = null;
            // The assignment inside the lambda keeps the newest living zombie of that kind. That
            // zombie is returned after a further 0.1 seconds.
            Assert.True(Engine.RunUntil(() => null != (made = gm.stageMgr.activeZombies.LastOrDefault(z => z.pty.zombieType == kind && !z.health.IsDead())), 5f));
            Engine.RunFor(0.1f);
            return made;
        }

        /// <summary>
        /// Press and release are each followed by 0.1 seconds, so the game sees one short tap.
        /// </summary>
        static void Tap(string trigger)
        {
            Player.Execute("press " + Panel + trigger);
            Engine.RunFor(0.1f);
            Player.Execute("release " + Panel + trigger);
            Engine.RunFor(0.1f);
        }

        static float X(Component c)
        {
            return c.transform.position.x;
        }

        [Fact]
        public void BiterHoldsAndBitesTheHeroUntilItsKeysAreTappedFree()
        {
            PlayStage(1010);
            ZombiePropertyCache biter = Spawn(GameEnums.eZombieBiter, 3f);

            // A biter spawned 3 units away must grab the hero and drain health over two seconds.
            // Ten kick taps must then free the hero and clear its grapple flag.
            Assert.True(Engine.RunUntil(() => hero.beh.HasStatus(HeroStatus.eHeroStatusBeGrapple), 10f));
            int hp = hero.health.healthAmt;
            Engine.RunFor(2f);
            Assert.True(hero.health.healthAmt < hp);
            for (int i = 0; i < 10; i++)
            {
                Tap("TriggerKick");
            }

            Assert.True(Engine.RunUntil(() => !hero.beh.HasStatus(HeroStatus.eHeroStatusBeGrapple), 2f));
            Assert.False(biter.anim.GetBool(ZombieAIBase.hashIsGrapple));
        }

        /// <summary>
        /// Deals exactly the zombie's maximum health as a pistol bullet hit. A zombie killed this
        /// way (a boomer in the test below) must leave a head.
        /// </summary>
        static void Kill(ZombiePropertyCache zpc)
        {
            zpc.health.OnBeHit(new BeHitParams { dmgOwner1 = GameEnums.eDamageOwnerBullet, dmgOwner2 = GameEnums.eGunPistol, dmgAmt = zpc.health.maxHealthAmt });
        }

        [Fact]
        public void BoomerExplodesBesideTheHeroAndWhenShotDeadDropsAHeadThatAKickThrowsAtZombies()
        {
            PlayStage(1010);
            int hp = hero.health.healthAmt;
            ZombiePropertyCache boomer = Spawn(GameEnums.eZombieBoomer, 3f);

            // A boomer spawned 3 units away dies by exploding, which hurts the hero under the
            // boomer-explosion owner and leaves no head.
            Assert.True(Engine.RunUntil(() => boomer.health.IsDead(), 10f));
            Engine.RunFor(0.1f);
            Assert.True(hero.health.healthAmt < hp);
            Assert.Equal(GameEnums.eDamageOwnerBoomerExplosion, hero.health.beHitParams.dmgOwner1);
            Assert.Null(Object.FindObjectOfType<BoomerHead>());

            Engine.RunFor(3f);
            // A second boomer, 8 units off and shot dead by Kill, must leave a BoomerHead.
            Kill(Spawn(GameEnums.eZombieBoomer, 8f));
            BoomerHead head = Object.FindObjectOfType<BoomerHead>();
            Assert.NotNull(head);
            Engine.RunFor(1.5f);
            // The hero is placed one unit left of the head, so the kick sends it right toward the
            // walker spawned 4 units further on. The walker's hit must be recorded under the kick
            // owner.
            hero.transform.position = new Vector3(X(head) - 1f, 0f, 0f);
            ZombiePropertyCache walker = Spawn(GameEnums.eZombieWalker, 4f);
            Tap("TriggerKick");
            Engine.RunFor(1f);
            Assert.True(walker.health.healthAmt < walker.health.maxHealthAmt);
            Assert.Equal(GameEnums.eDamageOwnerKick, walker.health.beHitParams.dmgOwner2);
        }

        [Fact]
        public void ThrowerProjectileHurtsTheHeroAndAKickSendsItBackAtTheZombies()
        {
            PlayStage(1010);
            Spawn(GameEnums.eZombieThrower, 8f);
            ThrowerProjectile tp = null;
            Assert.True(Engine.RunUntil(() => null != (tp = Object.FindObjectOfType<ThrowerProjectile>()), 10f));
            int hp = hero.health.healthAmt;
            // The projectile deactivates once it has hit the hero; the test waits for that and
            // checks the hero lost health.
            Assert.True(Engine.RunUntil(() => !tp.gameObject.activeSelf, 5f));
            Assert.True(hero.health.healthAmt < hp);

            Assert.True(Engine.RunUntil(() => tp.gameObject.activeSelf, 10f));
            // The hero steps 3 units left before the next projectile reaches step 0, then is
            // placed 1.2 units left of it. The kick must move it to step 1 and hurt the walker
            // while the hero loses nothing.
            hero.transform.position += new Vector3(-3f, 0f, 0f);
            Assert.True(Engine.RunUntil(() => 0 == tp.processStep, 5f));
            ZombiePropertyCache walker = Spawn(GameEnums.eZombieWalker, 7f);
            hero.transform.position = new Vector3(X(tp) - 1.2f, 0f, 0f);
            hp = hero.health.healthAmt;
            Tap("TriggerKick");

            Assert.Equal(1, tp.processStep);
            Assert.True(Engine.RunUntil(() => walker.health.healthAmt < walker.health.maxHealthAmt, 5f));
            Assert.Equal(hp, hero.health.healthAmt);
        }

        [Fact]
        public void CrawlerTankerHunterAndChargerEachReachTheHeroWithTheirOwnAttack()
        {
            PlayStage(1010);
            // For each kind, the hit on the hero must record that kind as dmgOwner1. Each zombie
            // is then killed, the hero healed to full and one second run, so the next kind starts
            // clean.
            foreach (var kind in new[] { GameEnums.eZombieCrawler, GameEnums.eZombieTanker, GameEnums.eZombieHunter, GameEnums.eZombieCharger })
            {
                // The charger starts at 1.8 units instead of 5, and must end more than 0.4 units
                // closer to the hero's side.
                ZombiePropertyCache zpc = Spawn(kind, kind == GameEnums.eZombieCharger ? 1.8f : 5f);
                float x = X(zpc);
                // beHitParams is null-checked because the hero may not have been hit yet.
                Assert.True(Engine.RunUntil(() => null != hero.health.beHitParams && hero.health.beHitParams.dmgOwner1 == kind, 15f));
                if (kind == GameEnums.eZombieCrawler)
                {
                    // The crawler's capsule stays at height 0.1. A kick must raise it to 2 within
                    // one second, and it must drop back to 0.1 within two more.
                    CapsuleCollider body = zpc.GetComponentInChildren<CapsuleCollider>();
                    Assert.Equal(0.1f, body.height);
                    Tap("TriggerKick");
                    Assert.True(Engine.RunUntil(() => 2f == body.height, 1f));
                    Assert.True(Engine.RunUntil(() => 0.1f == body.height, 2f));
                }
                if (kind == GameEnums.eZombieCharger)
                {
                    Assert.True(X(zpc) < x - 0.4f);
                }
                Kill(zpc);
                hero.health.Heal(hero.health.maxHealthAmt);
                Engine.RunFor(1f);
            }
        }

        [Fact]
        public void EscaperRunsAwayFromTheHero()
        {
            PlayStage(1010);
            // The escaper is spawned facing the hero. After three seconds it must be more than 3
            // units further right and facing +x, away from the hero.
            ZombiePropertyCache escaper = Spawn(GameEnums.eZombieEscaper, 4f);
            float x = X(escaper);

            Engine.RunFor(3f);

            Assert.True(X(escaper) > x + 3f);
            Assert.True(escaper.transform.forward.x > 0f);
        }

        /// <summary>
        /// Runs until the stage state is no longer ePlay, or until seconds run out; the timeout is
        /// not asserted, so the caller's StartsWith check decides. With killArrivals, every living
        /// zombie within 6 units of the hero's x is killed on each check. The extra half second
        /// lets the result labels appear.
        /// </summary>
        static string Outcome(StageMgr sm, float seconds, bool killArrivals = false)
        {
            Engine.RunUntil(() =>
            {
                if (killArrivals)
                {
                    // ToList gives List.ForEach and also fixes the matches before Kill runs.
                    sm.activeZombies.Where(z => !z.health.IsDead() && Mathf.Abs(X(z) - X(hero)) < 6f).ToList().ForEach(Kill);
                }
                return StageState.ePlay != sm.state;
            }, seconds);
            Engine.RunFor(0.5f);
            return sm.state + " | " + Player.Screen();
        }

        /// <summary>
        /// Presses Right if x lies beyond the hero and Left otherwise, and never releases it, so
        /// the hero keeps walking. For example, WalkTo(50) from x 0 holds TriggerRight.
        /// </summary>
        static void WalkTo(float x)
        {
            Player.Execute("press " + Panel + (x > X(hero) ? "TriggerRight" : "TriggerLeft"));
        }

        [Fact]
        public void HuntStageClearsOnItsKillCountAndFailsWhenItsTimeRunsOut()
        {
            // Stage 1020 with the spawner on and arrivals killed must succeed within 120 seconds.
            string clear = Outcome(PlayStage(1020, false), 120f, true);
            Assert.StartsWith("eSuccess", clear);
            Assert.Contains("LabelStageResult: Stage Clear!", clear);

            ResetEngine();
            // Replayed quiet, nothing arrives to kill, so the timer runs out with all 15 kills
            // still to go. Retiring from the failure panel must lead to the main scene's result
            // panel.
            string fail = Outcome(PlayStage(1020), 130f);
            Assert.StartsWith("eFail", fail);
            Assert.Contains("LabelProgress: 0s left / 15 to go", fail);
            Assert.True(Engine.RunUntil(() => null != GameObject.Find("UIRootPlay5/StageFailurePanel"), 5f));
            Player.Execute("click UIRootPlay5/StageFailurePanel/BtnRetire");
            Assert.True(Engine.RunUntil(() => null != GameObject.Find("UIRootMain4/ResultPanel"), 20f));
        }

        [Fact]
        public void DefenceStageClearsOnItsKillCount()
        {
            // Stage 1030 gets up to 200 seconds of arrivals, each killed near the hero.
            string clear = Outcome(PlayStage(1030, false), 200f, true);
            Assert.StartsWith("eSuccess", clear);
        }

        [Fact]
        public void SurviveStageShowsAnEscapeAreaAfterItsTimeAndClearsThere()
        {
            // Stage 1040 shows no escape area at 10 seconds but must show one by 17. Walking into
            // it must clear the stage.
            StageMgr sm = PlayStage(1040);
            Engine.RunFor(10f);
            Assert.Null(sm.GetComponentInChildren<PropEscapeArea>());
            Engine.RunFor(7f);
            PropEscapeArea area = sm.GetComponentInChildren<PropEscapeArea>();
            WalkTo(X(area));

            string clear = Outcome(sm, 20f);
            Assert.StartsWith("eSuccess", clear);
            Assert.Contains("LabelCondition: Run to the escape point!", clear);
        }

        [Fact]
        public void SearchStageClearsWithItsGasolineCans()
        {
            StageMgr sm = PlayStage(1050);
            // Stage 1050 is cleared by walking right toward x 50 with no other input.
            WalkTo(50f);

            string clear = Outcome(sm, 30f);
            Assert.StartsWith("eSuccess", clear);
        }

        [Fact]
        public void ChaseStageClearsWhenTheEscaperDiesAndFailsWhenItEscapes()
        {
            // Left alone, stage 2010 must fail within 60 seconds. On the replay, the first active
            // zombie must be the escaper, and killing it must clear the stage within 5 seconds.
            StageMgr sm = PlayStage(2010);
            string fail = Outcome(sm, 60f);
            Assert.StartsWith("eFail", fail);
            Assert.Contains("LabelStageResult: Stage Failed", fail);

            ResetEngine();
            sm = PlayStage(2010);
            ZombiePropertyCache escaper = null;
            Assert.True(Engine.RunUntil(() => null != (escaper = sm.activeZombies.FirstOrDefault()), 5f));
            Assert.Equal(GameEnums.eZombieEscaper, escaper.pty.zombieType);
            Kill(escaper);
            string clear = Outcome(sm, 5f);
            Assert.StartsWith("eSuccess", clear);
        }

        [Fact]
        public void RobberFleesAndSpillsItsMoneyAsItIsShot()
        {
            StageMgr sm = PlayStage(1010);
            // The spawn rate is raised before the robber is spawned.
            sm.pty.robberSpawnRate = 100;
            ZombiePropertyCache robber = Spawn(GameEnums.eZombieRobber, 4f);
            float x = X(robber);
            Engine.RunFor(2f);
            Assert.True(X(robber) > x + 1f);

            // A bullet hit for half the robber's health must spill bills worth 25 in total.
            // Killing it must bring all dropped bills to robberCurrencyQty.
            robber.health.OnBeHit(new BeHitParams { dmgOwner1 = GameEnums.eDamageOwnerBullet, dmgAmt = robber.health.maxHealthAmt / 2 });
            Assert.Equal(25, Object.FindObjectsOfType<PropItemMoney>().Sum(m => m.softCurrency));
            Kill(robber);
            Assert.Equal(sm.pty.robberCurrencyQty, Object.FindObjectsOfType<PropItemMoney>().Sum(m => m.softCurrency));
        }
    }
}
