/*
 * Gives the same crit damage bonus as CritDamBuff, but it registers on the static
 * CharacterLogic.OnBuffAllCritDamEvent instead of an owner's instance event. Handlers on that
 * event add to the same rate one after another, so several of these buffs sum. A positive Duration
 * ends it after that many seconds.
 */
using UnityEngine;
using System.Collections;
using AFramework;

namespace Stickman.Game.SkillEffect
{
    public class CritDamBuffAll : MonoBehaviour, ISkillEffect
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
            CharacterLogic.OnBuffAllCritDamEvent += BuffCrit;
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
            // Example: Damage 40 adds 0.4 to the rate.
            _rate += mStats.Damage / 100f;
        }

        void OnDestroy()
        {
            // The static event outlives an owner destroyed before Remove runs.
            CharacterLogic.OnBuffAllCritDamEvent -= BuffCrit;
        }

        public void Remove()
        {
            // Removing the handler here and again in OnDestroy does no harm, because removing a
            // handler that is not subscribed changes nothing.
            CharacterLogic.OnBuffAllCritDamEvent -= BuffCrit;
            GameObject.Destroy(this);
        }


    }
}
