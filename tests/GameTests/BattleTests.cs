using System;
using System.IO;
using System.Linq;
using AFramework;
using Stickman;
using Stickman.Game;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    // Battle area: waves, bosses, taps, skills, diamond skills and buffs.
    public class BattleTests : IDisposable
    {
        const string Hud = "BattleHUD(Clone)/";
        readonly TextWriter mLog = EngineLoop.Log;
        readonly StringWriter mCaught = new StringWriter();

        public void Dispose()
        {
            EngineLoop.Log = mLog;
        }

        // A fresh game past the tutorials of the battle, on the given stage.
        string Start(int stage = 1)
        {
            EngineLoop.Log = mCaught;
            string data = Directory.CreateTempSubdirectory("battle-").FullName;
            File.WriteAllText(Path.Combine(data, "tutorial_save.json"), "{\"SaveVersion\":2,\"CompleteTutorialIDs\":[0,1,2,3,4,5,6,7,8,10,13,14,17]}");
            Play.Boot(data);
            TutorialManager.instance.ForceDoneTutorial(15);
            TutorialManager.instance.ForceDoneTutorial(16);
            if (stage > 1)
            {
                StagesManager.instance.ChangeStage(stage);
                Play.Wait(4f);
            }
            return data;
        }

        void NoException()
        {
            Assert.DoesNotContain("exception:", mCaught.ToString());
        }

        static string Gold { get { return Play.Text("CurrencyBar/GoldNumText"); } }

        static long Kills { get { return AchievementManager.instance.GetAchievementData((int)AchievementAchieveTypes.EnemyKill).CurrentPoint; } }

        static DropItemLogic[] Drops()
        {
            return UnityEngine.Object.FindObjectsOfType<DropItemLogic>().Where(d => d.gameObject.activeInHierarchy).ToArray();
        }

        // Runs frames until the condition holds; false if it never does within the time.
        static bool WaitFor(Func<bool> condition, float seconds)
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
            while (TutorialManager.instance.OnTutorial)
            {
                Play.Do("click ButtonSkip", "wait 1");
            }
        }

        // Heroes whose slot counts down to their rebirth.
        static int DeadHeroes()
        {
            return Enumerable.Range(0, 5).Count(i => Play.Text("ButtonSkill_" + i + "/DeathCountdown") != "");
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
            float timer = float.Parse(Play.Text("BossInfo/Timer_Text"), System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(timer, 26f, 29.5f);
            // Leaving brings the waves back, and the boss can be fought again with a full timer.
            Play.Do("click ButtonLeaveBoss", "wait 2");
            Assert.Contains("ButtonFightBoss", Play.Show());
            Play.Do("click ButtonFightBoss", "wait 2");
            Assert.InRange(float.Parse(Play.Text("BossInfo/Timer_Text"), System.Globalization.CultureInfo.InvariantCulture), timer, 30f);
            // The time runs out: the boss kills the heroes and a revive is offered.
            Play.Wait(31f);
            Assert.Equal("0.0", Play.Text("BossInfo/Timer_Text"));
            Assert.True(DeadHeroes() > 0);
            Play.Wait(3f);
            Assert.Equal("Revive?", Play.Text("PopupDiamondBuff/SkillTitle"));
            Play.Do("click ButtonBuffAds", "wait 2");
            Assert.Null(Play.Text("PopupDiamondBuff/SkillTitle"));
            Assert.True(0 == DeadHeroes(), string.Join("\n", Enumerable.Range(0, 5).Select(i => i + " text '" + Play.Text("ButtonSkill_" + i + "/DeathCountdown") + "' dead " + HeroesManager.instance.GetHero(i).IsDead() + " t " + HeroesManager.instance.GetHero(i).GetDeadRemainTime() + " atk " + StagesManager.instance.BossAttackStage + " pause " + GameplayState.instance.PauseGame + " unlocked " + HeroesManager.instance.IsHeroUnlocked(i))));
            Assert.Contains("ButtonLeaveBoss", Play.Show());
            // A second time out offers no revive: the heroes leave the boss.
            Play.Wait(35f);
            Assert.Null(Play.Text("PopupDiamondBuff/SkillTitle"));
            Assert.Contains("ButtonFightBoss", Play.Show());
            Assert.Equal("Level 100", Play.Text("LevelNumText"));
            NoException();
        }

        // Hits the leader landed in the last second (its damage list holds each hit's base damage).
        static float LeaderHits()
        {
            HeroLogic leader = HeroesManager.instance.GetLeaderHero();
            return (leader.GetLeaderDPS() / leader.CurrentDamage).ToFloat();
        }

        [Fact]
        public void TapsAndAutoTapMakeTheLeaderAttack()
        {
            Start();
            Play.Wait(2f);
            Assert.True(LeaderHits() <= 1f);
            for (int i = 0; i < 10; i++)
            {
                Play.Do("tap 360 640");
            }
            Assert.True(LeaderHits() >= 4f);
            Assert.InRange(AchievementManager.instance.GetAchievementData((int)eAchievementItem.TAP).CurrentPoint, 5, 10);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<TapEffect>(), e => e.gameObject.activeInHierarchy);
            // With the auto buff the leader taps by itself, five times a second.
            Play.Wait(2f);
            Assert.True(LeaderHits() <= 1f);
            GameDataManager.instance.DiamondBuff_Auto(true);
            Play.Wait(2f);
            Assert.True(LeaderHits() >= 4f);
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
    }
}
