/*
 * Drives the hero features of the game through the Play harness: it boots a prepared save, clicks
 * named UI objects, waits game time and reads shown texts, then checks the results against
 * HeroesManager, InventoryManager and GameDataManager. Start writes the watched-video count into
 * the save folder before the first boot. Restart quits and boots the same folder, so the tests
 * that call it check what the save keeps. Hero and Stat read the created hero objects, and Gold
 * and SetGold move the balance through GameDataManager.AddGold. Each test ends with NoErrors, so
 * it must close every popup it opened.
 */
using System;
using System.IO;
using System.Linq;
using AFramework;
using Stickman.Config;
using Stickman.Game;
using Stickman.Item;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    // Hero area: level-up, the hero screen, unlocks, evolution, equipment and their popups.
    public class HeroTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test begins with its own
        /// empty log writer.
        /// </summary>
        public HeroTests()
        {
            Play.Log = new StringWriter();
        }

        // A new game with its tutorials done and the given number of videos already watched, on the battle HUD.
        string Start(int adsViewed = 0)
        {
            // The folder returned here is the save location for every later boot and restart in
            // the test.
            string data = Play.PastTutorials();
            // The count is written before Open boots the game, so the unlock checks see it from
            // the start; with 49, the video-locked hero shows "Watch 1 more videos to unlock".
            File.WriteAllText(Path.Combine(data, "adsdata.json"), "{\"TotalAdsViewed\":" + adsViewed + "}");
            Open(data);
            // Returned so that a test can later pass the same folder to Restart.
            return data;
        }

        static void Open(string data)
        {
            Play.Boot(data);
            // Closes the daily reward calendar by its full path, so the battle HUD is the top
            // screen when the test body starts.
            Play.Do("click PopupDailyReward/ButtonClose");
        }

        static void Restart(string data)
        {
            // The game is quit first, so everything the test reads afterwards comes from a new
            // boot on the same folder.
            Play.Do("quit");
            Open(data);
        }

        // No exception was logged and every popup was closed again.
        void NoErrors()
        {
            Play.NoException();
            Assert.Null(PopUpManager.instance.GetCurrentPopup());
        }

        static HeroLogic Hero(int id)
        {
            // Tests call this again after a Restart instead of keeping an earlier reference.
            return HeroesManager.instance.GetCreatedHero(id);
        }

        static HeroStat Stat(int id)
        {
            // CharacterStat is cast to HeroStat to reach the level, prices, skill levels and
            // equipment slots the tests read.
            return (HeroStat)Hero(id).CharacterStat;
        }

        static BigInteger Gold
        {
            get { return GameDataManager.instance.GetCurrentGold(); }
        }

        static void SetGold(BigInteger value)
        {
            // Adds the difference, which is negative when lowering, so the balance ends exactly at
            // the value: from 300 gold, SetGold(1000) adds 700 and SetGold(0) adds -300. The tests
            // read button states such as interactable only after the short wait.
            GameDataManager.instance.AddGold(value - Gold);
            Play.Wait(0.1f);
        }

        static Button ButtonOf(string path)
        {
            // The predicate accepts any match, so the first Button found at the path is returned.
            return Host.Shell.Find<Button>(path, b => true);
        }

        static bool Shown(string path)
        {
            // An object counts as shown when Find returns one for the path; after the hero
            // evolves, the evolve button gives false.
            return Host.Shell.Find<Transform>(path, t => true) != null;
        }

        // Sets the stage and lets the game play its boss wave until the next stage starts.
        static void BeatStage(int stage)
        {
            StagesManager.instance.ChangeStage(stage);
            Play.Wait(3f);
            GameDataManager.instance.GetModeData(0)[-1].Wave = 8;
            // Polls in one-second steps, at most 120 of them, and stops as soon as the level
            // differs; if the boss is not beaten by then, the assert below fails.
            for (int i = 0; i < 120 && StagesManager.instance.GetCurrentLevel() == stage; i++)
            {
                Play.Wait(1f);
            }
            Assert.Equal(stage + 1, StagesManager.instance.GetCurrentLevel());
        }

        [Fact]
        public void LevelUpFromTheHudAndTheHeroScreen()
        {
            Start();
            // With no gold the HUD upgrade button must be disabled.
            SetGold(0);
            Assert.Equal("Lv.1", Play.Text("HeroInfo_0/InfoBar/LevelText"));
            Assert.False(ButtonOf("ButtonUpgrade_0").interactable);
            // 1000 gold covers the level 1 price of 25 × 1.08 = 27, so one click reaches level 2
            // and the balance drops below 1000.
            SetGold(1000);
            Play.Do("click ButtonUpgrade_0", "wait 0.5");
            Assert.Equal(2, Stat(0).Level);
            Assert.Equal("Lv.2", Play.Text("HeroInfo_0/InfoBar/LevelText"));
            Assert.True(Gold < (BigInteger)1000);

            Play.Do("click ButtonHeroInfo");
            Assert.Equal("Lv.2", Play.Text("LevelTab/LevelNumText"));
            // The attack text shows the damage without its fraction: level 2 is 10 × 2 × 1.04 =
            // 20.8, shown as 20, and level 3 is 10 × 3 × 1.04² = 32.448, shown as 32.
            Assert.Equal("20", Play.Text("LevelTab/AttackNumText"));
            Play.Do("click ButtonLevelUp", "wait 0.2");
            Assert.Equal("Lv.3", Play.Text("LevelTab/LevelNumText"));
            Assert.Equal("32", Play.Text("LevelTab/AttackNumText"));
            // A level-up on the hero screen also updates that hero's HUD row.
            Assert.Equal("Lv.3", Play.Text("HeroInfo_0/InfoBar/LevelText"));
            Play.Do("click PopupHeroInfo/ButtonClose");
            NoErrors();
        }

        [Fact]
        public void HeroScreenSelectsTabsSetsLeaderUpgradesSkillAndShowsHelp()
        {
            Start();
            // Stage 5 unlocks the second hero, which is selected below; the HUD is read after a 2
            // s wait.
            StagesManager.instance.ChangeStage(5);
            Play.Wait(2f);
            SetGold(1000);
            Assert.Equal("Leader", Play.Text("HeroInfo_0/ButtonSkill_0/LeaderIcon/Mark"));
            Play.Do("click ButtonHeroInfo", "click HeroButton_1");
            Assert.Equal("Mermaid", Play.Text("Left/HeroName"));
            // The selected hero's list button is disabled and the others stay enabled; the
            // selected tab below behaves the same way.
            Assert.False(ButtonOf("HeroButton_1").interactable);
            Assert.True(ButtonOf("HeroButton_0").interactable);
            Assert.Equal("Inactive", Play.Text("LeaderSkillStateText"));
            // Setting the leader turns the state text to "Active", disables the button and moves
            // LeaderId from 0 to 1.
            Play.Do("click ButtonSetLeader");
            Assert.Equal("Active", Play.Text("LeaderSkillStateText"));
            Assert.False(ButtonOf("ButtonSetLeader").interactable);
            Assert.Equal(1, HeroesManager.instance.LeaderId);

            Play.Do("click TabSkill");
            // Play.Text gives null for a text that is not shown, so a null proves the level tab
            // closed when the skill tab opened.
            Assert.Null(Play.Text("LevelTab/LevelNumText"));
            Assert.False(ButtonOf("TabSkill").interactable);
            Assert.Equal("Skill Lv.1", Play.Text("SkillTab/ActiveSkillLevel"));
            // The 1000 gold set above pays for one skill step, from Skill Lv.1 to 2.
            Play.Do("click ButtonUpgradeSkill");
            Assert.Equal("Skill Lv.2", Play.Text("SkillTab/ActiveSkillLevel"));
            Assert.Equal(2, Stat(1).SkillLevel[0]);
            Play.Do("click TabEquipment");
            Assert.Equal("1/1", Play.Text("EquipmentTab/EquipmentPageText"));
            Assert.Null(Play.Text("SkillTab/ActiveSkillLevel"));

            // Each help panel is closed before the next one opens, and the assert after each click
            // checks that the previous panel's text is gone.
            Play.Do("click TabLevel", "click ButtonStatHelp");
            Assert.StartsWith("Dmg: ", Play.Text("StatHelpInfo/HelpInfoText"));
            Play.Do("click StatHelpInfo/ButtonCloseHelp", "click PassiveSkill_0");
            Assert.Null(Play.Text("StatHelpInfo/HelpInfoText"));
            // The expected name is read from entry 1 of the passive list in the hero's evolution 0
            // config, so the check follows the config rather than a fixed string.
            Assert.Equal(Hero(1).CharacterInfo.EvolutionLevelInfos[0].PassiveSkills[1].Name, Play.Text("PassiveSkillHelpInfo/SkillName"));
            Play.Do("click PassiveSkillHelpInfo/ButtonCloseHelp", "click ButtonElementHelp");
            Assert.Null(Play.Text("PassiveSkillHelpInfo/SkillName"));
            Assert.Contains("+25%", Play.Text("ElementHelpInfo/HelpInfoText"));
            Play.Do("click ElementHelpInfo/ButtonCloseHelp", "click PopupHeroInfo/ButtonClose", "wait 0.2");
            Assert.Null(Play.Text("ElementHelpInfo/HelpInfoText"));

            // The HUD's leader mark moved with the leader.
            Assert.Equal("Leader", Play.Text("HeroInfo_1/ButtonSkill_1/LeaderIcon/Mark"));
            Assert.Null(Play.Text("HeroInfo_0/ButtonSkill_0/LeaderIcon/Mark"));
            NoErrors();
        }

        [Fact]
        public void LockedHeroesShowHowTheyUnlockAndUnlockByStageAndByVideos()
        {
            Start(adsViewed: 49);
            // A locked hero's HUD skill button opens PopupUnlockHero instead of using the skill.
            Play.Do("click ButtonSkill_1");
            Assert.Equal("Mermaid", Play.Text("PopupUnlockHero/HeroNameText"));
            Assert.Equal("Unlocks at stage 5", Play.Text("PopupUnlockHero/UnlockText"));
            Play.Do("click PopupUnlockHero/ButtonClose", "click ButtonSkill_5");
            Assert.Equal("Marcus", Play.Text("PopupUnlockHero/HeroNameText"));
            // 49 of the 50 videos this hero needs come from the ads file, which leaves 1.
            Assert.Equal("Watch 1 more videos to unlock", Play.Text("PopupUnlockHero/UnlockText"));
            Play.Do("click PopupUnlockHero/ButtonClose", "click ButtonHeroInfo", "click HeroButton_1");
            // The hero screen shows the unlock text where the level tab would be.
            Assert.Equal("Unlocks at stage 5", Play.Text("UnlockInfo/UnlockInfoText"));
            Assert.Null(Play.Text("LevelTab/LevelNumText"));
            Play.Do("click PopupHeroInfo/ButtonClose");

            // Beating stage 4 brings stage 5, which unlocks hero 1 at level 5; hero 2 stays
            // locked.
            BeatStage(4);
            Assert.True(HeroesManager.instance.IsHeroUnlocked(1));
            Assert.Equal("Lv.5", Play.Text("HeroInfo_1/InfoBar/LevelText"));
            Assert.Null(Play.Text("HeroInfo_1/UnlockRequirementText"));
            Assert.False(HeroesManager.instance.IsHeroUnlocked(2));

            // The 50th video, here the shop's free diamonds, unlocks Marcus.
            Play.Do("click ButtonCurrencyShop", "wait 1", "click ButtonFreeDiamond", "wait 1", "click PopupAllShop/ButtonClose");
            Assert.True(HeroesManager.instance.IsHeroUnlocked(5));
            // The video-unlocked hero starts at level 10.
            Assert.Equal("Lv.10", Play.Text("HeroInfo_5/InfoBar/LevelText"));
            Play.Do("click ButtonSkill_5");
            Assert.Null(Play.Text("PopupUnlockHero/HeroNameText"));
            NoErrors();
        }

        [Fact]
        public void EvolutionSpendsPiecesAndDoublesTheStats()
        {
            string data = Start();
            // 4 of the 10 pieces the first evolution costs: the confirm button is missing, and
            // Play.Do reports "no button" in its output.
            Hero(0).GainRelic(4);
            Play.Do("click ButtonHeroInfo");
            Assert.Equal("4/10", Play.Text("Left/ButtonEvolve/PieceRequire"));
            Play.Do("click ButtonEvolve");
            Assert.Equal("4/10", Play.Text("PopupEvolution/ButtonEvolveConfirm/PieceRequire"));
            Assert.Contains("no button", Play.Do("click ButtonEvolveConfirm"));
            Play.Do("click PopupEvolution/ButtonClose", "click PopupHeroInfo/ButtonClose");

            // 4 + 8 = 12 pieces; the evolution takes 10 and leaves 2, as asserted below.
            Hero(0).GainRelic(8);
            // Damage is read before evolving so the doubling can be checked exactly.
            BigInteger damage = Hero(0).CurrentDamage;
            Play.Do("click ButtonHeroInfo");
            Assert.Equal("Ready!", Play.Text("Left/ButtonEvolve/EnoughPiece"));
            // The level is read after an 8 s wait, by which time the evolution popup has closed.
            Play.Do("click ButtonEvolve", "click ButtonEvolveConfirm", "wait 8");
            Assert.Equal(1, Stat(0).EvolutionLevel);
            Assert.Equal(2, Stat(0).EvolutionPieceCollected);
            Assert.Equal(damage * (BigInteger)2, Hero(0).CurrentDamage);
            Assert.Null(Play.Text("PopupEvolution/Title"));
            Assert.False(Shown("Left/ButtonEvolve"));
            Play.Do("click PopupHeroInfo/ButtonClose");
            // The leader's passive bonus counts once, as for the same hero loaded evolved after a restart.
            BigInteger buffed = Hero(0).GetNormalDamage().GetValue();
            Assert.True(buffed > Hero(0).CurrentDamage);
            Restart(data);
            Assert.Equal(Hero(0).GetNormalDamage().GetValue(), buffed);
            NoErrors();
        }

        [Fact]
        public void EquipmentDropsEquipsUnequipsSellsAndASlotUnlocksByVideo()
        {
            Start();
            // A billion gold pays for 120 level-ups before the stage 25 boss fight.
            SetGold(1000000000);
            for (int i = 0; i < 120; i++)
            {
                Play.Do("click ButtonUpgrade_0");
            }
            // The boss of stage 25 always drops a piece of equipment, the first one for hero 0.
            BeatStage(25);
            Assert.Single(InventoryManager.instance.GetHeroEquipments(0));
            EquipmentData item = InventoryManager.instance.GetHeroEquipments(0)[0];

            Play.Do("click ButtonHeroInfo", "click TabEquipment", "click EquipSlot_0");
            Assert.Equal("Equip", Play.Text("EquipStatusText"));
            Play.Do("click ButtonEquip");
            // After equipping, the current popup is the hero screen, so looking up PopupEquipment
            // on it gives null.
            Assert.Null(PopUpManager.instance.GetCurrentPopup().GetComponent<Stickman.UI.PopupEquipment>());
            // EquipedItems holds item ids in the order they were equipped.
            Assert.Equal(new[] { item.ItemId }, Stat(0).EquipedItems);
            Play.Do("click EquippedSlot_0");
            Assert.Equal("Unequip", Play.Text("EquipStatusText"));
            Play.Do("click ButtonEquip");
            Assert.Empty(Stat(0).EquipedItems);

            // The second slot is locked, and its question names the videos left; after Yes and a 2
            // s wait for the video, EquipSlot becomes 2.
            Play.Do("click EquippedSlot_1");
            Assert.Equal("Watch 1 more videos to unlock this equipment slot?", Play.Text("PopupYesNo/ContentText"));
            Play.Do("click ButtonYes", "wait 2");
            Assert.Equal(2, Stat(0).EquipSlot);

            Play.Do("click EquipSlot_0", "click ButtonSell");
            // The question repeats the price shown on the sell button.
            Assert.Equal("Sell this item for " + Play.Text("ButtonSell/SellPrice") + " gold?", Play.Text("PopupYesNo/ContentText"));
            BigInteger gold = Gold;
            Play.Do("click ButtonYes");
            // The gain must be at least the stage's enemy gold times the multiplier picked by the
            // item's effect count; an item with one effect uses index 0.
            Assert.True(Gold >= gold + StagesManager.instance.EnemyGold * (BigInteger)GameDefaultConfig.SELL_MULTIPLIER[item.Effects.Count - 1]);
            Assert.Empty(InventoryManager.instance.GetHeroEquipments(0));
            Play.Do("click PopupHeroInfo/ButtonClose");
            NoErrors();
        }

        [Fact]
        public void LevelUpIsRefusedWithoutGoldAndSpendsExactlyThePrice()
        {
            Start();
            HeroStat stat = Stat(0);
            // Read at level 1: 25 × 1.08 = 27.
            BigInteger price = stat.DamageUpgradePrice;
            GameDataManager.instance.AddGold(price - (BigInteger)1 - Gold);
            // Short by one gold, the level stays 1 and the gold is untouched.
            Hero(0).LevelUp();
            Assert.Equal(1, stat.Level);
            Assert.Equal(price - (BigInteger)1, Gold);

            GameDataManager.instance.AddGold((BigInteger)1);
            // With exactly the price the level-up goes through and leaves 0 gold.
            Hero(0).LevelUp();
            Assert.Equal(2, stat.Level);
            Assert.Equal((BigInteger)0, Gold);
            // Beast: Base_DMG * L * 1.04^(L-1), Base_HP * L * 1.03^(L-1), 25 * 1.08^L.
            Assert.Equal(20.8f, stat.Damage.ToFloat(), 3);
            Assert.Equal(412f, stat.Hp.ToFloat(), 3);
            Assert.Equal(32.448f, stat.NextLevelDamage.ToFloat(), 3);
            Assert.Equal(25 * 1.08f * 1.08f, stat.DamageUpgradePrice.ToFloat(), 3);
            NoErrors();
        }

        [Fact]
        public void SkillUpNeedsGoldAndStopsAtTheEvolutionCap()
        {
            Start();
            SetGold(0);
            Play.Do("click ButtonHeroInfo", "click TabSkill");
            Assert.False(ButtonOf("ButtonUpgradeSkill").interactable);
            SetGold(100000);
            // Five clicks from level 1 end at level 5, the cap before any evolution, so the last
            // click changes nothing.
            for (int i = 0; i < 5; i++)
            {
                Play.Do("click ButtonUpgradeSkill");
            }
            Assert.Equal("Skill Lv.5", Play.Text("SkillTab/ActiveSkillLevel"));
            // Level 5 is 1500%: the base 500 grows by half of itself per level (750 at level 2 in
            // the formula test), and 1500 is shown shortened as 1.5K.
            Assert.Equal("Deals 1.5K% damage to one enemy.", Play.Text("SkillTab/ActiveSkillDescription"));
            // At the cap the button reads "Max Level" and is disabled.
            Assert.Equal("Max Level", Play.Text("UpgradeSkillButtonText"));
            Assert.False(ButtonOf("ButtonUpgradeSkill").interactable);
            Play.Do("click PopupHeroInfo/ButtonClose");

            // Past the cap of the last evolution the stat itself refuses, and spends nothing.
            Stat(0).SkillLevel[0] = HeroLogic.EvolMaxActiveSkill(HeroLogic.MaxEvolutionLevel);
            BigInteger gold = Gold;
            Hero(0).SkillUp();
            Assert.Equal(10, Stat(0).SkillLevel[0]);
            Assert.Equal(gold, Gold);
            NoErrors();
        }

        [Fact]
        public void EvolutionIsRefusedWithoutPiecesAndPastTheLastLevel()
        {
            Start();
            // 9 pieces is one short of 10, so Evolve changes nothing and keeps the pieces.
            Hero(0).GainRelic(9);
            Hero(0).Evolve();
            Assert.Equal(0, Stat(0).EvolutionLevel);
            Assert.Equal(9, Stat(0).EvolutionPieceCollected);
            // 9 + 91 = 100 pieces; the evolution costs 10 and leaves 90, read after 8 s.
            Hero(0).GainRelic(91);
            Hero(0).Evolve();
            Play.Wait(8f);
            Assert.Equal(1, Stat(0).EvolutionLevel);
            Assert.Equal(90, Stat(0).EvolutionPieceCollected);
            // A second Evolve with 90 pieces left changes neither the level nor the pieces.
            Hero(0).Evolve();
            Assert.Equal(1, Stat(0).EvolutionLevel);
            Assert.Equal(90, Stat(0).EvolutionPieceCollected);
            // Hero 5 has no evolution to take: its cost is the -1 sentinel.
            HeroesManager.instance.BuyHero(5);
            Hero(5).Evolve();
            Assert.Equal(0, Stat(5).EvolutionLevel);

            // The evolved hero has no evolve button, and its skill may now go past level 5.
            Stat(0).SkillLevel[0] = 5;
            SetGold(100000);
            Play.Do("click ButtonHeroInfo", "click TabSkill");
            Assert.False(Shown("Left/ButtonEvolve"));
            Assert.True(ButtonOf("ButtonUpgradeSkill").interactable);
            Play.Do("click PopupHeroInfo/ButtonClose");
            NoErrors();
        }

        [Fact]
        public void HeroesUnlockInConfigOrderAndOneLeaderSurvivesARestart()
        {
            string data = Start();
            // At stage 20 the first four heroes are unlocked; Select checks all six ids at once.
            StagesManager.instance.ChangeStage(20);
            Play.Wait(2f);
            Assert.Equal(new[] { true, true, true, true, false, false }, new[] { 0, 1, 2, 3, 4, 5 }.Select(HeroesManager.instance.IsHeroUnlocked));
            // Marcus unlocks by videos only: no stage unlocks him.
            StagesManager.instance.ChangeStage(100);
            Play.Wait(2f);
            Assert.True(HeroesManager.instance.IsHeroUnlocked(4));
            Assert.False(HeroesManager.instance.IsHeroUnlocked(5));

            // Hero 5 is still locked, so making it leader is refused and hero 0 stays leader.
            HeroesManager.instance.SetLeaderHero(5);
            Assert.Equal(0, HeroesManager.instance.LeaderId);
            HeroesManager.instance.SetLeaderHero(3);
            // Only hero 3 reports IsLeader, so the old leader lost the role.
            Assert.Equal(new[] { 3 }, new[] { 0, 1, 2, 3, 4 }.Where(id => Hero(id).IsLeader()));
            Restart(data);
            // The leader id, each hero's flag and the HUD mark come back from the save, and hero 5
            // is still locked.
            Assert.Equal(3, HeroesManager.instance.LeaderId);
            Assert.Equal(new[] { 3 }, new[] { 0, 1, 2, 3, 4 }.Where(id => Hero(id).IsLeader()));
            Assert.Equal("Leader", Play.Text("HeroInfo_3/ButtonSkill_3/LeaderIcon/Mark"));
            Assert.False(HeroesManager.instance.IsHeroUnlocked(5));
            NoErrors();
        }

        [Fact]
        public void EquipOnlyOwnItemsIntoFreeSlotsAndKeepThemAcrossARestart()
        {
            string data = Start();
            StagesManager.instance.ChangeStage(5);
            Play.Wait(2f);
            InventoryManager inventory = InventoryManager.instance;
            // The item made with (0, 1) is listed for hero 1 at the end, so the second argument
            // picks the owner; the other two items belong to hero 0.
            EquipmentData first = inventory.GenerateEquipment(0, 0);
            inventory.AddEquipment(first);
            EquipmentData second = inventory.GenerateEquipment(0, 0);
            inventory.AddEquipment(second);
            EquipmentData others = inventory.GenerateEquipment(0, 1);
            inventory.AddEquipment(others);

            Hero(0).EquipItem(first.ItemId);
            // A hero starts with one slot, so one item fills it and the second is not equipped.
            Assert.False(Stat(0).CanEquipMore());
            Hero(0).EquipItem(second.ItemId);
            Assert.Equal(new[] { first.ItemId }, Stat(0).EquipedItems);
            // With every slot taken the item popup offers no equip button.
            Play.Do("click ButtonHeroInfo", "click TabEquipment");
            // The second item's slot is found by ItemId among the shown equipment slots and then
            // clicked by its object name.
            string slot = Array.Find(UnityEngine.Object.FindObjectsOfType<Stickman.UI.PopupHeroInfo_RightEquip>(), s => s.ItemId == second.ItemId).name;
            Play.Do("click " + slot);
            Assert.True(Shown("PopupEquipment/NoSlotButton"));
            Assert.False(Shown("PopupEquipment/ButtonEquip"));
            Play.Do("click PopupEquipment/ButtonClose");
            // Seven items fill a page of six and one more.
            for (int i = 0; i < 5; i++)
            {
                // With first and second, five more make seven items for hero 0: six per page gives
                // "1/2", page 1 has no previous button and page 2 has no next button.
                inventory.AddEquipment(inventory.GenerateEquipment(0, 0));
            }
            Assert.Equal("1/2", Play.Text("EquipmentTab/EquipmentPageText"));
            Assert.Contains("no button", Play.Do("click ButtonEquipPrevPage"));
            Play.Do("click ButtonEquipNextPage");
            Assert.Equal("2/2", Play.Text("EquipmentTab/EquipmentPageText"));
            Assert.Contains("no button", Play.Do("click ButtonEquipNextPage"));
            Play.Do("click PopupHeroInfo/ButtonClose");

            // Opens a second slot; hero 1's item is refused even with room, as CanEquipMore still
            // reports.
            Hero(0).UnlockItemSlot(1);
            Hero(0).EquipItem(others.ItemId);
            Assert.True(Stat(0).CanEquipMore());
            Hero(0).EquipItem(second.ItemId);
            Assert.Equal(new[] { first.ItemId, second.ItemId }, Stat(0).EquipedItems);
            // A sold item comes off the hero.
            inventory.DiscardItem(first);
            Assert.Equal(new[] { second.ItemId }, Stat(0).EquipedItems);
            // After the restart, 7 items minus the discarded one leave 6, the discarded id is
            // absent, and hero 1's item still belongs to hero 1.
            Restart(data);
            Assert.Equal(new[] { second.ItemId }, Stat(0).EquipedItems);
            Assert.Equal(2, Stat(0).EquipSlot);
            Assert.Equal(6, InventoryManager.instance.GetHeroEquipments(0).Count);
            Assert.DoesNotContain(first.ItemId, InventoryManager.instance.GetHeroEquipments(0).Select(e => e.ItemId));
            Assert.Equal(others.ItemId, InventoryManager.instance.GetHeroEquipments(1).Single().ItemId);
            NoErrors();
        }

        [Fact]
        public void SlotUnlockWaitsForAVideoAndCountsVideosAcrossTries()
        {
            // The first video is offered 10 s after the start.
            Start();
            // No video can be offered yet, so the game answers with PopupOk.
            Play.Do("click ButtonHeroInfo", "click EquippedSlot_1", "click ButtonYes");
            Assert.Equal("No video is available right now. Please try again later.", Play.Text("PopupOk/ContentText"));
            Play.Do("click ButtonOk", "wait 5");
            // After the refusal and 5 more seconds the slot is still locked, so a failed try
            // unlocks nothing.
            Assert.Equal(1, Stat(0).EquipSlot);

            // The third slot takes two videos; the first one is kept until the second.
            Hero(0).UnlockItemSlot(1);
            // The second slot was given directly, so the third can be requested.
            Play.Do("click EquippedSlot_2");
            Assert.Equal("Watch 2 more videos to unlock this equipment slot?", Play.Text("PopupYesNo/ContentText"));
            Play.Do("click ButtonYes", "wait 2");
            // One video of two: the slot count stays 2 and SlotAdsViewed keeps 1 for the next try.
            Assert.Equal(2, Stat(0).EquipSlot);
            Assert.Equal(1, Stat(0).SlotAdsViewed);
            Play.Do("click EquippedSlot_2");
            Assert.Equal("Watch 1 more videos to unlock this equipment slot?", Play.Text("PopupYesNo/ContentText"));
            Play.Do("click ButtonYes", "wait 2");
            // The second video opens slot 3 and resets the counter to 0.
            Assert.Equal(3, Stat(0).EquipSlot);
            Assert.Equal(0, Stat(0).SlotAdsViewed);
            Play.Do("click PopupHeroInfo/ButtonClose");
            NoErrors();
        }
    }
}
