/*
 * Scales the owner's outgoing attack damage through OnBuffAttackEvent while it is attached. A
 * positive Duration makes it remove itself after that many seconds; otherwise it stays until
 * Remove is called.
 */
using UnityEngine;
using System.Collections;
using AFramework;

namespace Stickman.Game.SkillEffect
{
    public class DamageBuff : MonoBehaviour, ISkillEffect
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
            mOwner.OnBuffAttackEvent += BuffDamege;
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
            // Damage is used as a percentage: 50 multiplies the damage by 1.5.
            _dmg.DamageValue = _dmg.DamageValue * (BigInteger)(1.0f + mStats.Damage / 100f);
        }

        public void Remove()
        {
            // The event's delegate holds a reference to this component, so without this
            // unsubscribe BuffDamege would keep running after Destroy.
            mOwner.OnBuffAttackEvent -= BuffDamege;
            GameObject.Destroy(this);
        }


    }
}
