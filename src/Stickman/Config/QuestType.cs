/*
 * Defines quest categories with spaced numeric codes, quest difficulty levels and achievement
 * reward kinds.
 */
using Stickman.Manager;

namespace Stickman
{
	namespace Config
	{
        public enum QuestType
        {
            ACHIEVEMENT     = 0,
            ONLINE_QUEST    = 10,
            DAILY_QUEST     = 20,

            /// <summary>
            /// The daily quest subtypes take codes 21 to 24, directly after DAILY_QUEST at 20.
            /// </summary>
            DAILY_QUEST_SKILL_TYPE      = 21,
            DAILY_QUEST_KILL_TYPE       = 22,
            DAILY_QUEST_UPGRADE_TYPE    = 23,
            DAILY_QUEST_OTHER_TYPE      = 24,
        }

        public enum QuestDifficult
        {
            /// <summary>
            /// NONE takes the implicit value 0, so a default QuestDifficult is NONE.
            /// </summary>
            NONE,
            EASY,
            NORMAL,
            HARD,
            EXTREME,
        }

        public enum eAchievementRewardType
        {
            Diamond = 0,
            WoodenChest = 1,
            RareChest = 2,
            CritDmgBuff = 3,
            DamageBuff = 4
        }
	}
}
