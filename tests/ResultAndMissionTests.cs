using System.Reflection;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class ResultAndMissionTests : EngineTest
    {
        const string Result = "UIRootMain4/ResultPanel";

        static GameMgr PlayStage(int stageID)
        {
            GameMgr gm = Singleton<GameMgr>.Instance;
            gm.savedData.SetCurrentStageID(stageID);
            StageProperty spty = gm.dataMgr.GetStagePropertyByID(stageID);
            gm.resultMgr.BeginToCollectRecord(spty);
            gm.missionMgr.ReadyStageMissions(spty.missionIDs);
            return gm;
        }

        static void PutHero(GameMgr gm)
        {
            GameObject hero = new GameObject("Hero");
            hero.SetActive(false);
            GameObject anim = new GameObject("Anim");
            anim.transform.SetParent(hero.transform);
            anim.AddComponent<Animator>();
            anim.AddComponent<SkinnedMeshRenderer>();
            anim.AddComponent<Holster>();
            anim.AddComponent<SkillCommander>();
            hero.AddComponent<HeroPropertyCache>();
            hero.AddComponent<HeroBehaviour>();
            hero.SetActive(true);
            typeof(GameMgr).GetProperty("heroPropertyCache").SetValue(gm, hero.GetComponent<HeroPropertyCache>());
        }

        static string ResultScreen()
        {
            Engine.RunUntil(() => GameObject.Find(Result) == null, 20f);
            Assert.True(Engine.RunUntil(() => GameObject.Find(Result) != null, 20f));
            Engine.RunFor(5f);
            return Player.Screen();
        }

        static bool Star(int n)
        {
            return GameObject.Find(Result + "/Missions/Mission" + n + "/SpriteStar") != null;
        }

        [Fact]
        public void ClearedStageShowsItsResultAndKeepsTheCreditAcrossARestart()
        {
            Local.signInSucceeds = true;
            StartTests.BootToHome();
            GameMgr gm = PlayStage(1010);
            gm.resultMgr.AddBuffRewardItem(gm.dataMgr.GetItemDataByID<ItemData>(6001));
            for (int i = 0; i < 20; i++)
            {
                gm.resultMgr.CountKilledZombie(GameEnums.eZombieWalker);
                gm.missionMgr.WriteAboutKillZombie(GameEnums.eZombieWalker, GameEnums.eDamageOwnerBullet, GameEnums.eGunPistol);
            }
            gm.resultMgr.EarnSoftCurrency(100);
            gm.missionMgr.WriteAboutHeroDamage(40, 100);
            gm.missionMgr.WriteAboutStageClear(1010, 200f);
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
            Assert.True(Star(1));
            Assert.False(Star(2));
            Assert.False(Star(3));
            Assert.Contains("LabelSoftCurrency: 800", screen);

            Player.Execute("click " + Result + "/BtnMoreBonus");
            UIShopPanel shop = GameObject.Find("UIRootMain4/ShopPanel").GetComponent<UIShopPanel>();
            Assert.Equal(GameEnums.eShopBuff, typeof(UIShopPanel).GetField("openedShopType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shop));

            Player.Execute("quit");
            ResetEngine();
            Assert.Contains("LabelSoftCurrency: 800", StartTests.BootToHome());
            Assert.True(Singleton<GameMgr>.Instance.savedData.IsCompletionMission(1));
        }
    
        [Fact]
        public void EveryThirdFailureOffersTheRecommendedWeaponAndTheResultLeadsOnToTheMap()
        {
            Local.signInSucceeds = true;
            StartTests.BootToHome();
            string screen = null;
            for (int i = 0; i < 3; i++)
            {
                GameMgr gm = PlayStage(1020);
                PutHero(gm);
                gm.resultMgr.EarnSoftCurrency(40);
                gm.resultMgr.GoToResult(true, false);
                screen = ResultScreen();
                Assert.Equal(i == 2, GameObject.Find("UIRootMain4/CommonPopup") != null);
            }

            Assert.Contains("LabelResultTitle: Stage Failed", screen);
            Assert.Contains("Bill/LabelClearBonusBill: 0", screen);
            Assert.Contains("LabelSoftCurrency: 120", screen);
            Assert.Contains("CommonPopup/LabelTitle: New weapon", screen);
            Player.Execute("click UIRootMain4/CommonPopup/BtnConfirm");
            Assert.Null(GameObject.Find("UIRootMain4/CommonPopup"));

            Player.Execute("click " + Result + "/BtnBackToMap");
            Assert.NotNull(GameObject.Find("UIRootMain4/MapPanel"));
        }
    }
}
