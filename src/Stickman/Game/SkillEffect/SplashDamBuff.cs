/*
 * Adds Damage/100 to the SplashDamage field of the damage record that the owner's
 * OnBuffSplashEvent passes by ref, so Damage 50 adds 0.5. Start subscribes and schedules Remove
 * for a positive Duration. Remove unsubscribes and destroys the component.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
	public class SplashDamBuff: MonoBehaviour, ISkillEffect {

		private SkillEffectStat mStats;
		private CharacterLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
		{
			mOwner = owner;
			mStats = stats;
		}

		void Start () {
			mOwner.OnBuffSplashEvent += BuffSplash;
            if (mStats.Duration > 0)
                StartCoroutine(WaitToEndDuration());
        }

		IEnumerator WaitToEndDuration()
		{
			yield return new WaitForSeconds(mStats.Duration);
			Remove();
		}
		void BuffSplash(ref Damage _dmg){
			_dmg.SplashDamage += mStats.Damage/100f;
		}

		public void Remove(){
			mOwner.OnBuffSplashEvent -= BuffSplash;
			Destroy (this);
		}
	}
}
