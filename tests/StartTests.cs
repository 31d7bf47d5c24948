using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class StartTests : EngineTest
    {
        const string TouchToStart = "UIRootMain4/TitlePanel/BtnTouchToStart";

        internal static string BootToHome()
        {
            Player.RegisterScenes();
            SceneManager.LoadScene(Player.BootScene);
            Assert.True(Engine.RunUntil(() => GameObject.Find(TouchToStart) != null, 60f));
            Player.Execute("click " + TouchToStart);
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIRootMain4/EmptyPanel") != null, 10f));
            Engine.RunFor(2f);
            return Player.Screen();
        }

        [Fact]
        public void PlayerBootsANewUserFromTheBootSceneToTheHomeScreen()
        {
            Local.signInSucceeds = true;
            string screen = BootToHome();

            Assert.Contains("[UIRootMain4/EmptyPanel]", screen);
            Assert.Contains("LabelStamina: 30/30", screen);
            Assert.Contains("LabelSoftCurrency: 0", screen);
            Assert.Contains("LabelHardCurrency: 0", screen);
        }

        [Fact]
        public void RestartKeepsTheSavedProfile()
        {
            Local.signInSucceeds = true;
            BootToHome();
            string userID = Singleton<GameMgr>.Instance.savedData.userID;
            Singleton<GameMgr>.Instance.savedData.AddSoftCurrency(120);
            Player.Execute("quit");

            ResetEngine();
            string screen = BootToHome();
            Assert.Equal(userID, Singleton<GameMgr>.Instance.savedData.userID);
            Assert.Contains("LabelSoftCurrency: 120", screen);
        }
    }
}
