/*
 * Runs a character skill from a SkillStat. Init binds the stat and the owner. CastSkill shows the
 * start effects, starts the duration and cooldown timers, plays the sound and notifies the owner,
 * and Update counts both timers down. Each OnEventApplySkill call is one hit: it shows that hit's
 * effect and starts CRDealDame on the owner. After a delay, CRDealDame gathers targets from
 * TargetSide and NumTarget, then either hands one damage packet to a spawned bullet or applies it
 * to each target, and finally applies any ally damage or effects. OnEndSkill destroys the effect
 * objects listed in mSkillFXGameObject.
 */
using AFramework;
using Stickman;
using Stickman.Config;
using Stickman.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Stickman.Game
{
	public class Skill
	{
		/// <summary>
		/// This event is static, so it fires on every hit of every skill instance.
		/// </summary>
		public static event AFramework.CustomDelegate.void_None EventOnPlaySkill;

		/// <summary>
		/// The values are bit flags that can be combined; for example, 3 means friend and enemy.
		/// </summary>
		public enum eTargetSide
		{
			ETS_FRIEND = 1 << 0,
			ETS_ENEMY = 1 << 1,
			ETS_ITSELF = 1 << 2
		}

		protected SkillStat		mStat;
		protected CharacterLogic	mOwner;

		protected float mDurationTimer;
		protected float mCooldownTimer;

		/// <summary>
		/// Selects which OnHitFxInfo entry the next hit shows, counting from zero after each cast.
		/// </summary>
		private int HitCounter = 0;

		public List<GameObject> mSkillFXGameObject = new List<GameObject>();

		public SkillStat Stat
		{
			get { return mStat; }
		}
		public float GetFullCooldownTime()
		{
			return mStat.Cooldown;
		}
		public float CooldownTimer
		{
			get { return mCooldownTimer; }
			set { mCooldownTimer = value; }
		}

		public void ResetCooldown()
		{
			CooldownTimer = 0f;
		}

		public virtual void Init(SkillStat _stat, CharacterLogic _owner)
		{
			mStat		= _stat;
			mOwner		= _owner;
		}

		public virtual void Update(float dt)
		{
			// A timer stops once it reaches zero or below and may end slightly negative, for
			// example 0.05 − 0.1 = −0.05. A value at or below zero means the time has elapsed.
			if (mDurationTimer > 0)
			{
				mDurationTimer -= dt;
			}

			if (mCooldownTimer > 0)
			{
				mCooldownTimer -= dt;
			}
		}

		public virtual void CastSkill()
		{
			HitCounter = 0;
			if (Stat.OnStartFxInfo != null)
            {
                for (int i = 0; i < Stat.OnStartFxInfo.Count; i++)
                {
					mOwner.AddEffectPrefab(Stat.OnStartFxInfo[i]);
				}
			}
			
			mDurationTimer	=  mStat.Duration;
			// Cooldown is counted from the moment of the cast, not from the end of the duration.
			mCooldownTimer	= mStat.Cooldown;
			if(mStat.SkillSFX != null && mStat.SkillSFX != string.Empty)
				SoundManager.instance.PlaySFX (mStat.SkillSFX);
			mOwner.OnCastSkill(this);
		}

		public virtual void OnEndSkill()
		{
			// The null check skips entries whose objects were already destroyed elsewhere.
			foreach (var item in mSkillFXGameObject)
			{
				if (item != null)
					GameObject.Destroy(item);
			}
			mSkillFXGameObject.Clear();
		}

		IEnumerator CRDealDame()
		{
			yield return new WaitForSeconds(mStat.DelayAfterHitEvent);

			List<CharacterLogic>	targets = new List<CharacterLogic>();
			// NumTarget −2 excludes friends and enemies, but the self flag below still adds the
			// owner.
			if ((mStat.TargetSide & eTargetSide.ETS_FRIEND) != 0 && mStat.NumTarget != -2)
			{
				foreach (var hero in HeroesManager.instance.Heroes)
				{
					targets.Add(hero.Value);
				}
			}

			if ((mStat.TargetSide & eTargetSide.ETS_ENEMY) != 0 && mStat.NumTarget != -2)
			{
				// For enemies, −1 takes every current wave enemy and 1 takes only the owner's
				// attack target. Any other value adds no enemies.
				if (mStat.NumTarget == -1)
				{
					foreach (var enemy in WavesManager.instance.mEnemies)
					{
						targets.Add(enemy);
					}
				}
				else if (mStat.NumTarget == 1)
				{
					if (mOwner.AttackTarget != null)
						targets.Add(mOwner.AttackTarget);
				}
			}

			if ((mStat.TargetSide & eTargetSide.ETS_ITSELF) != 0)
			{
				targets.Add(mOwner);
			}

			bool haveBullet = string.IsNullOrEmpty(mStat.BulletPrefabPath) == false;
			{
				Damage damage = mOwner.GetNormalDamage(mOwner.CurrentDamage, mOwner.GenerateCrit());
				// The magnitude of Stat.Damage scales the owner's normal hit as a percentage, and
				// its sign only chooses heal or normal damage on the next line.
				damage.DamageValue = damage.DamageValue * (BigInteger.Abs(mStat.Damage) / (BigInteger)100f);
				damage.DamageType = (mStat.Damage < 0) ? Damage.eDamageType.EDT_Heal : Damage.eDamageType.EDT_Normal;
				damage.Effects = mStat.SkillEffects;
				damage.IsSkillDamage = true;
				if (mOwner.OnBuffSkillDamAttackEvent != null)
				{
					float mulDamage = 1;
					// Buff handlers adjust the multiplier by reference, starting from 1.
					mOwner.OnBuffSkillDamAttackEvent(ref mulDamage);
					damage.DamageValue *= (BigInteger)mulDamage;
				}

				if (haveBullet)
				{
					string path = mStat.BulletPrefabPath;
                    if(mOwner is HeroLogic)
                    {
						// Bullet paths for heroes are relative to AssetHeroPath; other owners use
						// the path as given.
						path = GameDefaultConfig.AssetHeroPath + mStat.BulletPrefabPath;
					}
					Vector3 bulletSpawnPos = Vector3.zero;
					if(mStat.BulletSpawnPosEx != null)
					{
						bulletSpawnPos = new Vector3(mStat.BulletSpawnPosEx.X, mStat.BulletSpawnPosEx.Y, mStat.BulletSpawnPosEx.Z);
					}
					Bullet bullet = GameObject.Instantiate(ResourceManager.Load<GameObject>(path), mOwner.transform.position + bulletSpawnPos, Quaternion.identity).GetComponent<Bullet>();
					// With no gathered targets, the bullet is given a zero position and the
					// TargetSide flags instead of a target list.
					if (targets.Count > 0)
						bullet.Init(damage, targets);
					else
						bullet.Init(damage, Vector3.zero,mStat.TargetSide);
				}
				else
				{
					foreach (CharacterLogic target in targets)
					{
						// Every target receives the same Damage object.
						target.ApplyDamage(damage);
					}
				}
			}

			// Ally damage is a flat AlliesDamage value, not a percentage, and it always reaches
			// every hero whatever TargetSide says. A negative value heals.
			if (mStat.AlliesSkillEffects != null || mStat.AlliesDamage != 0)
			{
				List<CharacterLogic>	allies = new List<CharacterLogic>();
				{
					foreach (var hero in HeroesManager.instance.Heroes)
					{
						allies.Add(hero.Value);
					}
				}

				Damage.eDamageType dmgType = Damage.eDamageType.EDT_Normal;
				if (mStat.AlliesDamage < 0)
				{
					dmgType = Damage.eDamageType.EDT_Heal;
				}
				Damage damage = new Damage(mStat.AlliesDamage, dmgType, mOwner.CharacterInfo.CharacterElement);
				damage.Effects = mStat.AlliesSkillEffects;
				foreach (CharacterLogic target in allies)
				{
					target.ApplyDamage(damage);
				}
			}
		}

		public virtual void OnEventApplySkill()
		{
			// Hits beyond the length of OnHitFxInfo show no effect but still deal damage. With two
			// entries, the third hit finds HitCounter 2 and only deals damage.
			if (mStat.OnHitFxInfo != null && mStat.OnHitFxInfo.Count > HitCounter)
            {
				mOwner.AddEffectPrefab(mStat.OnHitFxInfo[HitCounter]);
			}
			HitCounter++;
			// The coroutine runs on the owner because Skill is not a MonoBehaviour, so it stops if
			// the owner's object is disabled or destroyed.
			mOwner.StartCoroutine(CRDealDame());
			if (EventOnPlaySkill != null)
			{
				EventOnPlaySkill();
			}
		}


	}
}
