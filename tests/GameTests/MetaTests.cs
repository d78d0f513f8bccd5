/*
 * Covers the game's meta screens by booting saves through Play, clicking, tapping and waiting,
 * then reading texts, button states and manager values. Fresh gives a new save past the first
 * tutorial with the daily reward calendar open. IsOpen, Badge and Texts read the UI, and TapOn
 * turns a button's position into tap coordinates. Several tests quit and boot the same data folder
 * to check what the save keeps, and NextDay edits the saved daily reward file between boots to
 * move its clock. The popup tests use PopUpManager's stack: GetCurrentPopup is its top, and
 * PushPopup and PopPopup change it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AFramework;
using Stickman.Game;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    /// <summary>Daily reward, achievements, settings, tutorials, notice badges, texts and the popup stack.</summary>
    public class MetaTests
    {
        /// <summary>A fresh game past the first tutorial (skipped), with the daily reward calendar it opens.</summary>
        static string Fresh()
        {
            // Boot with no folder starts a new save and returns its folder.
            string data = Play.Boot();
            // After the skip and a 2 s wait the daily calendar is open, as DailyRewardOnceADay
            // checks.
            Play.Do("click ButtonSkip", "wait 2");
            return data;
        }

        static bool IsOpen(string popup)
        {
            // Transform.Find with a plain name looks only at direct children of PopupGroup.
            Transform t = UIManager.instance.PopupGroup.Find(popup);
            // activeInHierarchy is needed because a closed popup can stay in the group; the stack
            // test reopens the same daily popup object.
            return t != null && t.gameObject.activeInHierarchy;
        }

        static Button ButtonOf(string path)
        {
            return Host.Shell.Find<Button>(path, b => true);
        }

        /// <summary>Taps the screen on the given button, the given share of its width right of its centre.</summary>
        static void TapOn(string button, float across = 0f)
        {
            Button target = ButtonOf(button);
            Rect rect = target.GetComponent<RectTransform>().rect;
            // Subtracting the UI root's position and dividing by its x scale gives unscaled canvas
            // units, so the tap lands on the button even at the half scale used in the tutorial
            // button test.
            Vector3 at = (target.transform.position - UIManager.instance.transform.position) / UIManager.instance.transform.localScale.x;
            // The rect centre adds the offset of a pivot that is not centred, and across × width
            // moves right; 0.45 stays just inside the right edge, which is at 0.5. Invariant keeps
            // '.' as the decimal mark in every culture.
            Play.Do(FormattableString.Invariant($"tap {at.x + rect.center.x + rect.width * across + 360} {at.y + rect.center.y + 640}"));
        }

        static bool Badge(string button, string badge = "Notice")
        {
            // The badge is a direct child found by name; hero list buttons use "NoticeImage"
            // instead of "Notice".
            return ButtonOf(button).transform.Find(badge).gameObject.activeInHierarchy;
        }

        /// <summary>The shown texts whose path ends with the given path, top to bottom.</summary>
        static List<string> Texts(string path)
        {
            // Each dump line is matched against "text <anything>/<path>: <value>". The escaped
            // path matches literally, and the slash before it stops a longer name with the same
            // ending from matching; for example "text .../ChapterText: Chapter 1" yields "Chapter
            // 1", kept in dump order.
            return Play.Show().Split('\n').Select(l => Regex.Match(l, "^text .*/" + Regex.Escape(path) + ": (.*)$"))
                .Where(m => m.Success).Select(m => m.Groups[1].Value).ToList();
        }

        static int Diamonds
        {
            get { return GameDataManager.instance.GetCurrentDiamond(); }
        }

        [Fact]
        public void DailyRewardOnceADay()
        {
            string data = Fresh();
            Assert.True(IsOpen("PopupDailyReward"));
            BigInteger gold = GameDataManager.instance.GetCurrentGold();
            Play.Do("click ButtonClaimDaily", "wait 1");
            Assert.True(GameDataManager.instance.GetCurrentGold() >= gold + (BigInteger)500);
            Assert.False(ButtonOf("ButtonClaimDaily").interactable);
            // After the claim the cooldown reads hh:mm:ss and the claim button is disabled.
            Assert.Matches(@"^\d\d:\d\d:\d\d$", Texts("CooldownText").Single());
            // Reopened from the menu the same day: nothing more to claim.
            Play.Do("click ButtonClose", "click ButtonMiniHud", "wait 1", "click ButtonDaily");
            // ButtonMiniHud opens the menu that holds ButtonDaily, after a 1 s wait.
            Assert.True(IsOpen("PopupDailyReward"));
            Assert.False(ButtonOf("ButtonClaimDaily").interactable);
            Play.Do("quit");
            // A start under another region setting reads the claim time as it was saved.
            Play.InCulture("th-TH", () =>
            {
                // In .NET, th-TH uses the Thai Buddhist calendar by default, whose year numbers
                // differ from the Gregorian ones; the remaining time must still fall within one
                // day, 1 to 86400 seconds.
                Play.Boot(data);
                Assert.InRange(DailyRewardManager.instance.GetRemainTime(), 1, 86400);
            });
            // With nothing to claim, the calendar does not open on boot.
            Assert.False(IsOpen("PopupDailyReward"));

            // A day later, claimed with a video for twice the reward.
            NextDay(data);
            // Booted after NextDay, the claim is due again.
            Play.Boot(data);
            Assert.True(IsOpen("PopupDailyReward"));
            Assert.Equal("Ready!", Texts("CooldownText").Single());
            int diamonds = Diamonds;
            // The first video is there 10 s after the start.
            Play.Do("wait 5", "click ButtonClaimDailyVideo");
            // Paid once the video has played to its end, not before.
            Assert.Equal(diamonds, Diamonds);
            Play.Do("wait 2");
            Assert.Equal(diamonds + 20, Diamonds);
            // The video claim advances the claimed count to 2.
            Assert.Equal(2, DailyRewardManager.instance.GetClaimedDay());
            Assert.False(ButtonOf("ButtonClaimDaily").interactable);
        }

        /// <summary>
        /// Quits and moves the saved claim time a day back (the manager reads the system clock), optionally setting the claimed days.
        /// </summary>
        static void NextDay(string data, int claimedDay = -1)
        {
            // Quits before the save file is edited.
            Play.Do("quit");
            string file = Path.Combine(data, "DailyRewardData.json");
            string save = File.ReadAllText(file);
            // The regex takes the NextTime text. Parse and ToString both use the current culture,
            // and Replace swaps every copy of that text in the file.
            string next = Regex.Match(save, "\"NextTime\":\"([^\"]*)\"").Groups[1].Value;
            save = save.Replace(next, DateTime.Parse(next).AddDays(-1).ToString());
            // Only a claimedDay of 0 or more overwrites the saved count; the default -1 leaves it
            // as saved.
            if (claimedDay >= 0)
            {
                save = Regex.Replace(save, "\"ClaimedDay\":\\d+", "\"ClaimedDay\":" + claimedDay);
            }
            File.WriteAllText(file, save);
        }

        [Fact]
        public void DailyCalendarStartsOverAfterThirtyDays()
        {
            string data = Fresh();
            Play.Do("click ButtonClaimDaily");
            // 30 claimed days and the clock a day back, so the next boot offers day 31.
            NextDay(data, 30);
            Play.Boot(data);
            PopupDailyReward_Item[] days = UIManager.instance.PopupGroup.GetComponentsInChildren<PopupDailyReward_Item>();
            Assert.Equal(30, days.Length);
            // With 30 days claimed, no item of the 30-day calendar is checked, so the calendar
            // starts over.
            Assert.DoesNotContain(days, d => d.CheckIconImage.gameObject.activeSelf);
            BigInteger gold = GameDataManager.instance.GetCurrentGold();
            Play.Do("click ButtonClaimDaily");
            Assert.True(GameDataManager.instance.GetCurrentGold() >= gold + (BigInteger)500);
            // The count goes on to 31, while the check mark falls on the first item.
            Assert.Equal(31, DailyRewardManager.instance.GetClaimedDay());
            Assert.True(days[0].CheckIconImage.gameObject.activeSelf);
        }

        [Fact]
        public void AchievementProgressAndClaim()
        {
            Fresh();
            Play.Do("click ButtonClose");
            Assert.False(Badge("ButtonMiniHud"));
            // A tap counts while an enemy is there to hit.
            for (int i = 0; i < 400 && AchievementManager.instance.GetAchievementData(0).CurrentPoint < 100; i++)
            {
                // At most 400 taps at (360, 700), stopping once the first achievement reaches 100
                // points.
                Play.Do("tap 360 700");
            }
            // The menu badge follows the achievement badge inside it.
            Assert.True(Badge("ButtonMiniHud"));
            // Both the menu button and the achievement button inside the menu carry the badge.
            Play.Do("click ButtonMiniHud", "wait 1");
            Assert.True(Badge("ButtonAchievement"));
            Play.Do("click ButtonAchievement");
            Assert.Equal("Tap 100 times", Texts("AchievementNameText")[0]);
            Assert.Equal("100/100", Texts("ProcessText")[0]);
            int diamonds = Diamonds;
            // The claim pays 5 diamonds and moves the row to the 500 tier, keeping the 100 points.
            Play.Do("click ButtonClaimAchievement");
            Assert.Equal(diamonds + 5, Diamonds);
            Assert.Equal("Tap 500 times", Texts("AchievementNameText")[0]);
            Assert.Equal("100/500", Texts("ProcessText")[0]);
            Assert.False(Badge("ButtonAchievement"));
            Assert.False(Badge("ButtonMiniHud"));
            // Nothing is left to claim, so the button is gone and Play.Do reports "no button".
            Assert.Contains("no button", Play.Do("click ButtonClaimAchievement"));
        }

        [Fact]
        public void AchievementTiersGrowPastTheTableAndStopAtTheMax()
        {
            Fresh();
            Play.Do("click ButtonClose");
            AchievementManager achievements = AchievementManager.instance;
            // 100 points, then Set with 5: the points stay 100, so Set did not lower them.
            achievements.AchievementAdd(4, 100);
            achievements.AchievementSet(4, 5);
            Assert.Equal(100, achievements.GetAchievementData(4).CurrentPoint);
            // One known name and one unknown name; the test continues, so neither call throws.
            achievements.AchievementSet("EvolutionLevel", 2);
            achievements.AchievementAdd("NoSuchAchievement", 5);
            Play.Do("click ButtonMiniHud", "wait 1", "click ButtonAchievement");
            PopupAchievement_Item[] rows = UIManager.instance.PopupGroup.GetComponentsInChildren<PopupAchievement_Item>();
            GameDataManager game = GameDataManager.instance;
            int wooden = game.GetFreeChest(0), rare = game.GetFreeChest(1), diamonds = Diamonds;
            // onClick.Invoke calls the listeners directly, without a tap and whatever the button's
            // interactable state, so the game code alone decides each claim.
            rows[4].ClaimButton.onClick.Invoke();
            rows[4].ClaimButton.onClick.Invoke();
            // The first two claims of row 4 give one chest of each kind; the third pays 50
            // diamonds.
            Assert.Equal(new[] { wooden + 1, rare + 1 }, new[] { game.GetFreeChest(0), game.GetFreeChest(1) });
            rows[4].ClaimButton.onClick.Invoke();
            Assert.Equal(diamonds + 50, Diamonds);
            // Past the table: requirement 50 + 50 per level, reward 50 + 50 per level.
            Assert.Equal("Open 100 chests", rows[4].AchievementNameText.text);
            // The first tier past the table asks for 100 and pays 100 (+50 + 100 = +150). The next
            // asks for 150, so the row reads "100/150" and its button is disabled.
            rows[4].ClaimButton.onClick.Invoke();
            Assert.Equal(diamonds + 150, Diamonds);
            Assert.Equal("100/150", rows[4].ProcessText.text);
            Assert.False(rows[4].ClaimButton.interactable);
            // A one-level achievement: claimed once, then its button goes and further claims give nothing.
            rows[6].ClaimButton.onClick.Invoke();
            // Row 6 pays 100 (+150 to +250) and hides its button; a direct
            // ClaimAchievementReward(6) afterwards adds nothing.
            Assert.Equal(diamonds + 250, Diamonds);
            Assert.False(rows[6].ClaimButton.gameObject.activeSelf);
            achievements.ClaimAchievementReward(6);
            Assert.Equal(diamonds + 250, Diamonds);
        }

        [Fact]
        public void SettingsPersistAndClearDataWipesTheSave()
        {
            string data = Fresh();
            Play.Do("click ButtonClose", "click ButtonMiniHud", "wait 1", "click ButtonSetting", "click ButtonMusic", "click ButtonSFX");
            // The sprite names show each toggle's state.
            Assert.Equal("button_Off", ButtonOf("ButtonMusic").image.sprite.name);
            Assert.Equal("button_Off", ButtonOf("ButtonSFX").image.sprite.name);
            Play.Do("quit");
            Play.Boot(data);
            Play.Do("click ButtonClose", "click ButtonMiniHud", "wait 1", "click ButtonSetting");
            // Both toggles stay off after a reboot of the same folder.
            Assert.Equal("button_Off", ButtonOf("ButtonMusic").image.sprite.name);
            Assert.Equal("button_Off", ButtonOf("ButtonSFX").image.sprite.name);
            Play.Do("click ButtonMusic");
            Assert.Equal("button_On", ButtonOf("ButtonMusic").image.sprite.name);

            Play.Do("click ButtonClearData");
            Assert.Equal("Delete all your progress? This cannot be undone.", Play.Text("PopupYesNo/ContentText"));
            Play.Do("click ButtonYes");
            // Yes asks the engine to quit; after the quit and the focus loss, no json file is left
            // in the folder.
            Assert.True(EngineLoop.QuitRequested);
            Play.Do("quit", "focus off");
            Assert.Empty(Directory.GetFiles(data, "*.json"));
            // The next start is a new game.
            Play.Boot(data);
            // The first tutorial shows again, and music is back on.
            Assert.Equal("Tap the screen to attack!", Play.Text("TutorialText"));
            Assert.True(SettingManager.instance.IsMusicEnabled());
        }

        [Fact]
        public void TutorialRunsSkipsAndStaysDone()
        {
            // A new save without skipping shows the first tutorial.
            string data = Play.Boot();
            Assert.Equal("Tap the screen to attack!", Play.Text("TutorialText"));
            Play.Do("tap 360 640");
            Assert.Equal("Keep tapping! Every tap makes your leader strike.", Play.Text("TutorialText"));
            // Three taps in all finish it, and it stays done after a reboot.
            Play.Do("tap 360 640", "tap 360 640");
            Assert.Null(Play.Text("TutorialText"));
            Assert.True(TutorialManager.instance.IsCompleteTutorial(0));
            Play.Do("quit");
            Play.Boot(data);
            Assert.Null(Play.Text("TutorialText"));

            // Another new save, this time skipped.
            data = Play.Boot();
            Play.Do("click ButtonSkip", "wait 2");
            Assert.Null(Play.Text("TutorialText"));
            // The tutorial's done action still runs: the daily reward calendar opens.
            Assert.True(IsOpen("PopupDailyReward"));
            Play.Do("quit");
            Play.Boot(data);
            Assert.Null(Play.Text("TutorialText"));
            Assert.True(TutorialManager.instance.IsCompleteTutorial(0));

            // Skipped while a pressed step waits, a tutorial stops at once and the next one queued runs alone.
            Play.Do("click ButtonClose");
            // Tutorial 14 runs with a completion callback, and 17 is triggered behind it.
            int done = 0;
            TutorialManager.instance.TriggerTutorial(14, null, () => done++);
            TutorialManager.instance.TriggerTutorial(17);
            Play.Wait(1f);
            // TapOn presses the step's target, then Skip ends 14: its callback runs once, and 17
            // runs with its own text.
            TapOn("ButtonInstantKill");
            Play.Do("click ButtonSkip", "wait 2");
            Assert.Equal(1, done);
            Assert.True(TutorialManager.instance.IsOnTutorial(17));
            Assert.Equal("Chapter complete! Check your map progress for rewards.", Play.Text("TutorialText"));
        }

        [Fact]
        public void TutorialButtonStepWaitsForATapOnItsTarget()
        {
            Fresh();
            Play.Do("click ButtonClose");
            // The canvas is scaled to half, as on a smaller screen.
            UIManager.instance.transform.localScale = Vector3.one * 0.5f;
            // Triggered twice with the same id, the callback still runs once in total, as done
            // shows at the end.
            int done = 0;
            TutorialManager.instance.TriggerTutorial(17, null, () => done++);
            TutorialManager.instance.TriggerTutorial(17, null, () => done++);
            Play.Wait(1f);
            Assert.Equal("Chapter complete! Check your map progress for rewards.", Play.Text("TutorialText"));
            // A tap away from the marked button does nothing; one on it, near its edge, presses the button.
            Play.Do("tap 40 40", "wait 1");
            Assert.True(TutorialManager.instance.IsOnTutorial(17));
            // At 0.45 of the width right of centre the tap is near the edge, and at half scale
            // TapOn still hits the button.
            TapOn("ButtonMapProgress", 0.45f);
            Play.Wait(1f);
            Assert.False(TutorialManager.instance.OnTutorial);
            Assert.True(IsOpen("PopupMapProcess"));
            Assert.Equal("50 Diamonds", Play.Text("ChapterNote_0/RewardText"));
            Assert.Equal(1, done);
        }

        [Fact]
        public void HeroUpgradeBadgeFollowsGold()
        {
            Fresh();
            Play.Do("click ButtonClose");
            Assert.False(Badge("ButtonHeroInfo"));
            HeroStat stat = (HeroStat)HeroesManager.instance.GetHero(0).CharacterStat;
            // Adds the difference, so the gold equals the level-up price exactly.
            GameDataManager.instance.AddGold(stat.DamageUpgradePrice - GameDataManager.instance.GetCurrentGold());
            Play.Wait(0.1f);
            Assert.True(ButtonOf("ButtonUpgrade_0").interactable);
            Assert.True(Badge("ButtonHeroInfo"));
            Play.Do("click ButtonHeroInfo");
            Assert.True(Badge("ButtonLevelUp"));
            // Another hero's screen shows that hero's notices, and the first hero's badge in the list.
            StagesManager.instance.ChangeStage(5);
            // Stage 5 unlocks hero 1. Its screen has no level-up badge, while hero 0's list button
            // keeps its "NoticeImage".
            Play.Do("wait 2", "click HeroButton_1");
            Assert.False(Badge("ButtonLevelUp"));
            Assert.True(Badge("HeroButton_0", "NoticeImage"));
            Assert.False(Badge("HeroButton_1", "NoticeImage"));
            Play.Do("click HeroButton_0");
            // Spending the whole price leaves less than the next price, so every badge goes off.
            Play.Do("click ButtonLevelUp");
            Assert.Equal(2, stat.Level);
            Assert.True(GameDataManager.instance.GetCurrentGold() < stat.DamageUpgradePrice);
            Assert.False(Badge("ButtonLevelUp"));
            Play.Do("click ButtonClose");
            Assert.False(Badge("ButtonHeroInfo"));
        }

        [Fact]
        public void NoticeParentIsOnWhileAnyLinkedChildIs()
        {
            Fresh();
            NoticeManager notices = NoticeManager.instance;
            NoticeManager.Notice gacha = notices.GetNotice(eNoticeLocation.BattleHud_Gacha);
            NoticeManager.Notice casino = notices.GetNotice(eNoticeLocation.BattleHud_Casino);
            // ButtonMiniHud stays lit while either child is on and goes off only once both are
            // off.
            gacha.Value = true;
            casino.Value = true;
            Assert.True(Badge("ButtonMiniHud"));
            gacha.Value = false;
            Assert.True(Badge("ButtonMiniHud"));
            casino.Value = false;
            Assert.False(Badge("ButtonMiniHud"));
            // Two levels up: hero 1's level-up notice lights its hero block, which lights the hero screen button.
            NoticeManager.Notice levelUp = notices.GetNotice(eNoticeLocation.Hero_Upgrade_0 + 5);
            // The child's value is passed to its hero block's notice and on to the hero screen
            // button, and clearing it turns both off again.
            levelUp.Value = true;
            Assert.True(notices.GetNotice(eNoticeLocation.BattleHud_HeroTab_Hero + 5).Value);
            Assert.True(Badge("ButtonHeroInfo"));
            levelUp.Value = false;
            Assert.False(Badge("ButtonHeroInfo"));
            // A parent's own value keeps it on without children; an unlinked one stays off.
            notices.GetNotice(eNoticeLocation.BattleHud_MiniHud).Value = true;
            // ButtonGacha stays off because the gacha notice was reset above.
            Play.Do("click ButtonMiniHud", "wait 1");
            Assert.True(Badge("ButtonMiniHud"));
            Assert.False(Badge("ButtonGacha"));
        }

        [Fact]
        public void TextsAreLocalizedWithTheirArguments()
        {
            Play.Boot();
            string screen = Play.Show();
            // No key starting with TXT_ may appear in the dump, so every shown text was localized.
            Assert.DoesNotContain("TXT_", screen);
            Assert.Contains("TutorialText: Tap the screen to attack!", screen);
            Assert.Contains("WaveText: Wave 1/10", screen);
            Assert.Contains("LevelNumText: Level 1", screen);
            Assert.Contains("HeroInfo_0/InfoBar/LevelText: Lv.1", screen);
            // Arguments are filled into the texts, such as the wave count and the unlock stage.
            Assert.Contains("HeroInfo_2/UnlockRequirementText: Unlocks at stage 10", screen);
            Play.Do("click ButtonSkip", "wait 2", "click ButtonClose", "click ButtonMapProgress");
            Assert.Equal(new[] { "Chapter 1", "Chapter 2", "Chapter 3", "Chapter 4", "Chapter 5" }, Texts("ChapterText"));
            Play.Do("click ButtonClose", "click ButtonBuffGold");
            Assert.Equal("Double all the gold you earn for 60 minutes.", Play.Text("SkillDescription"));
            Play.Do("click ButtonClose", "click ButtonBuffAuto");
            Assert.Equal("Your leader taps automatically for 10 minutes.", Play.Text("SkillDescription"));
            // A language with no text asset shows the keys, also on a text hidden during the change.
            GameObject level = Host.Shell.Find<Text>("LevelNumText", t => true).gameObject;
            // The text is hidden during the switch to a language with no text asset; shown again,
            // it displays its key.
            level.SetActive(false);
            LocalizationManager.instance.LoadDefaultText("XX");
            level.SetActive(true);
            Assert.Equal("TXT_LEVEL_NUM", Play.Text("LevelNumText"));
            Assert.Equal("TXT_WAVE", Play.Text("WaveInfo/WaveText"));
            // English is loaded back after the checks.
            LocalizationManager.instance.LoadDefaultText("EN");
        }

        [Fact]
        public void EveryMetaPopupOpensFromItsButtonAndCloses()
        {
            Fresh();
            Play.Do("click ButtonClose");
            // The new writer is given to both Play and EngineLoop, so the empty-output checks
            // below cover only this loop.
            Play.Log = new StringWriter();
            EngineLoop.Log = Play.Log;
            (string open, string popup, string close)[] cases =
            {
                ("ButtonMapProgress", "PopupMapProcess", "ButtonClose"),
                ("ButtonBuffGold", "PopupDiamondBuff", "ButtonClose"),
                ("ButtonGoldRain", "PopupDiamondSkill", "ButtonSkillConfirm"),
                ("ButtonMiniHud", null, null),
                ("ButtonDaily", "PopupDailyReward", "ButtonClose"),
                ("ButtonAchievement", "PopupAchievement", "ButtonClose"),
                ("ButtonSetting", "PopupSetting", null),
                ("ButtonGiftCode", "PopupGiftCode", "ButtonClose"),
                (null, "PopupSetting", "ButtonClose"),
            };
            // Each row opens its popup by button, checks that it is the open top popup with no
            // TXT_ key shown, and closes it. A null button means the popup is still open from the
            // row before, a null popup means only the menu opens, and a null close leaves the
            // popup open for the next row.
            foreach (var c in cases)
            {
                if (c.open != null)
                {
                    // Play.Do must return an empty string, with no message for the click.
                    Assert.Equal("", Play.Do("click " + c.open, "wait 1"));
                }
                if (c.popup == null)
                {
                    continue;
                }
                Assert.True(IsOpen(c.popup), c.popup);
                Assert.Equal(c.popup, PopUpManager.instance.GetCurrentPopup().name);
                Assert.DoesNotContain("TXT_", Play.Show());
                if (c.close != null)
                {
                    Assert.Equal("", Play.Do("click " + c.close, "wait 1"));
                    Assert.False(IsOpen(c.popup), c.popup);
                }
            }
            // After every row, no popup is open and the game is not paused.
            Assert.Null(PopUpManager.instance.GetCurrentPopup());
            Assert.False(GameplayState.instance.PauseGame);
            // The cheat popup has no button (the HUD hides it); the game's own opener still works.
            GameDataManager.instance.OpenCheat();
            // GameDataManager.OpenCheat opens the cheat popup directly.
            Assert.True(IsOpen("PopUpCheat"));
            Play.Do("click ButtonClose");
            Assert.False(IsOpen("PopUpCheat"));
            Play.NoException();
        }

        [Fact]
        public void PopupStackReusesPopsAndClosesEveryWay()
        {
            string data = Fresh();
            PopUpManager popups = PopUpManager.instance;
            // Fresh leaves the daily calendar open, so it is the current popup.
            PopupBase daily = popups.GetCurrentPopup();
            int closed = 0;
            daily.OnPopupClose = () => closed++;
            // Pushing an open popup again moves it up and reuses it.
            Assert.Same(daily, popups.PushPopup("PopupDailyReward"));
            // The close button fires the callback once.
            Play.Do("click ButtonClose");
            Assert.Equal(1, closed);
            // Reopened from the menu, it is the same object, and the group holds only one child
            // with that name.
            Play.Do("click ButtonMiniHud", "wait 1", "click ButtonDaily");
            Assert.Same(daily, popups.GetCurrentPopup());
            Transform group = UIManager.instance.PopupGroup;
            Assert.Equal(1, Enumerable.Range(0, group.childCount).Count(i => group.GetChild(i).name == "PopupDailyReward"));

            // Setting, then the gift code on top: closing the top returns to the setting.
            Play.Do("click ButtonClose", "click ButtonSetting", "click ButtonGiftCode");
            // Found by name, to compare with the stack top later.
            PopupBase setting = UIManager.instance.PopupGroup.Find("PopupSetting").GetComponent<PopupBase>();
            Assert.Equal("PopupGiftCode", popups.GetCurrentPopup().name);
            // PopPopup(false) closes only the top, so the setting is current and shown again.
            popups.PopPopup(false);
            Assert.Same(setting, popups.GetCurrentPopup());
            Assert.True(IsOpen("PopupSetting"));
            Assert.False(IsOpen("PopupGiftCode"));

            // The back key answers "no" on a question and closes it: Clear data keeps the save.
            Play.Do("click ButtonClearData");
            // The question closes, no quit is requested, and the json files survive a focus loss
            // and return.
            popups.PopPopup(true);
            Assert.Same(setting, popups.GetCurrentPopup());
            Assert.False(EngineLoop.QuitRequested);
            Play.Do("focus off", "focus on");
            Assert.NotEmpty(Directory.GetFiles(data, "*.json"));
            // The same on a pushed question: its callback receives false.
            bool? answer = null;
            ((PopupYesNo)popups.PushPopup("PopupYesNo")).Init("?", yes => answer = yes);
            popups.PopPopup(true);
            Assert.False(answer);
            Assert.Same(setting, popups.GetCurrentPopup());
            setting.OnPopupClose = () => closed++;
            // With the setting popped as well, the close counter reaches 2 and the stack is empty.
            popups.PopPopup(true);
            Assert.Equal(2, closed);
            Assert.Null(popups.GetCurrentPopup());

            // A buff offer pauses the game until it closes, whichever way.
            Play.Do("click ButtonBuffGold");
            // The pause set by the buff offer is lifted when PopPopup(true) closes it.
            Assert.True(GameplayState.instance.PauseGame);
            popups.PopPopup(true);
            Assert.False(GameplayState.instance.PauseGame);
            Assert.False(IsOpen("PopupDiamondBuff"));
        }
    }
}
