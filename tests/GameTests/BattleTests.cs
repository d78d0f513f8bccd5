using System;
using System.IO;
using System.Linq;
using AFramework;
using Stickman;
using Stickman.Game;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    // Battle area: waves, bosses, taps, skills, diamond skills and buffs.
    public class BattleTests
    {
        public BattleTests()
        {
            Play.Log = new StringWriter();
        }

        // A fresh game past the tutorials of the battle, on the given stage.
        internal static string Start(int stage = 1)
        {
            string data = Play.PastTutorials();
            Play.Boot(data);
            Play.Do("click PopupDailyReward/ButtonClose");
            TutorialManager.instance.ForceDoneTutorial(15);
            TutorialManager.instance.ForceDoneTutorial(16);
            if (stage > 1)
            {
                GoToStage(stage);
            }
            return data;
        }

        internal static void GoToStage(int stage)
        {
            StagesManager.instance.ChangeStage(stage);
            Play.Wait(1f);
            Assert.True(WaitFor(() => !LoadingState.instance.IsLoading, 10f));
            Play.Wait(3f);
        }

        void NoException()
        {
            Play.NoException();
        }

        static string Gold { get { return Play.Text("CurrencyBar/GoldNumText"); } }

        static long Kills { get { return AchievementManager.instance.GetAchievementData((int)AchievementAchieveTypes.EnemyKill).CurrentPoint; } }

        static DropItemLogic[] Drops()
        {
            return UnityEngine.Object.FindObjectsOfType<DropItemLogic>().Where(d => d.gameObject.activeInHierarchy).ToArray();
        }

        // Runs frames until the condition holds; false if it never does within the time.
        internal static bool WaitFor(Func<bool> condition, float seconds)
        {
            for (float t = 0; t < seconds; t += EngineLoop.Step)
            {
                if (condition())
                {
                    return true;
                }
                EngineLoop.RunFrame();
            }
            return condition();
        }

        // Taps the screen where the world point is seen.
        static void Tap(Vector3 world)
        {
            Camera camera = Camera.main;
            float h = camera.orthographicSize * 2f;
            float w = h * Screen.width / Screen.height;
            Vector3 c = camera.transform.position;
            Play.Do(FormattableString.Invariant($"tap {((world.x - c.x) / w + 0.5f) * Screen.width} {((world.y - c.y) / h + 0.5f) * Screen.height}"));
        }

        [Fact]
        public void WavesAreFoughtAndTheStageAdvances()
        {
            Start();
            Assert.Equal("Wave 1/10", Play.Text("WaveInfo/WaveText"));
            Assert.Equal("0", Gold);
            // Heroes attack, an enemy dies and drops its gold.
            Assert.True(WaitFor(() => Drops().Length > 0, 10f));
            Assert.True(Kills > 0);
            // A tap on a coin collects it at once.
            Tap(Drops()[0].transform.position);
            Assert.NotEqual("0", Gold);
            // Coins left alone are collected by themselves; the waves go on to the boss and the next stage.
            Assert.True(WaitFor(() => Play.Text("LevelNumText") == "Level 2", 200f));
            Play.Wait(3f);
            Assert.Equal("Wave 1/10", Play.Text("WaveInfo/WaveText"));
            Assert.True(Kills >= 19);
            Assert.Equal(GameDataManager.instance.GetCurrentGold().ToDisplayString(), Gold);
            // From stage 5 the Mermaid shoots too; each bullet is gone once it has hit.
            GoToStage(5);
            long kills = Kills;
            Assert.True(WaitFor(() => Kills > kills + 3, 60f));
            Assert.True(UnityEngine.Object.FindObjectsOfType<Bullet>().Length <= 2);
            NoException();
        }

        // Restarts the game saved on the given stage and wave.
        void Restart(string data, int stage, int wave)
        {
            var progress = GameDataManager.instance.GetModeData(0)[-1];
            progress.Level = stage;
            progress.Wave = wave;
            Play.Do("quit");
            Play.Boot(data);
            // Tutorials 15 and 16 come again on every load past stage 41, once no popup is open.
            Play.Do("click PopupDailyReward/ButtonClose");
            for (int i = 0; i < 4; i++)
            {
                Play.Do("wait 1", "click ButtonSkip");
            }
        }

        // Heroes whose slot counts down to their rebirth.
        static int DeadHeroes()
        {
            return Enumerable.Range(0, 5).Count(i => Play.Text("ButtonSkill_" + i + "/DeathCountdown") != "");
        }

        static float Timer()
        {
            return float.Parse(Play.Text("BossInfo/Timer_Text"), System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void BossTimerFailsThenRevivesOrLeavesAndTheBossCanBeFoughtAgain()
        {
            string data = Start();
            // Back on the last wave of a stage far too strong: the waves repeat and the boss waits for the player.
            Restart(data, 100, 9);
            string screen = Play.Show();
            Assert.Contains("ButtonFightBoss", screen);
            Assert.DoesNotContain("WaveText", screen);
            Play.Do("click ButtonFightBoss", "wait 3");
            Assert.Contains("ButtonLeaveBoss", Play.Show());
            Assert.InRange(Timer(), 26f, 29.5f);
            // Leaving brings the waves back.
            Play.Do("click ButtonLeaveBoss", "wait 2");
            Assert.Contains("ButtonFightBoss", Play.Show());
            // The time runs out: the boss kills the heroes and a revive is offered; unanswered, it leaves the boss.
            Play.Do("click ButtonFightBoss", "wait 31");
            Assert.Equal("0.0", Play.Text("BossInfo/Timer_Text"));
            Assert.True(DeadHeroes() > 0);
            Play.Wait(3f);
            Assert.Equal("Revive?", Play.Text("PopupDiamondBuff/SkillTitle"));
            Play.Wait(5.5f);
            Assert.Null(Play.Text("PopupDiamondBuff/SkillTitle"));
            Assert.Contains("ButtonFightBoss", Play.Show());
            // Fought again: this time the revive is taken, by an ad, and the fight goes on with a full timer.
            Play.Do("click ButtonFightBoss", "wait 34.5", "click ButtonBuffAds", "wait 2");
            Assert.Null(Play.Text("PopupDiamondBuff/SkillTitle"));
            Assert.Equal(0, DeadHeroes());
            Assert.InRange(Timer(), 27f, 29.5f);
            // A second time out offers no revive: the heroes leave the boss.
            Play.Wait(33f);
            Assert.Null(Play.Text("PopupDiamondBuff/SkillTitle"));
            Assert.Contains("ButtonFightBoss", Play.Show());
            Assert.Equal("Level 100", Play.Text("LevelNumText"));
            // Fought once more, the boss's timer runs down and the heroes fight: the dead ones' countdowns run.
            Play.Do("click ButtonFightBoss", "wait 4");
            Assert.InRange(Timer(), 24f, 28f);
            Assert.True(DeadHeroes() > 0);
            string countdown = Play.Text("ButtonSkill_1/DeathCountdown");
            Play.Wait(2f);
            Assert.NotEqual(countdown, Play.Text("ButtonSkill_1/DeathCountdown"));
            // Late in the fight the warning pulses, and goes on pulsing after the game was paused.
            Play.Wait(20f);
            Time.timeScale = 0f;
            Play.Wait(0.5f);
            Time.timeScale = 1f;
            float alpha = UIBossWarning.instance.Left.color.a;
            Play.Wait(0.2f);
            Assert.NotEqual(alpha, UIBossWarning.instance.Left.color.a);
            NoException();
        }

        // Hits the leader lands in the given seconds (its damage list keeps each hit's base damage for a second),
        // doing the commands each second.
        static float LeaderHits(int seconds, params string[] commands)
        {
            HeroLogic leader = HeroesManager.instance.GetLeaderHero();
            float hits = 0;
            for (int i = 0; i < seconds; i++)
            {
                Play.Do(commands.Length > 0 ? commands : new[] { "wait 1" });
                hits += (leader.GetLeaderDPS() / leader.CurrentDamage).ToFloat();
            }
            return hits;
        }

        [Fact]
        public void TapsAndAutoTapMakeTheLeaderAttack()
        {
            // A stage where the first hero alone needs three hits per enemy.
            Start(4);
            Assert.InRange(LeaderHits(2), 1f, 3f);
            // Ten taps a second (each runs three frames).
            Assert.True(LeaderHits(2, Enumerable.Repeat("tap 360 640", 10).ToArray()) >= 12f);
            Assert.InRange(AchievementManager.instance.GetAchievementData((int)eAchievementItem.TAP).CurrentPoint, 12, 20);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<TapEffect>(), e => e.gameObject.activeInHierarchy);
            // With the auto buff the leader taps by itself, five times a second.
            GameDataManager.instance.DiamondBuff_Auto(true);
            Play.Wait(1f);
            Assert.True(LeaderHits(2) >= 6f);
            NoException();
        }

        // The largest damage number that floats up within the time.
        static float MaxDamageShown(float seconds)
        {
            float max = 0;
            WaitFor(() =>
            {
                foreach (FloatingText text in UnityEngine.Object.FindObjectsOfType<FloatingText>())
                {
                    float value;
                    if (text.gameObject.activeInHierarchy && float.TryParse(text.GetComponentInChildren<TextMesh>().text, out value) && text.GetComponentInChildren<TextMesh>().color != Color.yellow)
                    {
                        max = Math.Max(max, value);
                    }
                }
                return false;
            }, seconds);
            return max;
        }

        [Fact]
        public void TheHeroSkillIsCastFromTheHud()
        {
            Start();
            Image cooldown = Host.Shell.Find<Image>("ButtonSkill_0/SkillCooldown", i => true);
            Assert.Null(cooldown);
            // Normal hits of the first hero show 11 (22 for a crit); the skill hits five times as hard.
            Assert.InRange(MaxDamageShown(3f), 11f, 22f);
            Play.Do("click ButtonSkill_0");
            Assert.InRange(MaxDamageShown(2f), 55f, 110f);
            cooldown = Host.Shell.Find<Image>("ButtonSkill_0/SkillCooldown", i => true);
            Assert.InRange(cooldown.fillAmount, 0.85f, 1f);
            // While it cools down a press does nothing; then it can be cast again.
            Play.Do("click ButtonSkill_0");
            Assert.InRange(MaxDamageShown(2f), 11f, 22f);
            Assert.Equal(1, AchievementManager.instance.GetAchievementData((int)eAchievementItem.SKILL_USE).CurrentPoint);
            Play.Wait(17f);
            Assert.Null(Host.Shell.Find<Image>("ButtonSkill_0/SkillCooldown", i => true));
            Play.Do("click ButtonSkill_0");
            Assert.Equal(2, AchievementManager.instance.GetAchievementData((int)eAchievementItem.SKILL_USE).CurrentPoint);
            NoException();
        }

        static BigInteger GoldValue { get { return GameDataManager.instance.GetCurrentGold(); } }

        static void AssertNear(BigInteger expected, BigInteger actual)
        {
            Assert.InRange((actual / expected).ToFloat(), 0.999f, 1.001f);
        }

        [Fact]
        public void GoldRainAndInstantKillAreFreeOnceThenByAd()
        {
            // A stage whose enemies the heroes cannot kill, so all gold comes from the diamond skills.
            Start(100);
            BigInteger enemyGold = StagesManager.instance.EnemyGold;
            BigInteger rain = (enemyGold * 10 + 100) * 20;
            BigInteger gold = GoldValue;
            Assert.Equal("Free x1", Play.Text("DiamondSkill_GoldRain/FreeText"));
            // The first use explains the skill; coins worth the value shown rain down and are collected.
            Play.Do("click ButtonGoldRain");
            Assert.Equal("Gold Rain", Play.Text("PopupDiamondSkill/SkillTitle"));
            Assert.Contains(rain.ToDisplayString(), Play.Text("PopupDiamondSkill/SkillDescription"));
            Play.Do("click ButtonSkillConfirm", "wait 3");
            AssertNear(gold + rain, GoldValue);
            Assert.Null(Play.Text("DiamondSkill_GoldRain/FreeText"));
            // With no free use left an ad pays for it.
            gold = GoldValue;
            Play.Do("click ButtonGoldRain");
            Assert.Equal("Gold Rain", Play.Text("PopupDiamondBuff/SkillTitle"));
            Play.Do("click ButtonBuffAds", "wait 4");
            AssertNear(gold + rain, GoldValue);
            // Instant kill: every enemy of the wave dies, those still to come pay out too, and the next wave starts.
            for (int use = 0; use < 2; use++)
            {
                gold = GoldValue;
                long kills = Kills;
                int alive = WavesManager.instance.mEnemies.Count;
                int wave = StagesManager.instance.GetCurrentWave();
                // Killed enemies pay their gold with the heroes' enemy-gold buffs, those still to come without.
                float buff = 1f;
                CharacterLogic.OnBuffEnemyGoldEvent(ref buff);
                BigInteger reward = enemyGold * (alive * buff + WavesManager.instance.GetRemainEnemy() - alive);
                Play.Do("click ButtonInstantKill", use == 0 ? "click ButtonSkillConfirm" : "click ButtonBuffAds", "wait 4");
                Assert.Equal(kills + alive, Kills);
                Assert.Equal(wave + 1, StagesManager.instance.GetCurrentWave());
                AssertNear(gold + reward, GoldValue);
            }
            Assert.Null(Play.Text("DiamondSkill_InstantKill/FreeText"));
            NoException();
        }

        static float RemainTime(string buff)
        {
            return float.Parse(Play.Text(buff + "/BuffRemainTime"));
        }

        [Fact]
        public void DoubleGoldAndAutoBuffsAreTakenByAd()
        {
            Start();
            Assert.Equal("OFF", Play.Text("DiamondBuff_Gold/BuffRemainTime"));
            // The offer pauses the battle; the coins already dropped are still collected.
            Play.Do("click ButtonBuffGold", "wait 4");
            Assert.Equal("Double Gold", Play.Text("PopupDiamondBuff/SkillTitle"));
            Assert.Equal("Double all the gold you earn for 60 minutes.", Play.Text("PopupDiamondBuff/SkillDescription"));
            BigInteger gold = GoldValue;
            long kills = Kills;
            Play.Do("click ButtonBuffAds", "wait 8");
            float remain = RemainTime("DiamondBuff_Gold");
            Assert.InRange(remain, 3590f, 3593f);
            // Each kill now pays twice its gold.
            Play.Do("click ButtonBuffGold", "wait 4");
            Assert.True(Kills > kills);
            AssertNear(StagesManager.instance.EnemyGold * 2 * (Kills - kills), GoldValue - gold);
            // The buff does not run down while the battle is paused.
            Assert.Equal(remain, RemainTime("DiamondBuff_Gold"));
            Play.Do("click ButtonClose", "click ButtonBuffAuto");
            Assert.Equal("Auto Tap", Play.Text("PopupDiamondBuff/SkillTitle"));
            Play.Do("click ButtonBuffAds", "wait 2");
            Assert.InRange(RemainTime("DiamondBuff_Auto"), 597f, 600f);
            Assert.True(GameDataManager.instance.IsAuto());
            NoException();
        }
    }
}
