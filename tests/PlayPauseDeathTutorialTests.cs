using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class PlayPauseDeathTutorialTests : EngineTest
    {
        const string Root = "UIRootPlay5/";
        static readonly List<string> log = new List<string>();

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
            Local.signInSucceeds = true;
            StartTests.BootToHome();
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
            Engine.RunFor(1f);
        }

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
            Assert.Equal(0f, Time.timeScale);
            Click(Root + "PausePanel/BtnResume");
            Engine.RunFor(2f);
            Assert.Contains("PausePanel/LabelPauseCount: 2", Player.Screen());
            Engine.RunFor(2f);
            Assert.Null(GameObject.Find(Root + "PausePanel"));
            Assert.Equal(1f, Time.timeScale);

            Player.Execute("back");
            Assert.Contains("PausePanel/BtnRetry/LabelRetryCount: 2", Player.Screen());
            Click(Root + "PausePanel/BtnRetry");
            WaitForStage();
            Assert.Equal(stamina - 3, gm.savedData.stamina);
            Assert.Contains(log, l => l.Contains("StageStats/StageRetry/1010"));

            Click(Root + "PlayPanel/BtnPause");
            Assert.Contains("PausePanel/BtnRetry/LabelRetryCount: 1", Player.Screen());
            Click(Root + "PausePanel/BtnReturnToMain");
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIRootMain4/EmptyPanel") != null, 30f));
            Assert.False(gm.resultMgr.HasFlag(ResultFlags.eResultFlagHas));
            Assert.Contains(log, l => l.Contains("StageStats/StageCloseToCancel/1010"));
        }

        [Fact]
        public void DeadHeroRevivesForSkullCoinsNotThroughAnUnpaidPurchaseThenRetiresToTheFailureResult()
        {
            GameMgr gm = Play(Boot(), 1030);
            HeroPropertyCache hpc = gm.heroPropertyCache;
            Assert.True(Engine.RunUntil(() => hpc.health.IsDead(), 120f));
            Engine.RunFor(4f);
            Assert.Null(GameObject.Find(Root + "ReviveOrRetryPanel"));
            Engine.RunFor(1.5f);
            Assert.Contains("BtnRevive/LabelHardCurrency: -5", Player.Screen());

            Click(Root + "ReviveOrRetryPanel/BtnRevive");
            Engine.RunFor(1f);
            Assert.Contains(log, l => l.Contains("purchase requested revive_pack"));
            Assert.True(hpc.health.IsDead());
            Assert.False(GameObject.Find(Root + "ReviveOrRetryPanel/ConsumeWall"));

            gm.savedData.AddHardCurrency(5);
            Click(Root + "ReviveOrRetryPanel/BtnRevive");
            Assert.False(hpc.health.IsDead());
            Assert.Equal(hpc.health.maxHealthAmt, hpc.health.healthAmt);
            Assert.Equal(0, gm.savedData.hardCurrency);
            Assert.Null(GameObject.Find(Root + "ReviveOrRetryPanel"));

            Assert.True(Engine.RunUntil(() => hpc.health.IsDead(), 120f));
            Engine.RunFor(6f);
            string screen = Player.Screen();
            Assert.Contains("BtnRevive/LabelHardCurrency: -15", screen);
            Assert.Contains("BtnRevive/LabelRevivalCount: 2", screen);
            Click(Root + "ReviveOrRetryPanel/BtnRetire");

            Assert.Contains("LabelResultTitle: Stage Failed", ResultScreen());
            Assert.DoesNotContain(AndroidPlugins.calls, c => c.Contains("showInterstitial"));
            Assert.Contains(log, l => l.Contains("StageStats/HeroRevive/1030"));
            Assert.Contains(log, l => l.Contains("StageStats/StageCloseToFail/1030"));
        }
    }
}
