/*
 * Adds a flat bonus to the diamond drop-rate percentage while this component stays attached. Start
 * subscribes to a static CharacterLogic event that passes the percentage by ref. A positive
 * Duration schedules Remove, which unsubscribes and destroys the component. Init must run before
 * Start, because Start reads mStats.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
    public class DiamondDropRateBuff : MonoBehaviour, ISkillEffect
    {

        private SkillEffectStat mStats;
        private CharacterLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
        {
            mOwner = owner;
            mStats = stats;
        }

        void Start()
        {
            // The handler ignores mOwner, so the bonus is added on every raise of the static
            // event. Each live instance subscribes its own handler, so several buffs stack.
            CharacterLogic.OnBuffDiamondDropRateEvent += BuffDiamondDropRate;
            if (mStats.Duration > 0)
                StartCoroutine(WaitToEndDuration());
        }

        IEnumerator WaitToEndDuration()
        {
            yield return new WaitForSeconds(mStats.Duration);
            Remove();
        }
        void BuffDiamondDropRate(ref int percent)
        {
            // Damage is added as-is, with no /100 scaling: Damage 5 turns 20 into 25.
            percent += mStats.Damage;
        }

        void OnDestroy()
        {
            // The static event outlives an owner destroyed before Remove runs.
            CharacterLogic.OnBuffDiamondDropRateEvent -= BuffDiamondDropRate;
        }

        public void Remove()
        {
            CharacterLogic.OnBuffDiamondDropRateEvent -= BuffDiamondDropRate;
            Destroy(this);
        }
    }
}
