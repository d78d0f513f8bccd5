/*
 * Sets the owner's MultiBullet to Damage on Start and back to 0 in Remove, which a positive
 * Duration schedules. Unlike the event-based buffs, it writes the field directly, so two active
 * instances do not add up: the last write wins.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
	public class MultiShoot: MonoBehaviour, ISkillEffect {

		private SkillEffectStat mStats;
		private CharacterLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
		{
			mOwner = owner;
			mStats = stats;
		}

		void Start () {
			mOwner.MultiBullet = mStats.Damage;
            if (mStats.Duration > 0)
                StartCoroutine(WaitToEndDuration());
        }

		IEnumerator WaitToEndDuration()
		{
			yield return new WaitForSeconds(mStats.Duration);
			Remove();
		}
		public void Remove(){
			mOwner.MultiBullet = 0;
			Destroy (this);
		}
	}
}
