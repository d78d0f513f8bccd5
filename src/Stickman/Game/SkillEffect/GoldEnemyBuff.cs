/*
 * Raises the enemy gold value by handling a static CharacterLogic event that passes it by ref.
 * Start subscribes, and for a positive Duration it also schedules Remove. With a Duration of zero
 * or less, the buff lasts until Remove runs or the component is destroyed.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
	public class GoldEnemyBuff: MonoBehaviour, ISkillEffect {

		private SkillEffectStat mStats;
		private CharacterLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
		{
			mOwner = owner;
			mStats = stats;
		}

		void Start () {
			CharacterLogic.OnBuffEnemyGoldEvent += BuffGold;
            if (mStats.Duration > 0)
                StartCoroutine(WaitToEndDuration());
        }

		IEnumerator WaitToEndDuration()
		{
			yield return new WaitForSeconds(mStats.Duration);
			Remove();
		}
		void BuffGold(ref float _gold){
			// Damage is a percentage: Damage 40 adds 0.4. The handler ignores mOwner, so every
			// raise of the static event gets the bonus.
			_gold += mStats.Damage/100f;
		}

		void OnDestroy()
		{
			// The static event outlives an owner destroyed before Remove runs.
			CharacterLogic.OnBuffEnemyGoldEvent -= BuffGold;
		}

		public void Remove(){
            CharacterLogic.OnBuffEnemyGoldEvent -= BuffGold;
            Destroy (this);
		}
	}
}
