/*
 * Temporary effect that scales every damage its owner applies by a percentage. It hooks the
 * owner's OnApplyDamageEvent in Start and removes itself after Duration seconds. Init must run
 * before Start, because Start reads mOwner and mStats.
 */
using UnityEngine;
using System.Collections;
using AFramework;

namespace Stickman.Game.SkillEffect
{
    public class Brand : MonoBehaviour, ISkillEffect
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
            mOwner.OnApplyDamageEvent += MultiDamage;
            StartCoroutine(WaitToEndDuration());
        }

        IEnumerator WaitToEndDuration()
        {
            yield return new WaitForSeconds(mStats.Duration);
            Remove();
        }

        void MultiDamage(ref Damage _dmg)
        {
            // Damage is a percent: 150 turns 1000 damage into 1500.
            _dmg.DamageValue = _dmg.DamageValue * (BigInteger)mStats.Damage / 100;
        }

        public void Remove()
        {
            // The event's delegate keeps a reference to this component, so without this
            // unsubscribe it would go on scaling damage after Destroy.
            mOwner.OnApplyDamageEvent -= MultiDamage;
            GameObject.Destroy(this);
        }
    }
}
