/*
 * Raises the owner's crit damage rate through OnBuffCritDamEvent for as long as the component
 * exists. A Duration of zero or less keeps it until Remove is called; a positive Duration makes it
 * remove itself after that many seconds.
 */
using UnityEngine;
using System.Collections;
using AFramework;

namespace Stickman.Game.SkillEffect
{
    public class CritDamBuff : MonoBehaviour, ISkillEffect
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
            mOwner.OnBuffCritDamEvent += BuffCrit;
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
            // Example: Damage 25 adds 0.25. Dividing by 100f keeps the result fractional even if
            // Damage is an integer.
            _rate += mStats.Damage / 100f;
        }

        public void Remove()
        {
            mOwner.OnBuffCritDamEvent -= BuffCrit;
            GameObject.Destroy(this);
        }


    }
}
