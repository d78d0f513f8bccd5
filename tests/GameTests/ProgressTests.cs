/*
 * Each test boots a fresh game through Start, which uses a data folder with every tutorial marked
 * done and can jump to a given stage. The test then drives the game with Play's host commands and
 * screen taps, and checks the result through manager singletons and the texts on screen. Restart
 * boots again on the same folder to show what the save kept. Tests that need the game server start
 * it once and move its clock through HTTP, moving it back in a finally block so later tests see an
 * unmoved clock.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using AFramework;
using Stickman.Game;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Fairy, map progress, offline gold, gift codes, and save and restore across a restart.</summary>
    public class ProgressTests
    {
        /// <summary>Boots a new game whose tutorials are done, at the given stage.</summary>
        static string Start(int stage)
        {
            string data = Play.PastTutorials();
            Restart(data);
            // A fresh save needs no stage jump at stage 1; for any later stage, ChangeStage moves
            // there and two seconds of game time run before the folder is returned.
            if (stage > 1)
            {
                StagesManager.instance.ChangeStage(stage);
                Play.Wait(2f);
            }
            return data;
        }

        /// <summary>Boots on the data folder as a new process would: the chapter reward scan starts at chapter 1.</summary>
        static void Restart(string data)
        {
            // Play.Boot clears singleton instances and static delegates, but not this static
            // field, so without this line a second boot in the same process would resume the
            // chapter reward scan where the last boot left it.
            typeof(PopupMapProcess).GetField("s_lastRewardIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            Play.Boot(data);
        }

        /// <summary>Moves the game server's clock on (or back).</summary>
        static void AdvanceServerClock(int seconds)
        {
            using HttpClient http = new HttpClient();
            // GAME_SERVER is only set by Play.StartServer, so that must run first; Wait blocks
            // until the server has answered, and a negative count moves the clock back.
            http.GetStringAsync("http://" + Environment.GetEnvironmentVariable("GAME_SERVER") + "/time/advance?seconds=" + seconds).Wait();
        }

        static bool IsOpen(string popup)
        {
            Transform t = UIManager.instance.PopupGroup.Find(popup);
            // Find looks under PopupGroup by name, and activeInHierarchy is false when the popup
            // or any of its parents is inactive, so a popup that is built but hidden counts as
            // closed.
            return t != null && t.gameObject.activeInHierarchy;
        }

        /// <summary>Taps the screen pixel over a world point, as the main camera shows it.</summary>
        static void TapAt(Vector3 world)
        {
            Camera cam = Camera.main;
            // Maps world to screen for an orthographic camera with no rotation. For example, with
            // size 5 on a 1920x1080 screen, h = 10 and w is about 17.78. A point 4.44 units right
            // of the camera centre gives x = (0.25 + 0.5) * 1920 = 1440, and a point level with
            // the centre gives y = 540.
            float h = cam.orthographicSize * 2f;
            float w = h * Screen.width / Screen.height;
            Vector3 c = cam.transform.position;
            float x = ((world.x - c.x) / w + 0.5f) * Screen.width;
            float y = ((world.y - c.y) / h + 0.5f) * Screen.height;
            // Invariant formatting keeps the command's numbers free of a culture's decimal
            // separator, and :0 rounds them to whole pixels.
            Play.Do(FormattableString.Invariant($"tap {x:0} {y:0}"));
        }

        [Fact]
        public void FairyFromStage12GivesARewardWhenTapped()
        {
            Start(11);
            Play.Wait(5f);
            // At stage 11, five seconds pass with no fairy; the next lines show that stage 12
            // brings one within eight seconds.
            Assert.Null(UnityEngine.Object.FindObjectOfType<FairyController>());

            StagesManager.instance.ChangeStage(12);
            Play.Wait(8f);
            FairyController fairy = UnityEngine.Object.FindObjectOfType<FairyController>();
            Assert.NotNull(fairy);
            // It flies in from the left edge.
            Play.Wait(4f);
            BigInteger gold = GameDataManager.instance.GetCurrentGold();
            int diamonds = GameDataManager.instance.GetCurrentDiamond();
            TapAt(fairy.transform.position);
            // The achievement point is counted by the tap itself, before any game time runs.
            Assert.Equal(1, AchievementManager.instance.GetAchievementData((int)AchievementManager.EAchievementType.PLUCK_CAT_BUTT).CurrentPoint);
            Play.Wait(3f);
            Assert.Null(UnityEngine.Object.FindObjectOfType<FairyController>());
            // One of: gold rain (50 to 120 enemies' gold), an ad offer of it, gems, or a speed buff shown in the HUD.
            bool goldRain = GameDataManager.instance.GetCurrentGold() >= gold + StagesManager.instance.EnemyGold * 50;
            bool offer = IsOpen("PopupEnhanceRewardAds") && Play.Text("PopupEnhanceRewardAds/PopupTitle") == LocalizationManager.instance.GetLocalizedValue("TXT_FAIRY_TITLE");
            bool gems = GameDataManager.instance.GetCurrentDiamond() > diamonds;
            bool speed = Play.Show().Contains("% SPD in ");
            // On failure, the message is the host's full screen dump.
            Assert.True(goldRain || offer || gems || speed, Play.Show());
        }

        [Fact]
        public void MapPageOfChapter5AndChapterRewardsOnce()
        {
            string data = Start(1);
            int diamonds = GameDataManager.instance.GetCurrentDiamond();
            int chests = GameDataManager.instance.GetFreeChest(0);
            BigInteger gold = GameDataManager.instance.GetCurrentGold();
            // Stage 41 opens chapter 5: chapters 1 to 4 are passed (50 diamonds, boss gold x5, a wooden chest, fairy bonus).
            StagesManager.instance.ChangeStage(41);
            Play.Wait(2f);
            Assert.True(GameDataManager.instance.GetCurrentDiamond() >= diamonds + 50);
            Assert.True(GameDataManager.instance.GetCurrentGold() >= gold + StagesManager.instance.BossGold * 5);
            // Diamonds and gold use >= because other income can arrive during the two seconds; the
            // wooden chest count must match exactly.
            Assert.Equal(chests + 1, GameDataManager.instance.GetFreeChest(0));

            Play.Do("click ButtonMapProgress", "wait 1");
            Assert.True(IsOpen("PopupMapProcess"));
            for (int i = 0; i < 5; i++)
            {
                // Notes are indexed from 0 but labelled from Chapter 1.
                Assert.Equal("Chapter " + (i + 1), Play.Text("ChapterNote_" + i + "/ChapterText"));
            }
            Assert.Equal("50 Diamonds", Play.Text("ChapterNote_0/RewardText"));
            Play.Do("click PopupMapProcess/ButtonClose", "quit");

            Restart(data);
            Assert.Equal(41, StagesManager.instance.GetCurrentLevel());
            // After the restart, the chest count is still one more than at the start. The reward
            // scan starts again at chapter 1, yet passed chapters do not pay twice.
            Assert.Equal(chests + 1, GameDataManager.instance.GetFreeChest(0));
        }

        [Fact]
        public void OfflineGoldOfferedOnReturnAfterFiveMinutes()
        {
            Play.StartServer();
            string data = Start(1);
            Assert.True(TimeServer.instance.IsServerTime);
            Play.Do("wait 3", "click ButtonClaimDaily", "click PopupDailyReward/ButtonClose", "wait 1");
            // Closed as a phone closes it (a plain quit), the game offers the gold on the next start.
            Play.Do("quit");
            // Fifteen minutes pass on the server clock while the game is closed; then the boot
            // gets 35 seconds for the offer to appear.
            AdvanceServerClock(900);
            try
            {
                Restart(data);
                Play.Wait(35f);
            }
            finally
            {
                AdvanceServerClock(-900);
            }
            Assert.Equal("Welcome Back!", Play.Text("PopupEnhanceRewardAds/PopupTitle"));
            Play.Do("click ButtonRewardSkip", "wait 4");
            // A short absence gives nothing.
            Play.Do("focus off", "focus on", "wait 35");
            Assert.False(IsOpen("PopupEnhanceRewardAds"));

            Play.Do("focus off");
            // The same fifteen minutes pass while the game is only unfocused, not closed.
            AdvanceServerClock(900);
            try
            {
                Play.Do("focus on", "wait 35");
            }
            finally
            {
                AdvanceServerClock(-900);
            }
            Assert.True(IsOpen("PopupEnhanceRewardAds"));
            Assert.Equal("Welcome Back!", Play.Text("PopupEnhanceRewardAds/PopupTitle"));
            // The offer shows the doubled (ad) amount; Receive takes the plain one as a gold rain.
            BigInteger offered = Play.Text("PopupEnhanceRewardAds/BonusValue").TrimStart('+');
            BigInteger gold = GameDataManager.instance.GetCurrentGold();
            Play.Do("click ButtonRewardSkip", "wait 4");
            Assert.False(IsOpen("PopupEnhanceRewardAds"));
            // Halving the shown amount gives the plain reward; >= allows for gold earned during
            // the four seconds.
            Assert.True(GameDataManager.instance.GetCurrentGold() >= gold + offered / 2);
        }

        [Fact]
        public void OfflineGoldGrowsWithMinutesAndTheChapterBonus()
        {
            Start(1);
            // Enemy gold x minutes x leader damage x 6 / enemy HP, plus 1.
            BigInteger tenMinutes = Stickman.OfflineGold.GetOfflineGoldNumber(10) - 1;
            BigInteger expected = StagesManager.instance.EnemyGold * 10 * HeroesManager.instance.GetLeaderHero().GetNormalDamage().GetValue() * 6 / StagesManager.instance.EnemyHp;
            Assert.True(expected > 0);
            // The ratio is compared to four decimal places, so the test does not need the exact
            // integer truncation of both sides to agree.
            Assert.Equal(1f, (tenMinutes / expected).ToFloat(), 4);
            Assert.Equal(2f, ((Stickman.OfflineGold.GetOfflineGoldNumber(20) - 1) / tenMinutes).ToFloat(), 4);
            // The chapter 6 reward adds half again.
            GameDataManager.instance.EarnReward(GameRewardType.OfflineGoldBuff, 50);
            // A buff of 50 adds half again, so ten minutes now give 1.5 times the unbuffed amount.
            Assert.Equal(1.5f, ((Stickman.OfflineGold.GetOfflineGoldNumber(10) - 1) / tenMinutes).ToFloat(), 4);
        }

        [Fact]
        public void GiftCodeRedeemedOnceAndUnknownCodeRefused()
        {
            Play.StartServer();
            string data = Start(1);
            // This is the path to the gift code field: close the daily reward, open the mini HUD,
            // settings, then gift code.
            Play.Do("wait 3", "click PopupDailyReward/ButtonClose", "click ButtonMiniHud", "wait 1", "click ButtonSetting", "wait 1", "click ButtonGiftCode", "wait 1");
            int diamonds = GameDataManager.instance.GetCurrentDiamond();
            // Codes are matched in upper case; the server's list has WELCOME2024 (100 diamonds, boss gold x5).
            Play.Do("type InputGiftCode welcome2024", "click ButtonClaimGift", "wait 1");
            Assert.Equal(diamonds + 100, GameDataManager.instance.GetCurrentDiamond());
            // A valid code opens no PopupOk, so the later check that the popup is open shows the
            // refusal.
            Assert.False(IsOpen("PopupOk"));

            Play.Do("type InputGiftCode NOSUCHCODE", "click ButtonClaimGift", "wait 1");
            Assert.True(IsOpen("PopupOk"));
            Assert.Equal("This gift code is not valid (error 1).", Play.Text("PopupOk/ContentText"));
            Play.Do("click ButtonOk", "quit");

            // Still claimed after a restart.
            Restart(data);
            // The baseline is taken after the restart, so the final check shows that the repeated
            // code added nothing.
            diamonds = GameDataManager.instance.GetCurrentDiamond();
            Play.Do("wait 3", "click PopupDailyReward/ButtonClose", "click ButtonMiniHud", "wait 1", "click ButtonSetting", "wait 1", "click ButtonGiftCode", "wait 1");
            Play.Do("type InputGiftCode WELCOME2024", "click ButtonClaimGift", "wait 1");
            Assert.Equal("This gift code has already been used.", Play.Text("PopupOk/ContentText"));
            Assert.Equal(diamonds, GameDataManager.instance.GetCurrentDiamond());
        }

        [Fact]
        public void ProgressRestoredAfterARestart()
        {
            string data = Start(7);
            // This large sum pays for the three upgrades, so they cannot fail for lack of gold.
            GameDataManager.instance.AddGold((BigInteger)"123456789012345678901234567");
            Play.Do("click PopupDailyReward/ButtonClose", "click ButtonUpgrade_0", "click ButtonUpgrade_0", "click ButtonUpgrade_1", "wait 1");
            string[] shown = { "LevelNumText", "HeroInfo_0/InfoBar/LevelText", "HeroInfo_1/InfoBar/LevelText", "GoldNumText" };
            string[] before = shown.Select(Play.Text).ToArray();
            BigInteger gold = GameDataManager.instance.GetCurrentGold();
            Play.Do("quit");

            Restart(data);
            Assert.Equal(before, shown.Select(Play.Text).ToArray());
            // Two clicks on upgrade 0 show hero 0 at Lv.3.
            Assert.Equal(new[] { "Level 7", "Lv.3" }, before.Take(2));
            // Uses >= because gold can still be earned while the game runs after the restart.
            Assert.True(GameDataManager.instance.GetCurrentGold() >= gold);
        }
    }
}
