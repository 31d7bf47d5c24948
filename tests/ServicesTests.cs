/*
 * Checks the game's services under switchable outcomes (OpenIAB.testPurchaseSucceeds,
 * Local.signInSucceeds) and the AndroidPlugins call log: billing, Play Games achievements, daily
 * missions, ability upgrades, the HTTP client, notifications, the in-play prefab loader and reward
 * video ads. xUnit builds a new instance for each test. The constructor therefore resets the flags
 * and the call log, makes the managers through MakeMgrs, and signs out. Helpers start an
 * asynchronous call such as a purchase, sign-in, request or prefab load, then step the engine
 * until its callback arrives or a time limit passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using GooglePlayGames;
using OnePF;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class ServicesTests : EngineTest
    {
        readonly GameMgr _gameMgr;

        public ServicesTests()
        {
            // Purchases fail unless a test turns this on.
            OpenIAB.testPurchaseSucceeds = false;
            Local.signInSucceeds = true;
            AndroidPlugins.calls.Clear();

            new GameObject("SoundMgr").AddComponent<SoundMgr>();
            _gameMgr = Singleton<GameMgr>.Instance;
            bool ready = false;
            // Runs MakeMgrs to its end and then sets ready; the engine gets 30 s to get there.
            _gameMgr.StartCoroutine(Then(_gameMgr.MakeMgrs(), () => ready = true));
            Assert.True(Engine.RunUntil(() => ready, 30f));
            // Signs out after setup, so tests that need Play Games call SignIn themselves.
            PlayGamesPlatform.Instance.SignOut();
            Engine.RunFor(0.2f);
        }

        (bool success, Purchase purchase)? Buy(string sku)
        {
            (bool, Purchase)? result = null;
            // Captures the success flag and purchase from the consume result event. The return
            // stays null if nothing arrives within 2 s.
            _gameMgr.biller.onComsumeResultEvent += (success, purchase) => result = (success, purchase);
            _gameMgr.biller.PurchaseProduct(sku);
            Engine.RunUntil(() => result.HasValue, 2f);
            return result;
        }

        void SignIn()
        {
            bool? signedIn = null;
            // Fails the test unless the sign-in callback comes within 2 s and reports success.
            _gameMgr.gameSigner.SignIn(success => signedIn = success);
            Assert.True(Engine.RunUntil(() => signedIn.HasValue, 2f));
            Assert.True(signedIn.Value);
        }

        [Fact]
        public void PaidPurchaseIsGrantedThroughTheConsumer()
        {
            long before = _gameMgr.savedData.hardCurrency;
            OpenIAB.testPurchaseSucceeds = true;

            // A paid purchase of hc_pack_300 succeeds with its purchase and adds 300 hard
            // currency. Its SKU details must also be known to the biller.
            var result = Buy("hc_pack_300");

            Assert.True(result.HasValue);
            Assert.True(result.Value.success);
            Assert.Equal("hc_pack_300", result.Value.purchase.Sku);
            Assert.Equal(before + 300, _gameMgr.savedData.hardCurrency);
            Assert.NotNull(_gameMgr.biller.GetSKUDetails("hc_pack_300"));
        }

        [Fact]
        public void UnpaidPurchaseFailsAndGrantsNothing()
        {
            long before = _gameMgr.savedData.hardCurrency;

            // With purchases left failing, the result arrives with no purchase and the balance is
            // unchanged.
            var result = Buy("hc_pack_300");

            Assert.True(result.HasValue);
            Assert.False(result.Value.success);
            Assert.Null(result.Value.purchase);
            Assert.Equal(before, _gameMgr.savedData.hardCurrency);
        }

        [Fact]
        public void PaidPurchaseOfAnUnknownSkuIsNotGranted()
        {
            long before = _gameMgr.savedData.hardCurrency;
            OpenIAB.testPurchaseSucceeds = true;

            // The store side succeeds, so a purchase carrying the SKU comes back, but the consume
            // result reports failure and grants nothing.
            var result = Buy("no_such_product");

            Assert.True(result.HasValue);
            Assert.False(result.Value.success);
            Assert.Equal("no_such_product", result.Value.purchase.Sku);
            Assert.Equal(before, _gameMgr.savedData.hardCurrency);
        }

        [Fact]
        public void KilledZombiesCompleteAndReportTheAchievement()
        {
            SignIn();
            // 99 walker kills leave the 100-kill achievement incomplete; the hundredth completes
            // it.
            for (int i = 0; i < 99; ++i)
            {
                _gameMgr.resultMgr.CountKilledZombie(GameEnums.eZombieWalker);
            }
            AchieverData data = _gameMgr.savedData.GetAchieverData("achievement_kill_100_zombies");
            Assert.False(data.HasState(AchieverStatus.eCompleted));

            _gameMgr.resultMgr.CountKilledZombie(GameEnums.eZombieWalker);
            // After this short run the data must be both completed and finished, and the local
            // Play Games progress must read 100.
            Engine.RunFor(0.1f);

            data = _gameMgr.savedData.GetAchieverData("achievement_kill_100_zombies");
            Assert.Equal(100, data.curValue);
            Assert.True(data.HasState(AchieverStatus.eCompleted));
            Assert.True(data.HasState(AchieverStatus.eFinished));
            Assert.Equal(100.0, Local.achievementProgress["achievement_kill_100_zombies"]);
            PlayGamesPlatform.Instance.SignOut();
        }

        [Fact]
        public void CompletedAchievementIsReportedAgainOnceSignedIn()
        {
            // While signed out, ten boomer kills complete the achievement but leave it unfinished.
            for (int i = 0; i < 10; ++i)
            {
                _gameMgr.resultMgr.CountKilledZombie(GameEnums.eZombieBoomer);
            }
            Engine.RunFor(0.1f);
            AchieverData data = _gameMgr.savedData.GetAchieverData("achievement_kill_10_boomers");
            Assert.True(data.HasState(AchieverStatus.eCompleted));
            Assert.False(data.HasState(AchieverStatus.eFinished));

            SignIn();
            // Once signed in, SyncCompletionAchievers must report it, marking it finished.
            _gameMgr.achieveKeeper.SyncCompletionAchievers();
            Engine.RunFor(0.1f);

            Assert.True(_gameMgr.savedData.GetAchieverData("achievement_kill_10_boomers").HasState(AchieverStatus.eFinished));
            PlayGamesPlatform.Instance.SignOut();
        }

        [Fact]
        public void CategoryCollectorCompletesOnlyWithEveryPistolOwned()
        {
            List<int> pistols = _gameMgr.dataMgr.GetItemDataByProperty(GameEnums.eGunPistol);
            // More than one pistol is needed, so that leaving out the last one still tests a
            // partial collection.
            Assert.True(pistols.Count > 1);

            // Every pistol but the last is added to saved data and passed to BoughtWeapon. The
            // achievement must stay incomplete until the last one follows.
            foreach (int pistolID in pistols.Take(pistols.Count - 1))
            {
                _gameMgr.savedData.AddItem(pistolID, 1, 1);
                _gameMgr.achieveKeeper.BoughtWeapon(pistolID);
            }
            Assert.False(_gameMgr.savedData.GetAchieverData("achievement_collect_all_pistols").HasState(AchieverStatus.eCompleted));

            _gameMgr.savedData.AddItem(pistols.Last(), 1, 1);
            _gameMgr.achieveKeeper.BoughtWeapon(pistols.Last());

            Assert.True(_gameMgr.savedData.GetAchieverData("achievement_collect_all_pistols").HasState(AchieverStatus.eCompleted));
        }

        [Fact]
        public void DailyKillMissionCompletesAfterItsTargetAndPaysOnce()
        {
            _gameMgr.missionMgr.TryReadyDailyMissions();
            // Six daily missions must be readied.
            Assert.Equal(6, _gameMgr.missionMgr.dailyMissions.Count);

            DailyMissionKillZombie mission = _gameMgr.missionMgr.dailyMissions.OfType<DailyMissionKillZombie>().First();
            GameEnums target = GameEnumUtil.StringToEnum(mission.missionDailyData.args[0]);
            // A mission that targets any zombie is fed walker kills; otherwise its own target type
            // is used.
            GameEnums zombie = GameEnums.eZombieAny == target ? GameEnums.eZombieWalker : target;
            // Runs targetValue − 1 times: with a target of 10, nine kills are written, one short
            // of completion.
            for (long i = 1; i < mission.cachedSDM.targetValue; ++i)
            {
                _gameMgr.missionMgr.WriteAboutKillZombie(zombie, GameEnums.eKillByAny, GameEnums.eUnkown);
            }
            Assert.False(mission.HasStatus(MissionStatus.eComplete));
            // Paying must fail before completion.
            Assert.False(_gameMgr.missionMgr.TryPayDailyMission(mission));

            _gameMgr.missionMgr.WriteAboutKillZombie(zombie, GameEnums.eKillByAny, GameEnums.eUnkown);

            Assert.True(mission.HasStatus(MissionStatus.eComplete));
            // After the last kill the mission pays once and becomes paid, and a second pay fails.
            Assert.True(_gameMgr.missionMgr.TryPayDailyMission(mission));
            Assert.True(mission.HasStatus(MissionStatus.ePaid));
            Assert.False(_gameMgr.missionMgr.TryPayDailyMission(mission));
        }

        [Fact]
        public void AbilityUpgradeCostsTheLevelPriceAndStopsAtTheTopLevel()
        {
            const int healthSmallID = 2001;
            // Enough soft currency is added for the price to be paid.
            _gameMgr.savedData.AddSoftCurrency(100000);
            long before = _gameMgr.savedData.softCurrency;
            int price = GHelper.GetLvUpPriceByAbilUseItem(healthSmallID);
            Assert.True(price > 0);

            GameEnums cause;
            // One level-up charges exactly the level price and raises the health ability to level
            // 2.
            Assert.True(_gameMgr.savedData.LevelUpAtAbilUseItem(healthSmallID, out cause));
            Assert.Equal(before - price, _gameMgr.savedData.softCurrency);
            Assert.Equal(2, _gameMgr.savedData.GetLvAtAbilUseItem(GameEnums.eAbilUseItemHealth));

            // At DataMgr.maxItemLv the level-up is refused and nothing is charged.
            _gameMgr.savedData.SetLvAtAbilUseItem(GameEnums.eAbilUseItemHealth, DataMgr.maxItemLv);
            before = _gameMgr.savedData.softCurrency;
            Assert.False(_gameMgr.savedData.LevelUpAtAbilUseItem(healthSmallID, out cause));
            Assert.Equal(before, _gameMgr.savedData.softCurrency);
        }

        [Fact]
        public void HttpClientDeliversTheReplyAndFinishes()
        {
            // A local listener on FreePort's port answers the first request with the body "7".
            int port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Task serve = listener.GetContextAsync().ContinueWith(t =>
                {
                    byte[] reply = System.Text.Encoding.UTF8.GetBytes("7");
                    t.Result.Response.OutputStream.Write(reply, 0, reply.Length);
                    t.Result.Response.Close();
                });

                var outcome = Request("http://127.0.0.1:" + port + "/GameData/GameReward.aspx");

                // Handlers run complete before finish, giving "complete 7,finish".
                Assert.Equal("complete 7,finish", outcome);
            }
        }

        [Fact]
        public void HttpClientReportsAnErrorAndFinishes()
        {
            // Nothing listens on the free port, so the request reports error and then finish.
            var outcome = Request("http://127.0.0.1:" + FreePort() + "/GameData/GameReward.aspx");

            Assert.Equal("error,finish", outcome);
        }

        string Request(string url)
        {
            // Posts a form holding the short user ID through the client named "support". The
            // outcome lists each handler that ran, in order.
            HttpClient client = _gameMgr.netMgr.ResourceHttpClient("support");
            WWWForm form = new WWWForm();
            form.AddField("idx", _gameMgr.savedData.GetShortUserID());
            HttpRequest request = new HttpRequest();
            request.PostForm(url, form);
            var outcome = new List<string>();
            request.OnComplete((www, req) => outcome.Add("complete " + www.text));
            request.OnError((www, req) => outcome.Add("error"));
            request.OnFinish((www, req) => outcome.Add("finish"));

            client.Request(request);

            // Waits up to 10 s for the finish handler, which both outcomes end with.
            Assert.True(Engine.RunUntil(() => outcome.Contains("finish"), 10f));
            return string.Join(",", outcome);
        }

        static int FreePort()
        {
            // Port 0 lets the OS pick an unused port. The probe is stopped at once, so the port is
            // left without a listener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void SpendingStaminaSchedulesTheFullStaminaNotice()
        {
            long now = GHelper.GetUnixTimestampWithUtc();
            _gameMgr.savedData.ChargeStamina(1000, now);
            // Charging logs plugin calls too, so the log is cleared before the spend being
            // checked.
            AndroidPlugins.calls.Clear();

            Assert.True(_gameMgr.savedData.TryConsumeStamina(20, now));

            // Spending 20 of the charged stamina must schedule the stamina-full notice.
            Assert.Contains(AndroidPlugins.calls, call => call.Contains(".SetNotification(" + GCVs.NOTIID_WHEN_STAMINA_IS_FULL + ", "));
        }

        [Fact]
        public void NoNoticeIsScheduledWithPushOff()
        {
            long now = GHelper.GetUnixTimestampWithUtc();
            _gameMgr.savedData.ChargeStamina(1000, now);
            // Push is turned off in saved data. Refresh must then cancel the stamina-full notice,
            // and the spend afterwards must schedule no notice at all.
            _gameMgr.savedData.RemSavedStatus(SavedFlags.eSavedFlagPush);
            AndroidPlugins.calls.Clear();

            _gameMgr.notiMgr.Refresh();
            Assert.True(_gameMgr.savedData.TryConsumeStamina(20, now));

            Assert.Contains(AndroidPlugins.calls, call => call.Contains(".CancelNotification(" + GCVs.NOTIID_WHEN_STAMINA_IS_FULL + ")"));
            Assert.DoesNotContain(AndroidPlugins.calls, call => call.Contains(".SetNotification("));
        }

        PrefabLoaderInPlay ReadyPlayManagers()
        {
            // A CameraMgr object is created before MakeMgrsForPlay runs, and the managers then
            // have 5 s to finish.
            new GameObject("CameraMgr").AddComponent<CameraMgr>();
            bool ready = false;
            _gameMgr.StartCoroutine(Then(_gameMgr.MakeMgrsForPlay(), () => ready = true));
            Assert.True(Engine.RunUntil(() => ready, 5f));
            return _gameMgr.prefabLoader;
        }

        bool LoadPrefab(PrefabLoaderInPlay loader, string bundlePath, string prefabName)
        {
            bool loaded = false;
            // Returns true once the load coroutine ends within 2 s, whether or not a prefab was
            // found; tests check the cache with GetPrefab.
            loader.StartCoroutine(Then(loader.LoadPrefab(bundlePath, prefabName), () => loaded = true));
            return Engine.RunUntil(() => loaded, 2f);
        }

        [Fact]
        public void PlayLoaderCachesAPrefabFromItsAssetBundle()
        {
            PrefabLoaderInPlay loader = ReadyPlayManagers();
            string bundleRoot = Path.Combine(dataDir, "Resources");
            // Lays out a bundle folder under dataDir holding a Box prefab as JSON, at the path the
            // bundle path and prefab name point to.
            Directory.CreateDirectory(Path.Combine(bundleRoot, "resource_prefab", "services_tests.unity3d", "Prefabs", "ServicesTests"));
            File.WriteAllText(Path.Combine(bundleRoot, "resource_prefab", "services_tests.unity3d", "Prefabs", "ServicesTests", "Box.prefab.json"), "{\"name\":\"Box\"}");
            Assert.Null(loader.GetPrefab("Prefabs/ServicesTests/Box"));

            // Resources.root points at the folder only for the load and is put back in finally,
            // even when the load fails.
            string previousRoot = Resources.root;
            Resources.root = bundleRoot;
            try
            {
                Assert.True(LoadPrefab(loader, "resource_prefab/services_tests.unity3d", "Prefabs/ServicesTests/Box"));
            }
            finally
            {
                Resources.root = previousRoot;
            }

            // The cached prefab must be found under its prefab name afterwards.
            Assert.Equal("Box", loader.GetPrefab("Prefabs/ServicesTests/Box").name);
        }

        [Fact]
        public void PlayLoaderCachesNothingFromAMissingBundle()
        {
            PrefabLoaderInPlay loader = ReadyPlayManagers();

            // With a missing bundle the load still finishes, but nothing is cached.
            Assert.True(LoadPrefab(loader, "resource_prefab/services_tests_missing.unity3d", "Prefabs/ServicesTests/Box"));

            Assert.Null(loader.GetPrefab("Prefabs/ServicesTests/Box"));
        }

        [Fact]
        public void RewardVideoShowsOnlyOnceTheAdNetworkFilled()
        {
            bool? rewarded = null;
            // Showing is refused before the ad network reports a loaded video.
            Assert.False(_gameMgr.adMgr.ShowRewardVideo(success => rewarded = success));

            // UnitySendMessage delivers the load and close callbacks to AdMgr. A close with "1"
            // must report a reward.
            AndroidPlugins.UnitySendMessage("AdMgr", "OnRewardVideoLoaded", "");
            Engine.RunFor(0.1f);
            Assert.True(_gameMgr.adMgr.ShowRewardVideo(success => rewarded = success));
            AndroidPlugins.UnitySendMessage("AdMgr", "OnRewardVideoClosed", "1");
            Engine.RunFor(0.1f);

            Assert.True(rewarded);
            // A second showing is refused right after the first.
            Assert.False(_gameMgr.adMgr.ShowRewardVideo(success => rewarded = success));
        }
    }
}
