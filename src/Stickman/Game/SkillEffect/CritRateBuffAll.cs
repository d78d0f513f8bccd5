/*
 * Works like CritRateBuff, but hooks the static CharacterLogic.OnBuffAllCritRateEvent rather than
 * the owner's own event, so it is not tied to mOwner's event list. Each subscribed handler adds
 * its share to the same rate. A positive Duration removes it after that many seconds.
 */
using UnityEngine;
using System.Collections;
using AFramework;

namespace Stickman.Game.SkillEffect
{
    public class CritRateBuffAll : MonoBehaviour, ISkillEffect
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
            CharacterLogic.OnBuffAllCritRateEvent += BuffCrit;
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

        void BuffCrit(ref float _rate)
        {
            // Example: Damage 20 adds 0.2 to the crit rate.
            _rate += mStats.Damage / 100f;
        }

        void OnDestroy()
        {
            // The static event outlives an owner destroyed before Remove runs.
            CharacterLogic.OnBuffAllCritRateEvent -= BuffCrit;
        }

        public void Remove()
        {
            // Unsubscribing twice, here and in OnDestroy, does no harm: removing a handler that is
            // already gone does nothing.
            CharacterLogic.OnBuffAllCritRateEvent -= BuffCrit;
            GameObject.Destroy(this);
        }


    }
}
