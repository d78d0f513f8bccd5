using System;
using AFramework;
using Stickman.Config;
using Stickman.Game;
using Stickman.Manager;
using Xunit;

namespace GameTests
{
    // The formulas of the config tables as the game evaluates them, and the percent buffs of the heroes' passives.
    public class FormulaTests
    {
        static void Near(double expected, BigInteger actual)
        {
            Assert.InRange(actual.ToFloat() / expected, 0.9999, 1.0001);
        }

        [Fact]
        public void StageStatsFollowTheLevelTable()
        {
            // Boss factors come from the FormularArray rows by stage modulo 10; the enemy count is cut to a whole number.
            BattleTests.Start(37);
            StagesManager stages = StagesManager.instance;
            double hp = 20 * Math.Pow(1.13, 36);
            Near(Math.Pow(1.13, 36), stages.EnemyDamage);
            Near(hp, stages.EnemyHp);
            Near(hp / 2, stages.EnemyGold);
            Assert.Equal(4, stages.EnemyNum);
            Near(10 * Math.Pow(1.13, 36), stages.BossDamage);
            Near(hp * 7, stages.BossHp);
            Near(hp / 2 * 16, stages.BossGold);
            Assert.Equal(3f, stages.EnemySpeed);
            Assert.Equal(1f, stages.BossSpeed);
            BattleTests.GoToStage(50);
            hp = 20 * Math.Pow(1.13, 49);
            Assert.Equal(5, stages.EnemyNum);
            Near(hp * 10, stages.BossHp);
            Near(hp / 2 * 30, stages.BossGold);
            // The enemy count may use the enemy reward.
            ConfigManager.instance.mConfigLevelNormalMode.GetConfig(-1).WAVE_EN = "EN_REWARD / EN_REWARD + 5";
            BattleTests.GoToStage(51);
            Assert.Equal(6, stages.EnemyNum);
        }

        [Fact]
        public void HeroStatsAndPricesFollowTheirFormulas()
        {
            // Hero 4 joins at stage 30 on its start level.
            BattleTests.Start(30);
            HeroStat stat = (HeroStat)HeroesManager.instance.GetHero(4).CharacterStat;
            Assert.Equal(30, stat.Level);
            Near(15 * 30 * Math.Pow(1.04, 29), stat.Damage);
            Near(250 * 30 * Math.Pow(1.03, 29), stat.Hp);
            Near(15 * 31 * Math.Pow(1.04, 30), stat.NextLevelDamage);
            Near(250 * 31 * Math.Pow(1.03, 30), stat.NextLevelHp);
            Near(25 * 16 * Math.Pow(1.08, 30) / 1.2, stat.DamageUpgradePrice);
            // A hero still at level 1 is priced by the same rule.
            Near(25 * 1.08, ((HeroStat)HeroesManager.instance.GetHero(0).CharacterStat).DamageUpgradePrice);
            // A level up moves every stat one level on.
            GameDataManager.instance.AddGold(1000000);
            Play.Do("wait 0.1", "click ButtonUpgrade_4");
            Assert.Equal("Lv.31", Play.Text("HeroInfo_4/InfoBar/LevelText"));
            Near(15 * 31 * Math.Pow(1.04, 30), stat.Damage);
            Near(25 * 16 * Math.Pow(1.08, 31) / 1.2, stat.DamageUpgradePrice);
            // The skill damage keeps the half level: level 2 deals 1.5 times the base 500.
            Play.Do("click ButtonHeroInfo", "wait 1", "click HeroButton_0", "click TabSkill", "click ButtonUpgradeSkill");
            HeroStat first = (HeroStat)HeroesManager.instance.GetHero(0).CharacterStat;
            Assert.Equal(2, first.SkillLevel[0]);
            Near(750, HeroesManager.instance.GetHero(0).CharacterInfo.EvolutionLevelInfos[0].ActiveSkill.Damage);
            Near(300, first.GetCurrentSkillPrice());
        }

        static string StatHelp(int hero)
        {
            Play.Do("click HeroButton_" + hero, "click ButtonStatHelp");
            return Play.Text("StatHelpInfo/HelpInfoText");
        }

        [Fact]
        public void PercentBuffsRaiseTheStatsInTheStatHelp()
        {
            // Hero 0 at level 50 has its 50% damage, 10% crit rate and 50% crit damage passives; as leader it adds 10% damage to all.
            BattleTests.Start(10);
            GameDataManager.instance.AddGold(1000000);
            Play.Wait(0.1f);
            for (int i = 1; i < 50; i++)
            {
                Play.Do("click ButtonUpgrade_0");
            }
            HeroLogic hero = HeroesManager.instance.GetHero(0);
            Assert.Equal(50, hero.CharacterStat.Level);
            Play.Do("click ButtonHeroInfo", "wait 1");
            string help = StatHelp(0);
            Assert.Contains("Crit Rate: 10%<color=#00FF00>+10%</color>", help);
            Assert.Contains("Crit Dmg: 200%<color=#00FF00>+50%</color>", help);
            Near(1.65 * hero.CurrentDamage.ToFloat(), hero.GetNormalDamage().GetValue());
            // Hero 2 as leader adds 20% crit damage to all, hero 1 adds 5% crit rate.
            Play.Do("click HeroButton_2", "click ButtonSetLeader");
            help = StatHelp(0);
            Assert.Contains("Crit Dmg: 200%<color=#00FF00>+70%</color>", help);
            Near(1.5 * hero.CurrentDamage.ToFloat(), hero.GetNormalDamage().GetValue());
            Play.Do("click HeroButton_1", "click ButtonSetLeader");
            Assert.Contains("Crit Rate: 10%<color=#00FF00>+15%</color>", StatHelp(0));
        }
    }
}
