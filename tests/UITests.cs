/*
 * Tests UI pieces in isolation, building only the objects each one needs in code. Covered are the
 * NavigationRig back stack driven by the Escape key, the title's quit popup, UICommonPopupPanel
 * opened from the popup table, UIWallPanel lock counting, UIBuffItem's time text,
 * GHelper.ChangeLanguage and paused coroutines. PressBack presses Escape and steps one frame, and
 * MakePopup wires every label and button field of a popup built inactive. Tests that need table
 * data call GameMgrWithData first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UITests : EngineTest
    {
        static T Child<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        static void PressBack()
        {
            Input.PressKey(KeyCode.Escape);
            Engine.Tick();
        }

        static UICommonPopupPanel MakePopup()
        {
            GameObject go = new GameObject("UICommonPopupPanel");
            // Built inactive so the fields are wired before Awake, which Unity defers until
            // activation; the tests expect Open to activate it.
            go.SetActive(false);
            UICommonPopupPanel popup = go.AddComponent<UICommonPopupPanel>();
            popup.labelTitle = Child<UILabel>(go, "labelTitle");
            popup.labelContent = Child<UILabel>(go, "labelContent");
            popup.labelBtnOK = Child<UILabel>(go, "btnOK");
            // Each button's object is its label's object, so showing or hiding a button shows or
            // hides its label.
            popup.goBtnOK = popup.labelBtnOK.gameObject;
            popup.labelBtnClose = Child<UILabel>(go, "btnClose");
            popup.goBtnClose = popup.labelBtnClose.gameObject;
            popup.labelBtnConfirm = Child<UILabel>(go, "btnConfirm");
            popup.goBtnConfirm = popup.labelBtnConfirm.gameObject;
            popup.labelRewardQty = Child<UILabel>(go, "reward");
            popup.goReward = popup.labelRewardQty.gameObject;
            // The currency sprites sit under the reward object.
            popup.spriteHardCurrency = Child<UISprite>(popup.goReward, "hard");
            popup.spriteSoftCurrency = Child<UISprite>(popup.goReward, "soft");
            return popup;
        }

        [Fact]
        public void BackOnASubPanelComesToThePanelBelowAndEndsAtTheQuitAction()
        {
            NavigationRig navi = new GameObject("navi").AddComponent<NavigationRig>();
            var came = new List<string>();
            // Push takes an id, an action run on back, and an action run on coming back to the
            // entry. Per the trace below, the bottom entry's back action is the one that quits.
            navi.Push(1, () => came.Add("quit"), () => came.Add("home"));
            Action mapCome = null;
            // The map entry's come action pushes id 2 again, so coming back to it re-registers the
            // same entry.
            mapCome = () =>
            {
                came.Add("map");
                navi.Push(2, null, mapCome);
            };
            navi.Push(2, null, mapCome);
            navi.Push(3, null, () => came.Add("ready"));

            // Trace: back from 3 comes to 2 ("map", which repushes 2 without adding an entry).
            // Back from 2 comes to 1 ("home"). Back at 1 runs its back action ("quit").
            PressBack();
            PressBack();
            PressBack();

            Assert.Equal(new[] { "map", "home", "quit" }, came);
        }

        [Fact]
        public void RepushingAPanelDropsTheEntriesAboveIt()
        {
            NavigationRig navi = new GameObject("navi").AddComponent<NavigationRig>();
            var came = new List<string>();
            navi.Push(1, null, () => came.Add("home"));
            navi.Push(2, null, () => came.Add("weapon"));
            navi.Push(3, null, () => came.Add("shop"));
            // Pushing 2 again drops 3 above it, so one back comes to entry 1 and "home" is all
            // that runs.
            navi.Push(2, null, () => came.Add("weapon"));

            PressBack();

            Assert.Equal(new[] { "home" }, came);
        }

        [Fact]
        public void BackIsIgnoredWhileTheHardwareKeyIsLocked()
        {
            NavigationRig navi = new GameObject("navi").AddComponent<NavigationRig>();
            int backs = 0;
            navi.Push(1, () => backs++, null);

            // While locked, Escape runs no back action; after unlocking, the same press runs it
            // once.
            navi.LockHWKey();
            PressBack();
            Assert.Equal(0, backs);

            navi.UnlockHWKey();
            PressBack();
            Assert.Equal(1, backs);
        }

        [Fact]
        public void BackAtTitleOpensTheQuitPopupAgainAfterItWasClosed()
        {
            GameObject root = new GameObject("UIRootMain4");
            // Kept inactive so UIRootMain4 never wakes; only its navi and quitPopup fields are
            // used.
            root.SetActive(false);
            UIRootMain4 main4 = root.AddComponent<UIRootMain4>();
            main4.navi = new GameObject("navi").AddComponent<NavigationRig>();
            main4.quitPopup = Child<UIQuitPopupPanel>(new GameObject("popups"), "quitPopup");
            main4.quitPopup.gameObject.SetActive(false);
            // The bottom entry's back action is QuitAction, so Escape at the title opens the quit
            // popup.
            main4.navi.Push(root.GetInstanceID(), () => main4.QuitAction(null), null);

            PressBack();
            Assert.True(main4.quitPopup.gameObject.activeSelf);

            // Closing hides the popup, and a later back must open it again rather than being
            // ignored.
            main4.quitPopup.OnClickClose();
            Assert.False(main4.quitPopup.gameObject.activeSelf);

            PressBack();
            Assert.True(main4.quitPopup.gameObject.activeSelf);
            main4.quitPopup.OnClickConfirm();
            // Confirming asks the engine to quit.
            Assert.True(Engine.quitRequested);
        }

        [Fact]
        public void PopupWithAnUnknownIdIsNotOpened()
        {
            GameMgrWithData();
            UICommonPopupPanel popup = MakePopup();

            // An id missing from the popup table returns false and leaves the popup hidden.
            Assert.False(popup.Open("POPUP_NO_SUCH_ID"));
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void PopupShowsTheButtonsOfItsTableRowAndTheReward()
        {
            GameMgrWithData();
            UICommonPopupPanel popup = MakePopup();
            DataMgr dataMgr = Singleton<GameMgr>.Instance.dataMgr;

            // The callback given to Open sets a reward of 500 soft currency. The POPUP_LEVELUP row
            // shows only the OK button, and the reward shows the soft sprite and 500.
            Assert.True(popup.Open("POPUP_LEVELUP", () => popup.WhenReward(500, GameEnums.eSoftCurrency)));

            Assert.Equal(dataMgr.GetLang("POPUP_LEVELUP_TITLE"), popup.labelTitle.text);
            Assert.True(popup.goBtnOK.activeSelf);
            Assert.False(popup.goBtnClose.activeSelf);
            Assert.False(popup.goBtnConfirm.activeSelf);
            Assert.True(popup.goReward.activeSelf);
            Assert.True(popup.spriteSoftCurrency.gameObject.activeSelf);
            Assert.False(popup.spriteHardCurrency.gameObject.activeSelf);
            Assert.Equal("500", popup.labelRewardQty.text);
        }

        [Fact]
        public void PopupReopenedByItsOwnHandlerKeepsTheNewHandlersForLater()
        {
            GameMgrWithData();
            UICommonPopupPanel popup = MakePopup();
            var calls = new List<string>();

            popup.Open("POPUP_CUSTOMER_SUPPORT");
            // The confirm handler reopens the popup with another id and adds finish2 during that
            // reopening.
            popup.onConfirm += () =>
            {
                popup.Open("POPUP_CUSTOMER_SUPPORT_FAILURE");
                popup.onFinish += () => calls.Add("finish2");
            };
            popup.onFinish += () => calls.Add("finish1");

            // Confirm runs finish1 only, and the popup stays open for the new id. The later OK
            // runs finish2 and closes it, so finish1 does not run twice.
            popup.OnClickConfirm();
            Assert.Equal(new[] { "finish1" }, calls);
            Assert.True(popup.gameObject.activeSelf);

            popup.OnClickOK();
            Assert.Equal(new[] { "finish1", "finish2" }, calls);
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void PopupCountDownClosesItWhenTheTimeRunsOut()
        {
            GameMgrWithData();
            UICommonPopupPanel popup = MakePopup();
            var calls = new List<string>();

            Assert.True(popup.Open("POPUP_TRY_SET_RESOLUTION", "title", "content"));
            popup.onClose += () => calls.Add("revert");
            popup.onFinish += () => calls.Add("finish");
            // A 5 s countdown shows "left 5" at once by filling the format with the seconds left.
            popup.StartCoroutine(popup.CoroutineCountDown(5, "left {0}"));
            Assert.Equal("left 5", popup.labelContent.text);

            // Nothing happens by 4.5 s. By 5.5 s the popup has closed, running onClose and then
            // onFinish, in that order.
            Engine.RunFor(4.5f);
            Assert.Empty(calls);
            Engine.RunFor(1f);

            Assert.Equal(new[] { "revert", "finish" }, calls);
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void WallStaysUntilEveryLockIsUnlocked()
        {
            GameObject go = new GameObject("wall");
            go.SetActive(false);
            UIWallPanel wall = go.AddComponent<UIWallPanel>();

            // Locks are counted: two locks and one unlock keep the wall shown, and the second
            // unlock hides it.
            wall.LockWithAnim();
            wall.LockWithAnim();
            wall.UnlockWithAnim();
            Assert.True(go.activeSelf);

            wall.UnlockWithAnim();
            Assert.False(go.activeSelf);
        }

        [Fact]
        public void LeftTimeStringIsEmptyWhenExpiredAndShowsDaysWhenLong()
        {
            // 0 s gives empty text. 65 s is 1 min 5 s. 90001 s is 86400 + 3600 + 1, shown as 1 day
            // and 01:00:01.
            Assert.Equal(string.Empty, UIBuffItem.LeftTimeString(0));
            Assert.Equal("00:01:05", UIBuffItem.LeftTimeString(65));
            Assert.Equal("1d 01:00:01", UIBuffItem.LeftTimeString(90001));
        }

        [Fact]
        public void ChangeLanguageLocalisesKeyNamedLabelsOnly()
        {
            GameMgrWithData();
            GameObject root = new GameObject("root");
            UILabel keyLabel = Child<UILabel>(root, "BTN_CLOSE");
            // The key-named label is inactive, which checks that inactive labels are localised
            // too. The label holding plain text must keep "3/5".
            keyLabel.gameObject.SetActive(false);
            UILabel plainLabel = Child<UILabel>(root, "labelStamina");
            plainLabel.text = "3/5";

            bool done = false;
            Singleton<GameMgr>.Instance.StartCoroutine(Then(GHelper.ChangeLanguage(root.transform), () => done = true));
            Assert.True(Engine.RunUntil(() => done, 1f));

            Assert.Equal(Singleton<GameMgr>.Instance.dataMgr.GetLang("BTN_CLOSE"), keyLabel.text);
            Assert.NotEqual("BTN_CLOSE", keyLabel.text);
            Assert.Equal("3/5", plainLabel.text);
        }

        class Counter : MonoBehaviour
        {
            /// <summary>
            /// Frames counted while the coroutine runs.
            /// </summary>
            public int count;
            public CoroutineController controller;

            public IEnumerator Count()
            {
                while (true)
                {
                    count++;
                    yield return null;
                }
            }

            void OnDisable()
            {
                // Pauses the controller whenever the object is disabled.
                controller.Pause();
            }

            void OnEnable()
            {
                // The null check matters because OnEnable runs during AddComponent, before the
                // test assigns controller. Resume is only called from the paused state.
                if (null != controller && CoroutineState.Paused == controller.state)
                {
                    controller.Resume();
                }
            }
        }

        [Fact]
        public void PausedCoroutineResumesWhereItStoppedWhenReenabled()
        {
            Counter counter = new GameObject("counter").AddComponent<Counter>();
            // StartCoroutineEx returns a controller whose state the test reads.
            counter.controller = counter.StartCoroutineEx(counter.Count());
            Engine.RunFor(0.1f);
            int before = counter.count;

            // While disabled, the count stays put and the state reads Paused. Once enabled again,
            // the coroutine runs on and counts up from where it stopped.
            counter.gameObject.SetActive(false);
            Engine.RunFor(0.1f);
            Assert.Equal(CoroutineState.Paused, counter.controller.state);
            Assert.Equal(before, counter.count);

            counter.gameObject.SetActive(true);
            Engine.RunFor(0.1f);
            Assert.Equal(CoroutineState.Running, counter.controller.state);
            Assert.True(counter.count > before);
        }

    }
}
