/*
 * Drives the shop, gacha, casino and bundle screens through Play's scripted clicks and waits, then
 * checks both the screen text and GameDataManager's counters. Most tests boot through Boot, which
 * starts the game server, skips the first tutorial and the daily reward popup, and requires server
 * time and a ready rewarded video. A purchase is paid only after
 * OnePF.OpenIAB.TestMarkNextPurchasePaid; without it the store answers unpaid. GAME_INTERNET and
 * GAME_SERVER are changed inside try blocks and restored in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using AFramework;
using Stickman;
using Stickman.Ads;
using Stickman.Game;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;
using Xunit;

namespace GameTests
{
    // Shop area: chests, daily pieces, diamonds, bundles, boosters, casino and their popups.
    public class ShopTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty log.
        /// </summary>
        public ShopTests()
        {
            Play.Log = new StringWriter();
        }

        static GameDataManager Gm { get { return GameDataManager.instance; } }

        // Boots with the game server (server time), past the first tutorial and the daily reward popup,
        // until the first rewarded video is ready.
        string Boot()
        {
            Play.StartServer();
            string data = Play.Boot();
            Play.Do("click ButtonSkip", "wait 1", "click PopupDailyReward/ButtonClose", "wait 3");
            Assert.True(TimeServer.instance.IsServerTime);
            Assert.True(AdsManager.instance.IsVideoAvaiable());
            // The data folder is returned so that a test can boot again from the same save.
            return data;
        }

        // Opens the HUD's mini menu unless it is open, then presses one of its buttons.
        static void Menu(string button)
        {
            // Play.Text returns null for an element that is not on screen, so a missing caption is
            // read as a closed menu; clicking the toggle on an open menu would close it.
            if (Play.Text(button + "/Caption") == null)
            {
                Play.Do("click ButtonMiniHud", "wait 1");
            }
            Play.Do("click " + button, "wait 1");
        }

        // No exception was thrown and every popup was closed again.
        void AllClosed()
        {
            Play.NoException();
            // This also fails when any popup is still the current one, such as an unclosed
            // PopupOk.
            Assert.Null(PopUpManager.instance.GetCurrentPopup());
        }

        internal static int Equipments()
        {
            // Counts equipment over hero indices 0 to MaxHero - 1; SaveTests compares this sum
            // before and after a reload.
            return Enumerable.Range(0, HeroesManager.instance.MaxHero).Sum(i => InventoryManager.instance.GetHeroEquipments(i).Count);
        }

        static int Pieces(int hero)
        {
            // The cast assumes the hero's stat object is a HeroStat; any other type throws.
            return ((HeroStat)HeroesManager.instance.GetHero(hero).CharacterStat).EvolutionPieceCollected;
        }

        static void SetDiamonds(int value)
        {
            // Adds the difference, which may be negative: with 340 diamonds, SetDiamonds(300)
            // calls AddDiamond(-40).
            Gm.AddDiamond(value - Gm.GetCurrentDiamond());
        }

        [Fact]
        public void ChestsOpenFreeByAdAndForDiamonds()
        {
            string data = Boot();
            Menu("ButtonGacha");
            Assert.Equal("Free (1)", Play.Text("ButtonFreeChest_0/FreeText"));
            // The first chest of a player without equipment holds a piece of equipment.
            Play.Do("click ButtonFreeChest_0", "wait 2");
            // A new player has no equipment, so the first chest leaves exactly one item.
            Assert.Equal(1, Equipments());
            Assert.NotNull(Play.Text("PopupOpenChest/Viewport/Content/ItemTemplate(Clone)/Background/ItemNameText"));
            Play.Do("click ButtonSkipChest");
            Assert.Null(Play.Text("ItemTemplate(Clone)/Background/ItemNameText"));
            Assert.Null(Play.Text("ButtonFreeChest_0/FreeText"));

            // With no free chest left, chest 0 is bought with a rewarded video, which
            // TotalAdsViewed counts.
            int ads = AdsManager.instance.TotalAdsViewed;
            Play.Do("click ButtonBuyChest_0", "wait 5");
            Assert.Equal(ads + 1, AdsManager.instance.TotalAdsViewed);
            Assert.Equal(0, Gm.GetFreeChest(0));
            Assert.NotNull(Play.Text("ItemTemplate(Clone)/Background/ItemNameText"));
            Play.Do("click ButtonSkipChest");

            // The gold chest: 300 diamonds, ten rewards, one of them Epic equipment at least.
            SetDiamonds(300);
            int equipments = Equipments();
            Play.Do("click ButtonBuyChest_1", "wait 2");
            // 300 diamonds minus the 300 price leaves exactly 0.
            Assert.Equal(0, Gm.GetCurrentDiamond());
            // Play.Show lists on-screen texts as "path: value", so the rarity is matched in that
            // form.
            Assert.Contains("Background/RarityText: Epic", Play.Show());
            Assert.True(Equipments() > equipments);
            Play.Do("click ButtonSkipChest", "click PopupAllShop/ButtonClose");
            AllClosed();

            // Restarted under another region setting, the next free chest still waits for its time.
            Play.Do("quit");
            // th-TH uses the Thai Buddhist calendar by default; the stored next-chest time must
            // still read as pending after this reboot.
            Play.InCulture("th-TH", () =>
            {
                Play.Boot(data);
                Assert.Equal(0, Gm.GetDailyFreeChest());
            });
            Play.NoException();
        }

        [Fact]
        public void DailyPiecesFreeDiamondsAndDiamondPacks()
        {
            Boot();
            Menu("ButtonShop");
            Play.Do("click TabDaily");
            // Daily item 0 starts with three buys, and each buy gives hero 0 one evolution piece.
            Assert.Equal("Remain: 3", Play.Text("DailyItem_0/RemainText"));
            int pieces = Pieces(0);
            Play.Do("click ButtonDailyItem_0", "wait 5");
            Assert.Equal("Remain: 2", Play.Text("DailyItem_0/RemainText"));
            Assert.Equal(pieces + 1, Pieces(0));

            Play.Do("click TabDiamond");
            int diamonds = Gm.GetCurrentDiamond();
            Play.Do("click ButtonFreeDiamond", "wait 5");
            // A free diamond video pays 40 and uses one of the diamond ad counts, leaving 4.
            Assert.Equal(diamonds + 40, Gm.GetCurrentDiamond());
            Assert.Equal(4, Gm.DiamondAdsRemain);

            // The store answers unpaid: nothing is granted.
            Play.Do("click ButtonBuyDiamonds_1", "wait 1");
            Assert.Equal("The purchase could not be completed.", Play.Text("PopupOk/ContentText"));
            Assert.Equal(diamonds + 40, Gm.GetCurrentDiamond());
            Play.Do("click ButtonOk");

            // Paid: 100 diamonds and half as many again for the first purchase, shown before and not after.
            Assert.Equal("150", Play.Text("DiamondPack_1/AmoutText"));
            // Only the next purchase is marked paid, so the attempt above stayed unpaid.
            OnePF.OpenIAB.TestMarkNextPurchasePaid();
            Play.Do("click ButtonBuyDiamonds_1", "wait 1");
            // 40 from the free video plus 150 from the first-purchase pack gives diamonds + 190.
            Assert.Equal(diamonds + 190, Gm.GetCurrentDiamond());
            Assert.Equal("Thank you! Your purchase was successful.", Play.Text("PopupOk/ContentText"));
            Assert.Equal("100", Play.Text("DiamondPack_1/AmoutText"));
            Play.Do("click ButtonOk", "click PopupAllShop/ButtonClose");
            AllClosed();
        }

        [Fact]
        public void FingerPackOfferedByTheStageAndBoosterUpgradedByAds()
        {
            Boot();
            Assert.Null(Play.Text("ButtonBundlePacks/Caption"));
            // Reaching stage 21 (other tutorials done) runs the milestone tutorial that offers the finger pack.
            foreach (int id in new[] { 1, 2, 3, 4, 5, 6, 7, 10, 13, 14 })
            {
                TutorialManager.instance.ForceDoneTutorial(id);
            }
            StagesManager.instance.ChangeStage(21);
            Play.Do("wait 3", "click ButtonSkip", "wait 1", "click ButtonBundlePacks", "wait 1");
            Assert.Equal("Finger Pack", Play.Text("ItemPack_FingerPack/Name"));
            Play.Do("click ButtonBuyFingerPack", "wait 1");
            Assert.Equal("100", Play.Text("PopupBundleInfo/Items/Item_Diamond/AmountText"));
            Assert.NotNull(Play.Text("PopupBundleInfo/Items/Item_AutoPermanent/Name"));

            int diamonds = Gm.GetCurrentDiamond();
            // The first buy is unpaid and grants nothing. The second, marked paid, adds the pack's
            // 100 diamonds and the auto buff.
            Play.Do("click ButtonBuyBundle", "wait 1", "click ButtonOk");
            Assert.Equal(diamonds, Gm.GetCurrentDiamond());
            OnePF.OpenIAB.TestMarkNextPurchasePaid();
            Play.Do("click ButtonBuyBundle", "wait 1", "click ButtonOk");
            Assert.Equal(diamonds + 100, Gm.GetCurrentDiamond());
            Assert.True(Gm.GetDiamondBuff_AutoRemainTime() > 1e7f);
            // A bought pack removes both its shop entry and the offers button.
            Assert.Null(Play.Text("ItemPack_FingerPack/Name"));
            Assert.Null(Play.Text("ButtonBundlePacks/Caption"));

            // Fairy booster: five watched ads buy the next level.
            Assert.Equal("+10% fairy rewards", Play.Text("Booster_Fairy/DescriptionText"));
            // i counts down, so the prompt asks for 5, 4, 3, 2 and 1 more videos. After the fifth
            // video the level is 1 and the watch counter is back to 0.
            for (int i = 5; i > 0; i--)
            {
                Play.Do("click ButtonBoosterFairy", "wait 1");
                Assert.Equal("Watch " + i + " more videos to upgrade?", Play.Text("PopupYesNo/ContentText"));
                Play.Do("click ButtonYes", "wait 5");
            }
            Assert.Equal(1, Gm.GetBoosterFairyLevel());
            Assert.Equal(0, Gm.BoosterFairyAdsWatched);
            Assert.Equal("+20% fairy rewards", Play.Text("Booster_Fairy/DescriptionText"));
            Play.Do("click PopupAllShop/ButtonClose");
            AllClosed();
        }

        /// <summary>
        /// These are parallel tables indexed by reel result: sReels[r] is the reward kind and
        /// sAmounts[r] its amount, so both must match PopupCasino's reward order. PIECE amounts are
        /// counted in neither gold nor diamonds.
        /// </summary>
        static readonly PopupCasino.eCasinoReward[] sReels = { PopupCasino.eCasinoReward.GOLD, PopupCasino.eCasinoReward.PIECE, PopupCasino.eCasinoReward.GOLD, PopupCasino.eCasinoReward.DIAMOND, PopupCasino.eCasinoReward.GOLD, PopupCasino.eCasinoReward.DIAMOND };
        static readonly int[] sAmounts = { 35, 1, 70, 17, 200, 7 };

        // Spins, answers the double offer (none when answer is null) and checks the gold and diamonds the reels paid.
        static void SpinAndClaim(string spin, string answer)
        {
            PopupCasino casino = UnityEngine.Object.FindObjectOfType<PopupCasino>();
            BigInteger gold = Gm.GetCurrentGold();
            int diamonds = Gm.GetCurrentDiamond();
            // Eight seconds lets the reels stop and the double offer appear before its text is
            // read.
            Play.Do("click " + spin, "wait 8");
            Assert.Equal(answer == null ? null : "Watch a video to double your reward?", Play.Text("PopupYesNo/ContentText"));
            // The chosen reel indices are read by reflection from the popup's private field,
            // before the answer is given.
            int[] reels = (int[])typeof(PopupCasino).GetField("mNextRewardIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(casino);
            int times = answer == "ButtonYes" ? 2 : 1;
            // Example: reels {4, 0, 3} with ButtonYes give gold (200 + 35) * 2 = 470 units and
            // diamonds 17 * 2 = 34.
            int goldUnits = reels.Where(r => sReels[r] == PopupCasino.eCasinoReward.GOLD).Sum(r => sAmounts[r] * times);
            int diamondUnits = reels.Where(r => sReels[r] == PopupCasino.eCasinoReward.DIAMOND).Sum(r => sAmounts[r] * times);
            if (answer != null)
            {
                Play.Do("click " + answer, "wait 5");
            }
            // Gold is paid in units of the current stage's BossGold and compared as BigInteger;
            // diamonds are added as they are.
            Assert.True(gold + (BigInteger)goldUnits * StagesManager.instance.BossGold == Gm.GetCurrentGold());
            Assert.Equal(diamonds + diamondUnits, Gm.GetCurrentDiamond());
        }

        [Fact]
        public void CasinoSpinsAndAnAdDoublesTheReward()
        {
            Boot();
            // The battle stands still so that no drop adds gold or diamonds meanwhile.
            GameplayState.instance.PauseGame = true;
            Play.Wait(3);
            Menu("ButtonCasino");
            SpinAndClaim("ButtonSpinFree", "ButtonYes");
            // The free spin starts its timer, so HasFreeCasino turns false.
            Assert.False(Gm.HasFreeCasino());
            int ads = AdsManager.instance.TotalAdsViewed;
            // The ad spin costs one video, and refusing the double keeps the single payout.
            SpinAndClaim("ButtonSpinAds", "ButtonNo");
            Assert.Equal(ads + 1, AdsManager.instance.TotalAdsViewed);
            Play.Do("click PopupCasino/ButtonClose");
            AllClosed();
        }

        [Fact]
        public void AdOffersStopWhenNoVideoIsLeftOrTheDailyPiecesAreUsed()
        {
            Boot();
            try
            {
                // Offline: the video watched now is not replaced.
                Environment.SetEnvironmentVariable("GAME_INTERNET", "none");
                GameplayState.instance.PauseGame = true;
                // Writing into the returned array changes the live remaining count, so one buy
                // brings it to 0.
                Gm.DailyItemRemain()[0] = 1;
                Menu("ButtonShop");
                Play.Do("click TabDaily", "click ButtonDailyItem_0", "wait 5");
                Assert.Equal("Remain: 0", Play.Text("DailyItem_0/RemainText"));
                Assert.Null(Play.Text("DailyItem_1/ItemName"));
                Assert.False(AdsManager.instance.IsVideoAvaiable());
                Play.Do("click TabDiamond");
                // Play.Show marks disabled buttons with "(off)".
                Assert.Contains("ButtonFreeDiamond (off)", Play.Show());
                Play.Do("click PopupAllShop/ButtonClose");

                // No double offer: the spin pays once.
                Menu("ButtonCasino");
                Assert.Contains("ButtonSpinAds (off)", Play.Show());
                // With no video left there is no double offer; the null answer expects no
                // PopupYesNo text.
                SpinAndClaim("ButtonSpinFree", null);
                Play.Do("click PopupCasino/ButtonClose");

                TutorialManager.instance.ForceDoneTutorial(6);
                Menu("ButtonShop");
                Play.Do("click TabPackage", "click ButtonBoosterFairy", "click ButtonYes", "wait 1");
                // Accepting the booster prompt without a video shows this message and leaves the
                // watch count at 0.
                Assert.Equal("No video is available right now. Please try again later.", Play.Text("PopupOk/ContentText"));
                Play.Do("click ButtonOk", "click PopupAllShop/ButtonClose");
                Assert.Equal(0, Gm.BoosterFairyAdsWatched);
                AllClosed();
            }
            finally
            {
                // Clearing the variable in finally keeps later tests online even when an assert
                // throws.
                Environment.SetEnvironmentVariable("GAME_INTERNET", null);
            }
        }

        [Fact]
        public void FreeChestAndSpinWaitForTheirTimers()
        {
            Boot();
            // No evolve tutorial for the pieces the chests give.
            TutorialManager.instance.ForceDoneTutorial(5);
            Menu("ButtonGacha");
            Play.Do("click ButtonFreeChest_0", "wait 2", "click ButtonSkipChest", "wait 10");
            Assert.Null(Play.Text("ButtonFreeChest_0/FreeText"));
            // About ten seconds after the free chest, the countdown reads just under four hours.
            Assert.StartsWith("Free chest in 03:59:", Play.Text("GachaTab/FreeCountdownText"));
            Assert.Equal(0, Gm.GetFreeChest(0));
            // Once the server time passes the timer, the chest is free again.
            Gm.NextFreeGacha = TimeServer.instance.CurrentDateTime.AddSeconds(-1).ToString();
            Play.Do("wait 1");
            Assert.Equal("Free (1)", Play.Text("ButtonFreeChest_0/FreeText"));
            Assert.Null(Play.Text("GachaTab/FreeCountdownText"));

            // A stocked legendary chest opens free even when diamonds are short.
            SetDiamonds(0);
            // Chest 2 gets one stocked free copy; opening it uses the stock and not diamonds.
            Gm.AddFreeChest(2, 1);
            Play.Do("click ButtonFreeChest_2", "wait 2", "click ButtonSkipChest");
            Assert.Equal(0, Gm.GetCurrentDiamond());
            Assert.Equal(0, Gm.GetFreeChest(2));
            Assert.Contains("ButtonBuyChest_2 (off)", Play.Show());
            Play.Do("click PopupAllShop/ButtonClose");

            Menu("ButtonCasino");
            GameplayState.instance.PauseGame = true;
            Play.Do("click ButtonSpinFree", "wait 7", "click ButtonNo", "wait 1");
            Assert.StartsWith("Free spin in 03:59:", Play.Text("PopupCasino/FreeCountDown"));
            Assert.Contains("ButtonSpinFree (off)", Play.Show());
            Gm.NextFreeCasino = TimeServer.instance.CurrentDateTime.AddSeconds(-1).ToString();
            Play.Do("wait 1");
            Assert.True(Gm.HasFreeCasino());
            Play.Do("click PopupCasino/ButtonClose");
            AllClosed();
        }

        [Fact]
        public void DiamondsShortOpenTheShopOfferAndDeductNothing()
        {
            Boot();
            SetDiamonds(5);
            Menu("ButtonGacha");
            // Five diamonds are too few for chest 1, so its buy button shows as disabled.
            Assert.Contains("ButtonBuyChest_1 (off)", Play.Show());
            Play.Do("click PopupAllShop/ButtonClose");

            Menu("ButtonCasino");
            // A paid spin with too few diamonds opens PopupGotoShop instead of spinning, so no
            // double offer appears and nothing is deducted.
            Play.Do("click ButtonSpinBuy", "wait 6");
            Assert.Equal("Not enough diamonds. Go to the shop?", Play.Text("PopupGotoShop/ContentText"));
            Assert.Equal(5, Gm.GetCurrentDiamond());
            Assert.Null(Play.Text("PopupYesNo/ContentText"));
            Play.Do("click ButtonNo");
            // Declining returns to the casino popup.
            Assert.IsType<PopupCasino>(PopUpManager.instance.GetCurrentPopup());
            Play.Do("click ButtonSpinBuy", "click ButtonGotoShop", "wait 1");
            Assert.IsType<PopupAllShop>(PopUpManager.instance.GetCurrentPopup());
            // The shop opens on the diamond tab, which shows as "(off)" while selected.
            Assert.Contains("TabDiamond (off)", Play.Show());
            Play.Do("click PopupAllShop/ButtonClose", "click PopupCasino/ButtonClose");
            Assert.Equal(5, Gm.GetCurrentDiamond());
            AllClosed();
        }

        [Fact]
        public void BundleWaitsForServerTimeAndIsNotOfferedAgainWhenBoughtOrExpired()
        {
            const string pack = PopupAllShop_PackageTab.FingerPack;
            Play.StartServer();
            // The current server setting is kept so that finally can restore it.
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            try
            {
                // Without server time the bundle waits (CAN_ACTIVE) and is not offered.
                Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:1");
                Play.Boot();
                Play.Do("click ButtonSkip", "wait 1", "click PopupDailyReward/ButtonClose");
                // Made available without server time, the bundle stays CAN_ACTIVE instead of being
                // activated.
                Gm.BundleSetAvailable(pack);
                Assert.Equal(BundleItemData.eBundleState.CAN_ACTIVE, Gm.BundleGetData(pack).State);
                Assert.False(Gm.IsBundleAvaialbe(pack));
                Assert.Null(Play.Text("ButtonBundlePacks/Caption"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_SERVER", server);
            }
            // The server answers at the next try: the bundle is activated for its hours and offered.
            Play.Wait(6);
            Assert.True(TimeServer.instance.IsServerTime);
            Assert.Equal(BundleItemData.eBundleState.ACTIVATED, Gm.BundleGetData(pack).State);
            // TimeExpired is stored as text and read back with DateTime.Parse under the current
            // culture.
            Assert.True(DateTime.Parse(Gm.BundleGetData(pack).TimeExpired) > DateTime.UtcNow.AddDays(365));
            Assert.Equal("Offers", Play.Text("ButtonBundlePacks/Caption"));
            // A pack the shop does not know is never offered.
            Gm.BundleSetAvailable(PopupAllShop_PackageTab.GoldenPack);
            Assert.False(Gm.IsBundleAvaialbe(PopupAllShop_PackageTab.GoldenPack));

            // An expired pack stays unavailable even when it is set available again, and the
            // offers button is gone after the next update.
            Gm.BundleForceExpire(pack);
            Gm.BundleSetAvailable(pack);
            Assert.False(Gm.IsBundleAvaialbe(pack));
            Play.Do("wait 1");
            Assert.Null(Play.Text("ButtonBundlePacks/Caption"));

            // Bought: stays bought, even when expired or offered again later.
            Gm.BundleSetAvailable(pack, true);
            // Once bought, later expire and set-available calls leave the state at BOUGHT, and no
            // bundle is offered.
            Gm.BundleSetBought(pack);
            Gm.BundleForceExpire(pack);
            Gm.BundleSetAvailable(pack);
            Assert.Equal(BundleItemData.eBundleState.BOUGHT, Gm.BundleGetData(pack).State);
            Assert.False(Gm.IsAnyBundleAvaialbe());
            AllClosed();
        }

        [Fact]
        public void ShopTabsAndRewardPopupsOpenAndClose()
        {
            Boot();
            TutorialManager.instance.ForceDoneTutorial(6);
            Menu("ButtonShop");
            string[] panels = { "Booster_Fairy", "DailyItem_0", "Chest_0/Name", "FreeDiamond/AmoutText" };
            string[] tabs = { "TabPackage", "TabDaily", "TabGacha", "TabDiamond" };
            // Each click must select only its own tab. The clicked tab shows "(off)", and because
            // both arrays share one order, panel j is present exactly when j equals i.
            for (int i = 0; i < tabs.Length; i++)
            {
                string screen = Play.Do("click " + tabs[i], "show");
                Assert.Contains(tabs[i] + " (off)", screen);
                for (int j = 0; j < panels.Length; j++)
                {
                    Assert.Equal(i == j, screen.Contains(panels[j]));
                }
            }
            Play.Do("click PopupAllShop/ButtonClose");

            // Offline gold comes back through the reward popup; taking it closes the popup.
            OfflineGold.instance.OfflineGoldValue = 1000;
            OfflineGold.instance.OnOfflineBtnClick(null);
            Play.Do("wait 1");
            Assert.Equal("+2K", Play.Text("PopupEnhanceRewardAds/BonusValue"));
            Play.Do("click ButtonRewardSkip", "wait 1");
            // Taking the reward with the skip button must leave no popup open.
            AllClosed();
        }
    }
}
