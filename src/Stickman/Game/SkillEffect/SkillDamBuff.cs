/*
 * Raises the owner's skill damage value by handling the owner's OnBuffSkillDamAttackEvent, which
 * passes the value by ref. Start subscribes and schedules Remove when Duration is positive. Remove
 * unsubscribes and destroys the component, so a non-positive Duration lasts until Remove is
 * called.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
	public class SkillDamBuff: MonoBehaviour, ISkillEffect {

		private SkillEffectStat mStats;
		private CharacterLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
		{
			mOwner = owner;
			mStats = stats;
		}

		void Start () {
			mOwner.OnBuffSkillDamAttackEvent += BuffSkillDamage;
            if (mStats.Duration > 0)
                StartCoroutine(WaitToEndDuration());
        }

		IEnumerator WaitToEndDuration()
		{
			yield return new WaitForSeconds(mStats.Duration);
			Remove();
		}
		void BuffSkillDamage(ref float percent){
			// Damage 15 adds 0.15.
			percent += mStats.Damage/100f;
		}

		public void Remove(){
			mOwner.OnBuffSkillDamAttackEvent -= BuffSkillDamage;
			Destroy (this);
		}
	}
}
