/*
 * Drives the lobby scene end to end through the player harness: each test boots to home, clicks
 * hierarchy paths under the lobby root, and checks scene objects, screen text and the saved
 * profile. Click fails the test when the harness returns any non-empty reply, then advances the
 * engine so tweens and popups settle before the next assertion. Restart and the cloud test quit
 * and reset the engine, so whatever survives them must have been persisted by the game. Static
 * switches such as the local user ID and the sign-in outcome are put back in finally blocks so
 * later tests start from the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public class LobbyMapReadySettingsTests : EngineTest
    {
        /// <summary>
        /// Every path below is relative to this root and resolved with GameObject.Find, which only
        /// finds active objects.
        /// </summary>
        const string Root = "UIRootMain4/";
        const string Popup = Root + "CommonPopup/";
        const string Stages = Root + "MapPanel/StageScrollView/Grid/";

        /// <summary>
        /// Read on every access instead of cached, so after a restart it returns the profile of
        /// whatever GameMgr instance is current.
        /// </summary>
        static SavedData Saved
        {
            get { return Singleton<GameMgr>.Instance.savedData; }
        }

        /// <summary>
        /// Used when a test must stop short of home, at the title or a popup; waits up to 60 s of
        /// engine time for the given button and fails otherwise.
        /// </summary>
        static void Boot(string titleButton)
        {
            Player.RegisterScenes();
            SceneManager.LoadScene(Player.BootScene);
            Assert.True(Engine.RunUntil(() => GameObject.Find(Root + titleButton) != null, 60f));
        }

        /// <summary>
        /// An empty reply means the click was accepted; any other text is the harness's error and
        /// fails the Equal. Slow transitions pass a longer wait than the default half second.
        /// </summary>
        static void Click(string path, float wait = 0.5f)
        {
            Assert.Equal("", Player.Execute("click " + Root + path));
            Engine.RunFor(wait);
        }

        /// <summary>
        /// False means the object is either hidden or absent, since Find skips inactive objects.
        /// </summary>
        static bool Shown(string path)
        {
            return GameObject.Find(Root + path) != null;
        }

        static string PopupTitle()
        {
            return GameObject.Find(Popup + "LabelTitle").GetComponent<UILabel>().text;
        }

        /// <summary>
        /// Quits and resets the engine so the next boot reads persisted data; the user ID is set
        /// before booting so sign-in uses it.
        /// </summary>
        static void Restart(string userId = "local-player")
        {
            Player.Execute("quit");
            ResetEngine();
            Local.userId = userId;
            BootToHome();
        }

        [Fact]
        public void MapListsBothEpisodesWithOnlyTheFirstStageOpenAndSelectsOnlyAnOpenStage()
        {
            BootToHome();
            Click("BottomMenu/goBtnMap");
            // On a fresh profile only 1-1 lacks the lock sprite, while 1-2 carries it.
            Assert.False(Shown("MapPanel/StageScrollView/Grid/1-1/SpriteLocked"));
            Assert.True(Shown("MapPanel/StageScrollView/Grid/1-2/SpriteLocked"));
            Assert.Equal("Break through the street to the bus.", GameObject.Find(Root + "MapPanel/LabelStageStory").GetComponent<UILabel>().text);

            Click("MapPanel/BtnEpisode2");
            // A locked episode-2 stage may be highlighted, but pressing select on it must not open
            // the ready panel.
            Click("MapPanel/StageScrollView/Grid/2-1");
            Assert.True(Shown("MapPanel/StageScrollView/Grid/2-5/SpriteLocked"));
            Click("MapPanel/BtnSelect");
            Assert.False(Shown("ReadyPanel"));

            Click("MapPanel/BtnEpisode1");
            Click("MapPanel/StageScrollView/Grid/1-1");
            Click("MapPanel/BtnSelect");
            Assert.True(Shown("ReadyPanel"));
            // Selecting 1-1 stores 1010 as the current stage ID.
            Assert.Equal(1010, Saved.currentStageID);
        }

        [Fact]
        public void ReadyShowsTheMissionsAndStartSpendsTheStaminaOnTheWayToThePlayScene()
        {
            BootToHome();
            Click("BottomMenu/goBtnReady");
            string screen = Player.Screen();
            Assert.Contains("Mission1/LabelMissionName: Kill 20 zombies (any weapon)", screen);
            // Starting costs 5 stamina, which the start button shows as -5.
            Assert.Contains("BtnStart/LabelStaminaAmt: -5", screen);

            Click("ReadyPanel/BtnStart");
            // 25 after paying 5 means a fresh profile holds 30 stamina.
            Assert.Equal(25, Saved.stamina);
            // The lobby root disappearing is the sign that the play scene has replaced it.
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIRootMain4") == null, 10f));
        }

        [Fact]
        public void StartWithTooLittleStaminaAsksForFoodAndItsConfirmOpensTheShop()
        {
            BootToHome();
            // Consuming 27 of the 30 leaves 3, which is below the 5 that starting costs.
            Saved.TryConsumeStamina(27, GHelper.GetUnixTimestampWithUtc());
            Click("BottomMenu/goBtnReady");
            Click("ReadyPanel/BtnStart");
            Assert.Equal("Not enough food", PopupTitle());
            // The refused start spends nothing, so stamina stays 3.
            Assert.Equal(3, Saved.stamina);

            Click("CommonPopup/BtnConfirm");
            Assert.True(Shown("ShopPanel"));
        }

        [Fact]
        public void SettingsTogglesAreKeptAcrossARestart()
        {
            BootToHome();
            Click("TopMenu/goBtnSetting");
            // Each of the three toggles is switched off from its default on state, and sound off
            // drops the NGUI volume to 0.
            Click("SettingPanel/BtnSound");
            Click("SettingPanel/BtnBGM");
            Click("SettingPanel/BtnNoti");
            Assert.Equal(0f, NGUITools.soundVolume);

            // After the restart, the volume and all three unchecked boxes must come back from the
            // persisted settings.
            Restart();
            Assert.Equal(0f, NGUITools.soundVolume);
            Click("TopMenu/goBtnSetting");
            Assert.False(Shown("SettingPanel/BtnSound/Checkmark"));
            Assert.False(Shown("SettingPanel/BtnBGM/Checkmark"));
            Assert.False(Shown("SettingPanel/BtnNoti/Checkmark"));
            Click("SettingPanel/BtnSound");
            Assert.Equal(1f, NGUITools.soundVolume);
        }

        [Fact]
        public void LanguageSwitchRelabelsTheOpenScreensAndCreditsOpen()
        {
            BootToHome();
            Click("TopMenu/goBtnSetting");
            // One press moves to the next language in the cycle, and the button's own label shows
            // that language's name.
            Click("SettingPanel/BtnLanguage");
            Assert.Equal("한국어", GameObject.Find(Root + "SettingPanel/BtnLanguage/LABEL_LANGUAGE").GetComponent<UILabel>().text);

            // A screen opened after the switch must already show stage names in the new language.
            Click("BottomMenu/goBtnMap");
            Assert.Equal("시내", GameObject.Find(Stages + "1-1/LabelStageName").GetComponent<UILabel>().text);

            Click("TopMenu/goBtnSetting");
            Click("SettingPanel/BtnCredit");
            Assert.True(Shown("CreditPanel"));
            // Credits replace the settings panel rather than opening on top of it.
            Assert.False(Shown("SettingPanel"));
        }

        [Fact]
        public void LanguageButtonGoesThroughEveryLanguageWithItsTextsBackToEnglishAndARestartKeepsIt()
        {
            // The language table's keys are loaded so the test can spot any label still showing a
            // raw key instead of its translation.
            var keys = new XmlDocument();
            keys.Load(Path.Combine(Resources.root, "Xml", "lang.xml"));
            var keySet = new HashSet<string>(keys.SelectNodes("LANG/ITEM/KEY").Cast<XmlNode>().Select(n => n.InnerText.Trim()));
            BootToHome();
            Click("TopMenu/goBtnSetting");
            var names = new List<string>();
            // Fifteen presses yield 15 distinct names and end on English, which started the cycle.
            // So English returns after exactly 15 steps, and the cycle holds 15 languages.
            for (int i = 0; i < 15; i++)
            {
                Click("SettingPanel/BtnLanguage", 3f);
                // Each screen line reads "path: text"; everything after the first ": " is the
                // label text that is compared with the keys.
                string[] texts = Player.Screen().Split('\n').Where(l => l.Contains(": ")).Select(l => l.Substring(l.IndexOf(": ") + 2).Trim()).ToArray();
                Assert.DoesNotContain(texts, keySet.Contains);
                names.Add(GameObject.Find(Root + "SettingPanel/BtnLanguage/LABEL_LANGUAGE").GetComponent<UILabel>().text);
            }
            Assert.Equal(15, names.Distinct().Count());
            Assert.Equal("English", names.Last());

            // Two more presses from English select the second language after it; the title label
            // after a cold boot proves that choice was persisted.
            Click("SettingPanel/BtnLanguage", 3f);
            Click("SettingPanel/BtnLanguage", 3f);
            Player.Execute("quit");
            ResetEngine();
            Boot("TitlePanel/BtnTouchToStart");
            Assert.Equal("タッチしてスタート", GameObject.Find(Root + "TitlePanel/BtnTouchToStart/LabelTouchToStart").GetComponent<UILabel>().text);
        }

        [Fact]
        public void GraphicsChangeRevertsAfterTheCountdownUnlessConfirmed()
        {
            BootToHome();
            Click("TopMenu/goBtnSetting");
            // Choosing low applies a 480-pixel width at once as a preview.
            Click("SettingPanel/BtnGraphicLow");
            Assert.Equal(480, Screen.width);
            // Left unconfirmed, the change reverts within 6 s to the 1280 width, and high is
            // checked again.
            Engine.RunFor(6f);
            Assert.Equal(1280, Screen.width);
            Assert.True(Shown("SettingPanel/BtnGraphicHigh/Checkmark"));

            Click("SettingPanel/BtnGraphicMedium");
            // Confirming medium keeps it, so the saved resolution width becomes 800.
            Click("CommonPopup/BtnConfirm");
            Engine.RunFor(6f);
            Assert.Equal(800, Saved.resolution.width);
            Assert.True(Shown("SettingPanel/BtnGraphicMedium/Checkmark"));
        }

        [Fact]
        public void SupportRewardIsCreditedOnceThenFailsAndFailsWithoutTheServer()
        {
            BootToHome();
            string rewards = Path.Combine(dataDir, "rewards.txt");
            // The file written here holds one line of short user ID, space and amount, so this
            // user is owed 50.
            File.WriteAllText(rewards, Saved.GetShortUserID() + " 50\n");
            var server = SupportServer.Start(rewards);
            Click("TopMenu/goBtnSetting");
            try
            {
                Click("SettingPanel/BtnSupport");
                Click("CommonPopup/BtnConfirm");
                // The reward arrives asynchronously, so the hard currency is polled for up to 60
                // s.
                Assert.True(Engine.RunUntil(() => Saved.hardCurrency == 50L, 60f));
                Assert.Equal("Customer support", PopupTitle());
                Assert.Contains("Reward/LabelRewardQty: 50", Player.Screen());

                Click("CommonPopup/BtnOK");
                // A second request for the same user gets the no-reward message, so the reward is
                // paid only once.
                Click("SettingPanel/BtnSupport");
                Click("CommonPopup/BtnConfirm");
                Assert.True(Engine.RunUntil(() => Player.Screen().Contains("There is no reward for you right now."), 60f));
            }
            finally
            {
                // Stopped in finally so a failed assertion does not leave the server running into
                // other tests.
                server.Stop();
            }
            Click("CommonPopup/BtnOK");
            // With the server stopped, a request ends in the same message and the balance stays at
            // 50.
            Click("SettingPanel/BtnSupport");
            Click("CommonPopup/BtnConfirm");
            Assert.True(Engine.RunUntil(() => Player.Screen().Contains("There is no reward for you right now."), 60f));
            Assert.Equal(50L, Saved.hardCurrency);
        }

        [Fact]
        public void SigningInAsAnotherAccountStartsAFreshProfile()
        {
            BootToHome();
            string userID = Saved.userID;
            Saved.AddSoftCurrency(120);
            try
            {
                // Signing in as another user must give a different ID and a profile without the
                // 120 soft currency added above.
                Restart("another-player");
                Assert.NotEqual(userID, Saved.userID);
                Assert.Equal(0L, Saved.softCurrency);
            }
            finally
            {
                // The default user is restored even when an assertion fails.
                Local.userId = "local-player";
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CloudConflictAfterAReinstallLoadsTheCloudsOrKeepsTheLocalProfile(bool useCloud)
        {
            BootToHome();
            Saved.AddHardCurrency(50);
            Click("TopMenu/goBtnSetting");
            // A forced sync puts the profile with 50 extra hard currency in the cloud. Deleting
            // PlayerPrefs then clears the local copy the way a reinstall would.
            Click("SettingPanel/BtnSyncForce", 2f);
            Player.Execute("quit");
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            ResetEngine();
            // The next boot stops at a popup that offers the found save.
            Boot("CommonPopup/BtnConfirm");
            Assert.Equal("Saved data found", PopupTitle());
            // Confirm loads the cloud profile with its 50, while close keeps the fresh local one
            // with 0; the restart checks that the choice sticks.
            Click(useCloud ? "CommonPopup/BtnConfirm" : "CommonPopup/BtnClose", 10f);
            Click("TitlePanel/BtnTouchToStart", 2f);
            Assert.Equal(useCloud ? 50L : 0L, Saved.hardCurrency);

            Restart();
            Assert.Equal(useCloud ? 50L : 0L, Saved.hardCurrency);
        }

        [Fact]
        public void HomeButtonsOpenTheirPagesAndSignedOutAchievementsEndInTheSignInFailure()
        {
            var logs = new List<string>();
            // Every log line is captured, because the external links are checked through their
            // "OpenURL:" log entries.
            Action<string, LogType> log = (text, type) => logs.Add(text);
            // Failed sign-in makes boot stop at a popup, and the game is then entered offline.
            Local.signInSucceeds = false;
            Debug.logged += log;
            try
            {
                Boot("CommonPopup/BtnOK");
                Click("CommonPopup/BtnOK");
                Click("TitlePanel/BtnOffline", 2f);
                Click("EmptyPanel/BtnRateIt");
                Click("EmptyPanel/BtnFacebook");
                Click("EmptyPanel/BtnCallHome");
                Click("EmptyPanel/BtnAchievements", 2f);
            }
            finally
            {
                Debug.logged -= log;
                // Removing the handler and restoring sign-in in finally keeps later tests
                // unaffected even when a click fails.
                Local.signInSucceeds = true;
            }
            Assert.Contains("OpenURL: market://details?id=YOUR_PACKAGE_NAME", logs);
            Assert.Contains("OpenURL: https://www.facebook.com/velrovoplayen", logs);
            Assert.Contains(logs, l => l.Contains("shopDeveloperSiteGoogle(http://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID)"));
            // When signed out, the achievements button must not show the achievements UI and must
            // end in the sign-in failure popup.
            Assert.DoesNotContain("Social: achievements UI shown", logs);
            Assert.Equal("Sign-in failed", PopupTitle());
        }

        [Fact]
        public void HomeRatingPopupOpensTheStoreThenTheGraphicsNoticeLeadsToSettings()
        {
            var logs = new List<string>();
            Action<string, LogType> log = (text, type) => logs.Add(text);
            Boot("TitlePanel/BtnTouchToStart");
            // The rate-it flag is set before entering home, so the rating popup is the first one
            // shown.
            Saved.IncSavedStatus(SavedFlags.eSavedFlagHaveToRateIt);
            Click("TitlePanel/BtnTouchToStart", 2f);
            Assert.Equal("Enjoying the game?", PopupTitle());

            // Only the confirm click is logged, so the store link comes from that click alone.
            Debug.logged += log;
            Click("CommonPopup/BtnConfirm");
            Debug.logged -= log;
            Assert.Contains("OpenURL: market://details?id=com.example.shooter", logs);
            // Confirming clears the flag so the popup is not shown again, and the graphics notice
            // follows; its confirm opens the settings.
            Assert.False(Saved.HasSavedStatus(SavedFlags.eSavedFlagHaveToRateIt));
            Assert.Equal("Graphics", PopupTitle());

            Click("CommonPopup/BtnConfirm");
            Assert.True(Shown("SettingPanel"));
        }
    }
}
