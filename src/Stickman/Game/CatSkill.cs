/*
 * Runs a melee skill made of repeated hits, each driven by OnEndAnimation at the end of a hit
 * animation. The first call picks one target from heroes, enemies or the owner as the stat's
 * target flags allow. It then moves the owner beside that target and keeps the target for later
 * calls. Each call with a target deals a percentage of the owner's damage, counts the hit and
 * starts a random hit animation. OnEndSkill clears the target and counter and sends the owner back
 * to its stand position.
 */
using UnityEngine;
using AFramework;
using Stickman.Game.Interface;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Stickman.Manager;

namespace Stickman.Game
{
	public class CatSkill : Skill
	{
		public int HitCounter;
		public static int MaxHit = 6;

		private List<string> AnimationName;
		
		private CharacterLogic mTarget;

        public override void Init(SkillStat _stat, CharacterLogic _owner)
        {
            base.Init(_stat, _owner);

            // Only the three hit animations listed here are picked at random after each hit.
            AnimationName = new List<string>();
            AnimationName.Add("attack_3_hit_1");
            AnimationName.Add("attack_3_hit_2");
            AnimationName.Add("attack_3_hit_3");
        }

        public void OnEndAnimation()
        {
			// Only the first call of a cast chooses a target; later calls keep hitting the same
			// one until OnEndSkill clears it.
			if (mTarget == null)
			{
				var target = new List<CharacterLogic>();
				// A NumTarget of -2 skips both friend and enemy candidates, so only the self flag
				// can add a target.
				if ((mStat.TargetSide & eTargetSide.ETS_FRIEND) != 0 && mStat.NumTarget != -2)
				{
					foreach (var hero in HeroesManager.instance.Heroes)
					{
						target.Add(hero.Value);
					}
				}
				if ((mStat.TargetSide & eTargetSide.ETS_ENEMY) != 0 && mStat.NumTarget != -2)
				{
					// -1 adds every current enemy, and 1 adds only the owner's attack target; any
					// other count adds no enemy.
					if (mStat.NumTarget == -1)
					{
						foreach (var enemy in WavesManager.instance.mEnemies)
						{
							target.Add(enemy);
						}
					}
					else if (mStat.NumTarget == 1 && mOwner.AttackTarget != null)
					{
						target.Add(mOwner.AttackTarget);
					}
				}
				if ((mStat.TargetSide & eTargetSide.ETS_ITSELF) != 0)
				{
					target.Add(mOwner);
				}

				if (target.Count > 0)
				{
					// The first candidate wins, so friends are picked before enemies and enemies
					// before the owner.
					mTarget = target[0];

					Vector3 newPostition = mTarget.mStandPos;
					// Puts the owner's center half its own collider width left of the target
					// collider's left edge; with a target edge at 4 and owner width 1, x becomes
					// 3.5.
					newPostition.x = mTarget.mBoxCollider.bounds.min.x - mOwner.mBoxCollider.bounds.size.x / 2;
					newPostition.y = mTarget.transform.position.y - 0.05f;

					mOwner.transform.position = newPostition;
				}
			}

            if (mTarget != null)
            {
				BigInteger _dmg = new BigInteger(mOwner.CurrentDamage);
				// For example, a current damage of 200 and a stat Damage of 150 gives 200 × 150 /
				// 100 = 300; the sign of the stat is ignored.
				_dmg = _dmg * BigInteger.Abs(mStat.Damage) / 100;
				Damage _damage = new Damage(_dmg, Damage.eDamageType.EDT_Normal, mOwner.CharacterInfo.CharacterElement, true, true);
                mTarget.ApplyDamage(_damage);
                HitCounter++;
            }
			// Random.Range with ints excludes the upper bound, so the index is 0, 1 or 2; the
			// animation plays even when no target was found.
			mOwner.mCharacterGraphic.PlayAnimation(AnimationName[Random.Range(0, AnimationName.Count)]);
        }

        public override void OnEndSkill()
        {
            base.OnEndSkill();

            // Resetting here means the next cast picks a fresh target and starts counting hits
            // from zero.
            HitCounter = 0;
			mTarget = null;

			mOwner.transform.position = mOwner.mStandPos;
        }
    }
}
