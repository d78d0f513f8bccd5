/*
 * Unlike DamageBuff, this adds to Damage.DamagePercent through the static OnBuffAllAttackEvent.
 * Each handler raises the same field of the damage passed by ref, so several of these buffs add
 * their percentages together rather than multiplying. A positive Duration ends it after that many
 * seconds.
 */
using UnityEngine;
using System.Collections;
using AFramework;

namespace Stickman.Game.SkillEffect
{
    public class DamageBuffAll : MonoBehaviour, ISkillEffect
    {
        SkillEffectStat mStats;
        public SkillEffectStat Stats { get { return mStats; } }
        CharacterLogic mOwner;

        public void Init(CharacterLogic owner, SkillEffectStat stats)
        {
            mOwner = owner;
            mStats = stats;
        }

        void Start()
        {
            CharacterLogic.OnBuffAllAttackEvent += BuffDamege;
            if (mStats.Duration > 0)
            {
                StartCoroutine(WaitToEndDuration());
            }
        }

        IEnumerator WaitToEndDuration()
        {
            yield return new WaitForSeconds(mStats.Duration);
            Remove();
        }

        void BuffDamege(ref Damage _dmg)
        {
            // Example: Damage 30 adds 0.3 to DamagePercent.
            _dmg.DamagePercent += mStats.Damage / 100f;
        }

        void OnDestroy()
        {
            // The static event outlives an owner destroyed before Remove runs.
            CharacterLogic.OnBuffAllAttackEvent -= BuffDamege;
        }

        public void Remove()
        {
            // Removing the handler again in OnDestroy is harmless, because removing a handler that
            // is not subscribed does nothing.
            CharacterLogic.OnBuffAllAttackEvent -= BuffDamege;
            Destroy(this);
        }


    }
}
