/*
 * Gives every engine-driven test the same life cycle. The constructor resets the shared engine and
 * the GameMgr singleton, then points persistentDataPath at a fresh temporary folder. Dispose
 * resets again and deletes that folder. The helpers boot the game to the home screen or load the
 * data tables, pumping the engine until a condition holds or a time limit runs out.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Tests run one at a time, as set on the assembly, because they share static engine and
    /// singleton state.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataDir;

        protected EngineTest()
        {
            ResetEngine();
            dataDir = Path.Combine(Path.GetTempPath(), "zs-tests-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = dataDir;
        }

        protected static void ResetEngine()
        {
            Engine.Reset();
            // Clears isQuitting and the stored instance through reflection, so the next
            // Singleton<GameMgr>.Instance builds a fresh GameMgr.
            typeof(Singleton<GameMgr>).GetProperty("isQuitting").SetValue(null, false);
            typeof(Singleton<GameMgr>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
        }

        protected static string BootToHome()
        {
            const string touchToStart = "UIRootMain4/TitlePanel/BtnTouchToStart";
            Player.RegisterScenes();
            SceneManager.LoadScene(Player.BootScene);
            // RunUntil gives false when the condition is not met within the limit, which fails the
            // boot at the step that stalled.
            Assert.True(Engine.RunUntil(() => GameObject.Find(touchToStart) != null, 60f));
            Player.Execute("click " + touchToStart);
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIRootMain4/EmptyPanel") != null, 10f));
            Engine.RunFor(2f);
            return Player.Screen();
        }

        /// <summary>
        /// Runs the inner routine to its end, then calls done; LoadData uses it to learn when
        /// LoadXML has finished.
        /// </summary>
        protected static IEnumerator Then(IEnumerator routine, Action done)
        {
            yield return routine;
            done();
        }

        protected static GameMgr GameMgrWithData()
        {
            GameMgr gameMgr = Singleton<GameMgr>.Instance;
            typeof(GameMgr).GetProperty("dataMgr").SetValue(gameMgr, LoadData());
            typeof(GameMgr).GetProperty("savedData").SetValue(gameMgr, new SavedData());
            return gameMgr;
        }

        protected static DataMgr LoadData()
        {
            DataMgr dataMgr = new GameObject("DataMgr").AddComponent<DataMgr>();
            dataMgr.LoadLanguage();
            bool loaded = false;
            dataMgr.StartCoroutine(Then(dataMgr.LoadXML(), () => loaded = true));
            Assert.True(Engine.RunUntil(() => loaded, 10f));
            return dataMgr;
        }
    }
}
