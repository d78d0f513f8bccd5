/*
 * Marks one enemy to yield more gold. Start raises the enemy's GoldFactor by Damage/100, and
 * Remove takes the same amount back, so Damage 30 adds 0.3 and later subtracts 0.3.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
	public class GoldBrand: MonoBehaviour, ISkillEffect {

		private SkillEffectStat mStats;
		private EnemyLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
		{
			mOwner = owner as EnemyLogic;
			mStats = stats;
		}

		void Start () {

			mOwner.GoldFactor += mStats.Damage/100f;

            // Removal is scheduled for any Duration, so a zero Duration still ends the brand soon
            // after it starts.
            StartCoroutine(WaitToEndDuration());
        }

		IEnumerator WaitToEndDuration()
		{
			yield return new WaitForSeconds(mStats.Duration);
			Remove();
		}

		public void Remove(){

			// The refund is skipped when the owner is gone or was not an EnemyLogic.
			if (mOwner != null)
				mOwner.GoldFactor -= mStats.Damage/100f;
			
			Destroy (this);
		}
	}
}
