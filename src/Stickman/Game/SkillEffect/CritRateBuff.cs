/*
 * Adds Damage/100 to the owner's crit rate through OnBuffCritRateEvent while attached. If Duration
 * is zero or less it lasts until Remove is called; otherwise it removes itself when the timer runs
 * out.
 */
using UnityEngine;
using System.Collections;
using AFramework;

namespace Stickman.Game.SkillEffect
{
    public class CritRateBuff : MonoBehaviour, ISkillEffect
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
            mOwner.OnBuffCritRateEvent += BuffCrit;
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
            // Example: Damage 15 adds 0.15. The 100f forces floating-point division.
            _rate += mStats.Damage / 100f;
        }

        public void Remove()
        {
            mOwner.OnBuffCritRateEvent -= BuffCrit;
            GameObject.Destroy(this);
        }


    }
}
