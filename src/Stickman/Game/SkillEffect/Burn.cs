/*
 * Damage-over-time effect: once started, it applies a fixed Damage built from mStats.Damage to its
 * owner every second, and it destroys itself after Duration seconds. The Damage value is built
 * once in Init, so Init must run before Start.
 */
using UnityEngine;
using System.Collections;
using AFramework;

namespace Stickman.Game.SkillEffect
{
    public class Burn : MonoBehaviour, ISkillEffect
    {
        SkillEffectStat mStats;
        public SkillEffectStat Stats { get { return mStats; } }
        CharacterLogic mOwner;
        Damage DamageEverySecond;

        public void Init(CharacterLogic owner, SkillEffectStat stats)
        {
            mOwner = owner;
            mStats = stats;
            DamageEverySecond = new Damage((BigInteger)mStats.Damage, Damage.eDamageType.EDT_Normal, eCharacterElement.ECE_NONE);
        }

        void Start()
        {
            StartCoroutine(CRDealDamagePerSeconds());
            StartCoroutine(WaitToEndDuration());
        }

        IEnumerator WaitToEndDuration()
        {
            yield return new WaitForSeconds(mStats.Duration);
            Remove();
        }

        IEnumerator CRDealDamagePerSeconds()
        {
            // Loops until the component is destroyed; Destroy stops a behaviour's coroutines, so
            // Remove also ends the ticks.
            while (true)
            {
                // The first tick lands one second after Start, so a Duration under one second
                // deals no damage.
                yield return new WaitForSeconds(1);
                mOwner.ApplyDamage(DamageEverySecond);
            }
        }

        public void Remove()
        {
            GameObject.Destroy(this);
        }
    }
}
