/*
 * Raises the owner's skill time value by handling the owner's OnBuffSkillTimeEvent, which passes
 * the value by ref. Start subscribes and schedules Remove when Duration is positive. Remove
 * unsubscribes and destroys the component, so a non-positive Duration lasts until Remove is
 * called.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
	public class SkillTimeBuff: MonoBehaviour, ISkillEffect {

		private SkillEffectStat mStats;
		private CharacterLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
		{
			mOwner = owner;
			mStats = stats;
		}

		void Start () {
			mOwner.OnBuffSkillTimeEvent += BuffSkillTime;
            if (mStats.Duration > 0)
                StartCoroutine(WaitToEndDuration());
        }

		IEnumerator WaitToEndDuration()
		{
			yield return new WaitForSeconds(mStats.Duration);
			Remove();
		}
		void BuffSkillTime(ref float percent){
			// Damage 25 adds 0.25.
			percent += mStats.Damage/100f;
		}

		public void Remove(){
            mOwner.OnBuffSkillTimeEvent -= BuffSkillTime;

            Destroy (this);
		}
	}
}
