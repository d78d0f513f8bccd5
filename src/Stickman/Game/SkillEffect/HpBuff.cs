/*
 * Raises the owner's HP value through the owner's own OnBuffHPEvent, adding Damage/100 to the ref
 * argument, so Damage 20 adds 0.2. Start subscribes and, if Duration is positive, schedules
 * Remove. Otherwise the buff stays until Remove is called, which unsubscribes and destroys the
 * component.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
	public class HpBuff: MonoBehaviour, ISkillEffect {

		private SkillEffectStat mStats;
		private CharacterLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
		{
			mOwner = owner;
			mStats = stats;
		}

		void Start () {
			mOwner.OnBuffHPEvent += BuffHp;
            if (mStats.Duration > 0)
                StartCoroutine(WaitToEndDuration());
        }

		IEnumerator WaitToEndDuration()
		{
			yield return new WaitForSeconds(mStats.Duration);
			Remove();
		}
		void BuffHp(ref float _hp){
			_hp += mStats.Damage/100f;
		}

		public void Remove(){
			mOwner.OnBuffHPEvent -= BuffHp;
			Destroy (this);
		}
	}
}
