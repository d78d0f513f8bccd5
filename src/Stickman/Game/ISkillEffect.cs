/*
 * Declares an enemy-death callback, a by-reference generic Action, a skill effect contract and
 * character elements.
 */
namespace Stickman
{
	namespace Game
	{
        public delegate void EnemyDeadCallback(EnemyLogic enemy, bool isBoss);
        /// <summary>
        /// This Action passes its argument by ref, unlike System.Action, so a handler can change
        /// the caller's variable.
        /// </summary>
        public delegate void Action<T1>(ref T1 p1);

        public interface ISkillEffect
        {
            void Init(CharacterLogic owner, SkillEffectStat stats);
            SkillEffectStat Stats { get; }

            void Remove();
        }

        public enum eCharacterElement
        {
            ECE_NONE,
            ECE_FIRE,
            ECE_WATER,
            ECE_EARTH,
            ECE_WOOD,
            ECE_LIGHT,
            ECE_DARK,

            /// <summary>
            /// NUM comes after ECE_DARK (6), so its value 7 equals the number of members before it.
            /// </summary>
            NUM
        }
    }
}
