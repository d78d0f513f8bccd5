namespace Stickman
{
    /// <summary>
    /// Tutorial ids (the "id" of a row in the tutorial config).
    /// </summary>
    public enum TutorialName
    {
        First = 0,
        Evolve = 5,
        Equipment = 8
    }

    public enum ETutorial
    {
        Click_Fairy = 6
    }

    /// <summary>
    /// Tutorials whose target sits in the top-right menu (casino, half-day chest).
    /// </summary>
    public enum ETutorialSequenceID
    {
        Sequence_0_Misson1_Gold2000 = 4,
        Sequence_0_Mission3_DailyReward = 13
    }

    /// <summary>
    /// Achievement ids (the "Id" of a row in the achievement config).
    /// </summary>
    public enum eAchievementItem
    {
        TAP = 0,
        LEVEL = 1,
        SKILL_USE = 2,
        EVOLUTION_LEVEL = 6,
        EVOLUTION_HERO = 7
    }

    public enum AchievementAchieveTypes
    {
        EnemyKill = 3
    }

    /// <summary>
    /// Achievement names (the "Name" of a row in the achievement config).
    /// </summary>
    public static class AchievementType
    {
        public const string HeroLevel = "HeroLevel";
        public const string HighestStage = "HighestStage";
        public const string EvolutionLevel = "EvolutionLevel";
        public const string TotalEvolution = "TotalEvolution";
    }

    public enum ChestId
    {
        Wooden = 0,
        Golden = 1,
        Legendary = 2
    }

    /// <summary>
    /// Hero ids (the "id" of a row in the hero config).
    /// </summary>
    public enum Hero
    {
        Beast = 0,
        Mermaid = 1,
        Jack = 2,
        Cat = 3,
        Aladin = 4
    }

    public static class Common
    {
        public enum HERO_TYPE
        {
            CS = 0
        }
    }

    /// <summary>
    /// Equipment rarity for InventoryManager.GenerateEquipment; -1 rolls it at random.
    /// </summary>
    public enum RandomRarityEnum
    {
        DefaultMode = -1,
        ChampionKillStage25 = 1
    }
}

namespace Stickman.Game.Interface
{
}

namespace Stickman.Stat
{
}

namespace Stickman.Utils
{
}

namespace Stickman.Network
{
}

namespace Stickman.Module
{
}
