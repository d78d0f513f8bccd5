/*
 * Raises the owner's speed by handling the owner's OnBuffSpeedEvent and adding Damage/100 to the
 * ref value, so Damage 10 adds 0.1. Start subscribes and schedules Remove for a positive Duration.
 * Remove unsubscribes and destroys the component.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
	public class SpeedBuff: MonoBehaviour, ISkillEffect {

		private SkillEffectStat mStats;
		private CharacterLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
		{
			mOwner = owner;
			mStats = stats;
		}

		void Start () {
			mOwner.OnBuffSpeedEvent += BuffSpeed;
            if (mStats.Duration > 0)
                StartCoroutine(WaitToEndDuration());
        }

		IEnumerator WaitToEndDuration()
		{
			yield return new WaitForSeconds(mStats.Duration);
			Remove();
		}
		void BuffSpeed(ref float _speed){
			_speed += mStats.Damage/100f;
		}

		public void Remove(){
			mOwner.OnBuffSpeedEvent -= BuffSpeed;
			Destroy (this);
		}
	}
}
