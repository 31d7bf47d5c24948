/*
 * Boots the game from its boot scene and checks a new user's home screen, and that a quit and
 * engine reset keep the saved user ID and soft currency.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void PlayerBootsANewUserFromTheBootSceneToTheHomeScreen()
        {
            Local.signInSucceeds = true;
            string screen = BootToHome();

            Assert.Contains("[UIRootMain4/EmptyPanel]", screen);
            // A new user starts with 30 of 30 stamina and no soft or hard currency.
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

            // The reboot must load the profile saved before the quit.
            ResetEngine();
            string screen = BootToHome();
            Assert.Equal(userID, Singleton<GameMgr>.Instance.savedData.userID);
            Assert.Contains("LabelSoftCurrency: 120", screen);
        }
    }
}
