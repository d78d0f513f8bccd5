/*
 * Lists tracked event codes. Each value is an explicit integer, so the codes do not follow
 * declaration order.
 */
namespace Stickman
{
	namespace Manager
	{
        public enum TrackType
        {
            /// <summary>
            /// SHOP is 0, so an unset TrackType equals SHOP. The codes cover 0 to 44, each used
            /// exactly once, which makes 45 the next free code.
            /// </summary>
            SHOP            = 0,
            SHOP_PACK       = 1,
            SHOP_PACK_DONE  = 2,

            STARTER_PACK    = 3,
            FAIRY           = 4,
            /// <summary>
            /// FAIRY_GOLD is 10 even though it is declared before FLEE (5); moving lines leaves
            /// every value unchanged.
            /// </summary>
            FAIRY_GOLD      = 10,
            FLEE            = 5,
            FIGHT_BOSS      = 6,
            REVIVE          = 7,
            OFFLINE_GOLD    = 8,
            TAP             = 9,

            /// <summary>
            /// Numbering resumes at 11 here, because 5 through 10 are already taken above.
            /// </summary>
            CASINO          = 11,
            CASINO_SPIN     = 12,

            SETTING         = 13,
            VIEW_LOCK       = 14,

            PLAY_SKILL      = 15,
            UPGRADE_QUICK   = 16,

            CHARACTER               = 17,
            CHARACTER_UPGRADE       = 18,
            CHARACTER_LEADER        = 19,
            CHARACTER_PASSIVE_SKILL = 20,
            CHARACTER_LEVELUP       = 21,
            CHARACTER_SKILL         = 22,
            CHARACTER_UPGRADE_SKILL = 23,
            CHARACTER_EQUIPMENT     = 24,
            CHARACTER_EQUIP         = 25,
            SKILL_DIAMOND           = 26,

            FILTER_RATING   = 27,

            LEAVE_BOSS  = 28,
            FAIL_BOSS   = 29,
            PASS_LEVEL  = 30,

            USE_DIAMOND         = 31,
            USE_SKILL_ALL       = 32,
            USE_CONVERT_GOLD    = 33,
            GET_CITY            = 34,

            CRASH_LEVEL     = 35,
            WATCH_VIDEO     = 36,

            TUTORIAL        = 37,
            FIRST_PLAY      = 38,
            PASS_MAP        = 39,
            LEAVE_MAP       = 40,
            FAIL_MAP        = 41,

            BUY_PACK        = 42,
            OPEN_CHEST      = 43,
            COME_BACK       = 44,
        }
    }
}
