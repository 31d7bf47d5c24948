using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class PlayZombiesAndRulesTests : EngineTest
    {
        const string Panel = "UIRootPlay5/PlayPanel/";

        static GameMgr gm
        {
            get { return Singleton<GameMgr>.Instance; }
        }

        static HeroPropertyCache hero
        {
            get { return gm.heroPropertyCache; }
        }

        static StageMgr PlayStage(int stageID, bool quiet = true)
        {
            Local.signInSucceeds = true;
            StartTests.BootToHome();
            gm.savedData.SetCurrentStageID(stageID);
            Player.Execute("click UIRootMain4/CommonPopup/BtnClose");
            Player.Execute("click UIRootMain4/BottomMenu/goBtnReady");
            Engine.RunFor(1f);
            Player.Execute("click UIRootMain4/ReadyPanel/BtnStart");
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIRootPlay5/PlayPanel") != null && null != hero, 60f));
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
            gm.stageMgr.GenerateZombieBy(kind, pos, Quaternion.Euler(0f, dx > 0f ? -90f : 90f, 0f), 1, 0f, 0f, null);
            ZombiePropertyCache made = null;
            Assert.True(Engine.RunUntil(() => null != (made = gm.stageMgr.activeZombies.LastOrDefault(z => z.pty.zombieType == kind && !z.health.IsDead())), 5f));
            return made;
        }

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
    }
}
