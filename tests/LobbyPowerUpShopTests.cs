/*
 * Exercises the lobby's power-up panel, shop and home promotion banner by clicking paths under the
 * lobby root and reading back panel components and the GameMgr's saved data. The local BootToHome
 * hides the base version: it closes the popup shown on arriving home and returns the lobby root,
 * so tests can reach panels directly. AssertPopup compares the active popup's title with the
 * localized text for the popup ID's _TITLE key, so those checks hold in any language. Prices,
 * balances and stamina are traced from a fresh profile, and the test-purchase switch is reset in
 * finally.
 */
using System.Linq;
using OnePF;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LobbyPowerUpShopTests : EngineTest
    {
        static GameMgr GM
        {
            get { return Singleton<GameMgr>.Instance; }
        }

        /// <summary>
        /// Hides EngineTest.BootToHome; the close click asserts that a popup is present on arrival.
        /// </summary>
        new static UIRootMain4 BootToHome()
        {
            EngineTest.BootToHome();
            Click("CommonPopup/BtnClose");
            Engine.RunFor(1f);
            return Object.FindObjectOfType<UIRootMain4>();
        }

        static void Click(string path)
        {
            Assert.Equal("", Player.Execute("click UIRootMain4/" + path));
            Engine.RunFor(0.5f);
        }

        static string Label(string path)
        {
            return GameObject.Find("UIRootMain4/" + path).GetComponent<UILabel>().text;
        }

        /// <summary>
        /// The popup ID gets "_TITLE" added before lookup, so "POPUP_NEED_BILL" is compared with
        /// the text for "POPUP_NEED_BILL_TITLE".
        /// </summary>
        static void AssertPopup(UIRootMain4 main4, string popupID)
        {
            Assert.True(main4.commonPopup.gameObject.activeSelf);
            Assert.Equal(GM.dataMgr.GetLang(popupID + "_TITLE"), main4.commonPopup.labelTitle.text);
        }

        static UIShopItem[] ShopItems(UIRootMain4 main4)
        {
            return main4.shopPanel.shopScrollView.grid.GetComponentsInChildren<UIShopItem>();
        }

        /// <summary>
        /// Opens the shop, switches to the category, waits a second, and returns the item the panel
        /// selects by default.
        /// </summary>
        static UIShopItem OpenShop(string category)
        {
            Click("BottomMenu/goBtnShop");
            Click("ShopPanel/" + category);
            Engine.RunFor(1f);
            return Object.FindObjectOfType<UIShopPanel>().selectedShopItem;
        }

        [Fact]
        public void PowerUpTabsListTheirItemsAndAnUpgradeChargesBillsForALevel()
        {
            UIRootMain4 main4 = BootToHome();
            GM.savedData.AddSoftCurrency(1000);
            Click("BottomMenu/goBtnPowerUp");
            UIPowerUpItem[] drops = main4.powerupPanel.GetComponentsInChildren<UIPowerUpItem>();
            // The default tab lists six items, and none of them shows a quantity frame.
            Assert.Equal(6, drops.Length);
            Assert.All(drops, item => Assert.False(item.goItemQtyFrame.activeSelf));
            Assert.Equal("200", Label("PowerUpPanel/BtnUpgrade/LabelPrice"));

            Click("PowerUpPanel/BtnUpgrade");

            // Paying the 200 price from the 1000 added leaves 800 bills.
            Assert.Equal("800", Label("TopMenu/SpriteSoftCurrency/LabelSoftCurrency"));
            // The default selection is the fourth item, which rises from level 1 to 2 of a maximum
            // of 10.
            Assert.Equal("2", drops[3].labelCurLevel.text);
            Assert.Equal("10", drops[3].labelMaxLevel.text);

            Click("PowerUpPanel/BtnBoost");
            UIPowerUpItem[] boosts = main4.powerupPanel.GetComponentsInChildren<UIPowerUpItem>();
            // The boost tab lists exactly these three IDs in this order, each with a quantity of
            // 0.
            Assert.Equal(new[] { 3001, 3002, 3003 }, boosts.Select(item => item.itemData.id));
            Assert.All(boosts, item => Assert.Equal("0", item.labelItemQty.text));
            // At level 10 the selected item's price label reads "Max" instead of a cost.
            GM.savedData.SetLvAtAbilUseItem(GameEnums.eAbilUseItemExMagzine, 10);
            boosts[1].OnClick();
            Assert.Equal("Max", Label("PowerUpPanel/BtnUpgrade/LabelPrice"));
        }

        [Fact]
        public void UpgradeWithoutBillsChangesNothingAndItsPopupOpensTheBillShop()
        {
            UIRootMain4 main4 = BootToHome();
            Click("BottomMenu/goBtnPowerUp");

            Click("PowerUpPanel/BtnUpgrade");

            // Without bills the upgrade only shows the popup, and the level stays at 1.
            AssertPopup(main4, "POPUP_NEED_BILL");
            Assert.Equal(1, GM.savedData.GetLvAtAbilUseItem(GameEnums.eAbilUseItemMagazineRate));
            Click("CommonPopup/BtnConfirm");
            Engine.RunFor(0.5f);
            Assert.True(main4.shopPanel.gameObject.activeSelf);
            // The popup's confirm opens the shop filtered to soft-currency products.
            Assert.All(ShopItems(main4), item => Assert.Equal(GameEnums.eShopSoftCurrency, item.pitem.placeType));
        }

        [Fact]
        public void GoToPowerUpWithBoostOpensTheBoostTab()
        {
            UIRootMain4 main4 = BootToHome();

            // Called directly rather than through a click.
            main4.powerupPanel.GoToPowerUpWithBoost();
            Engine.RunFor(0.5f);

            Assert.True(main4.powerupPanel.gameObject.activeSelf);
            // Every listed item has a property in the boost range.
            Assert.All(main4.powerupPanel.GetComponentsInChildren<UIPowerUpItem>(),
                       item => Assert.True(item.itemData.HasPropertyByRange(GameEnums.eBoostBegin, GameEnums.eBoostEnd)));
        }

        [Fact]
        public void EachShopCategoryListsItsProducts()
        {
            UIRootMain4 main4 = BootToHome();
            Click("BottomMenu/goBtnShop");
            foreach (string category in new[] { "SoftCurrency", "HardCurrency", "Stamina", "Buff", "Recommend" })
            {
                Click("ShopPanel/Btn" + category);
                // The button name maps to a place type by adding "eShop", for example "Buff"
                // becomes eShopBuff. The listed count must equal the number of products with that
                // place type.
                GameEnums place = GameEnumUtil.StringToEnum("eShop" + category);
                Assert.Equal(GM.dataMgr.products.Count(p => p.placeType == place), ShopItems(main4).Length);
            }
        }

        [Fact]
        public void BillsAreBoughtWithSkullCoinsAfterTheConfirmPopup()
        {
            UIRootMain4 main4 = BootToHome();
            GM.savedData.AddHardCurrency(100);
            OpenShop("BtnSoftCurrency");

            // Buying first asks for confirmation, and nothing is spent until it is confirmed.
            Click("ShopPanel/BtnBuy");
            AssertPopup(main4, "POPUP_BUY_CONFIRM");
            Assert.Equal(100, GM.savedData.hardCurrency);
            Click("CommonPopup/BtnConfirm");

            // The default bill pack costs 10 hard currency and gives 1000 bills, so 100 drops to
            // 90.
            Assert.Equal("90", Label("TopMenu/SpriteHardCurrency/LabelHardCurrency"));
            Assert.Equal("1000", Label("TopMenu/SpriteSoftCurrency/LabelSoftCurrency"));
        }

        [Fact]
        public void FoodRefillAndFoodBagAtFullShowTheFullPopup()
        {
            UIRootMain4 main4 = BootToHome();
            GM.savedData.AddHardCurrency(100);
            OpenShop("BtnStamina");

            // On a fresh profile stamina is full, so the default refill is refused with the full
            // popup.
            Click("ShopPanel/BtnBuy");
            AssertPopup(main4, "POPUP_FOOD_FULL");

            // Expanding stamina to its maximum makes the food bag (5003) refused as well, even
            // after confirming, and no hard currency is spent.
            GM.savedData.ExpandStamina(GM.dataMgr.conf.staminaExpandMax);
            UIShopItem foodBag = ShopItems(main4).First(item => item.pitem.itemID == 5003);
            foodBag.OnClick();
            Click("ShopPanel/BtnBuy");
            Click("CommonPopup/BtnConfirm");
            AssertPopup(main4, "POPUP_FOOD_FULL");
            Assert.Equal(100, GM.savedData.hardCurrency);
        }

        [Fact]
        public void FreeFoodWithoutAnAdShowsThePromotionPopupAndGrantsNothing()
        {
            UIRootMain4 main4 = BootToHome();
            // Spending 10 of 30 leaves 20, so the stamina is no longer full, and the default
            // stamina item is paid for with an ad.
            GM.savedData.TryConsumeStamina(10, GHelper.GetUnixTimestampWithUtc());
            Assert.Equal(GameEnums.ePromotionAd, OpenShop("BtnStamina").pitem.payType);

            Click("ShopPanel/BtnBuy");

            // The purchase ends in the promotion popup instead, and stamina stays at 20.
            AssertPopup(main4, "POPUP_STAMINA_PROMOTION");
            Assert.Equal(20, GM.savedData.stamina);
            Assert.False(main4.wallPanel.gameObject.activeSelf);
        }

        [Fact]
        public void UnpaidRealMoneyProductShowsTheFailedPurchasePopupAndGrantsNothing()
        {
            UIRootMain4 main4 = BootToHome();
            OpenShop("BtnHardCurrency");
            // Real-money items show OpenIAB's default price.
            Assert.Equal(OpenIAB.defaultPrice, Label("ShopPanel/BtnBuy/LabelPrice"));

            Click("ShopPanel/BtnBuy");

            // An unpaid purchase shows the sync popup and grants no hard currency.
            AssertPopup(main4, "POPUP_SHOP_SYNC");
            Assert.Equal(0, GM.savedData.hardCurrency);
            Assert.False(main4.wallPanel.gameObject.activeSelf);
        }

        [Fact]
        public void PaidPurchasesAreFulfilled()
        {
            UIRootMain4 main4 = BootToHome();
            // Makes test purchases report success; it is reset in finally so other tests keep
            // failing purchases.
            OpenIAB.testPurchaseSucceeds = true;
            try
            {
                UIShopItem pack = OpenShop("BtnRecommend");
                Assert.Equal(7001, pack.pitem.itemID);
                Click("ShopPanel/BtnBuy");
                Engine.RunFor(1f);

                AssertPopup(main4, "POPUP_BUY_COMPLETE");
                // Pack 7001 grants 100 hard currency, 10000 soft currency and 5 extra stamina.
                // Afterwards its item is hidden and it is no longer offered as a promotion.
                Assert.Equal(100, GM.savedData.hardCurrency);
                Assert.Equal(10000, GM.savedData.softCurrency);
                Assert.Equal(5, GM.savedData.staminaEx);
                Assert.False(pack.gameObject.activeSelf);
                Assert.False(GM.promotionMgr.IsViewPromotionPackage(7001));

                OpenShop("BtnStamina");
                ShopItems(main4).First(item => item.pitem.itemID == 5002).OnClick();
                Engine.RunFor(1f);
                Click("ShopPanel/BtnBuy");
                Engine.RunFor(1f);
                // After buying item 5002, the top bar shows the unlimited-food text instead of a
                // count.
                Assert.Equal(GM.dataMgr.GetLang("Key_Food_Unlimited"), Label("TopMenu/SpriteStamina/LabelStamina"));
            }
            finally
            {
                OpenIAB.testPurchaseSucceeds = false;
            }
        }

        [Fact]
        public void HomeBannerShowsThePackAndOpensItInTheRecommendedShop()
        {
            UIRootMain4 main4 = BootToHome();
            // The banner shows the cached pack's localized name and a time left in hh:mm:ss form.
            Assert.Equal(GM.dataMgr.GetLang(GM.promotionMgr.cachedPromotionPack.nk), Label("EmptyPanel/PromotionPackageFrame/LabelPackageName"));
            Assert.Matches(@"\d\d:\d\d:\d\d", Label("EmptyPanel/PromotionPackageFrame/LabelPackageLeftTime"));

            Click("EmptyPanel/PromotionPackageFrame");

            Assert.True(main4.shopPanel.gameObject.activeSelf);
            // Clicking the banner opens the recommended shop with that pack already selected.
            Assert.Equal(GM.promotionMgr.cachedPromotionPack.id, main4.shopPanel.selectedShopItem.pitem.itemID);
            Assert.All(ShopItems(main4), item => Assert.Equal(GameEnums.eShopRecommend, item.pitem.placeType));
        }

        [Fact]
        public void ExpiredBannerHidesAndTheNextPackShowsAtFullSize()
        {
            BootToHome();
            GameObject frame = GameObject.Find("UIRootMain4/EmptyPanel/PromotionPackageFrame");
            SavedPromotionData spd = GM.promotionMgr.cachedSpd;
            // An exposure time one second in the past expires the banner, and within 2 s its frame
            // is hidden.
            spd.exposureTime = GHelper.GetUnixTimestampWithUtc() - 1;
            Engine.RunFor(2f);
            Assert.False(frame.activeSelf);

            // Moving the exposure time back by one more exposure period and returning home through
            // the shop makes the frame show again at scale one.
            spd.exposureTime -= GM.promotionMgr.cachedPromotionPack.exposurePeriod;
            Click("BottomMenu/goBtnShop");
            Click("BottomMenu/goBtnEmpty");
            Assert.True(frame.activeSelf);
            Assert.Equal(Vector3.one, frame.transform.localScale);
        }

        [Fact]
        public void SpentStaminaRegeneratesOnTheTopBarAndSchedulesTheFullNoticeUnlessPushIsOff()
        {
            BootToHome();
            long chargeTime = GM.dataMgr.conf.staminaChargeTime;
            AndroidPlugins.calls.Clear();

            // Spending 12 with a timestamp one charge period old leaves 30 − 12 = 18, and one
            // point has already regenerated. So the top bar should read 19/30 once it refreshes.
            GM.savedData.TryConsumeStamina(12, GHelper.GetUnixTimestampWithUtc() - chargeTime);
            // Notification 1 is scheduled at (12 × chargeTime + 10) × 1000; with a charge time of
            // 300 that is 3,610,000.
            Assert.Contains(AndroidPlugins.calls, call => call.Contains("UnityLocalNotifier.SetNotification(1, " + (12 * chargeTime + 10) * 1000));
            Engine.RunFor(6f);
            Assert.Equal("19/30", Label("TopMenu/SpriteStamina/LabelStamina"));

            // With the push flag removed and the notifier refreshed, spending stamina schedules
            // nothing.
            GM.savedData.RemSavedStatus(SavedFlags.eSavedFlagPush);
            GM.notiMgr.Refresh();
            AndroidPlugins.calls.Clear();
            GM.savedData.TryConsumeStamina(5, GHelper.GetUnixTimestampWithUtc());
            Assert.DoesNotContain(AndroidPlugins.calls, call => call.Contains("SetNotification"));
        }
    }
}
