/*
 * A projectile gets its damage and aim from one of the Init overloads: a single target, a target
 * list, or a point with a side mask. Start must find the aim point already set, so Init has to run
 * first. Start then tweens the bullet with DOTween to that point, raised by a random 1 to 2 units,
 * along a straight line or a randomized arc. On arrival, OnReachTarget calls DealDamage, which
 * applies damage now or after DelayTime and hides the on-hit objects. If a Spine animation is
 * assigned, DealDamage shows it and destroys the bullet when it completes.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using Spine.Unity;
using FyberPlugin;
using Stickman.Manager;

namespace Stickman.Game
{
	public class Bullet : MonoBehaviour
	{
		/// <summary>
		/// A null list switches ApplyDamage to side-based targeting through mTargetSide.
		/// </summary>
		private List<CharacterLogic> mTargets;
		protected Vector3 mTargetPos;
		private Damage mDamage;
		private Skill.eTargetSide mTargetSide;
		
		public SkeletonAnimation mSkeletonAnimation;
		
		protected float mDuration = 0.2f;
		public bool mIsStraightTrajectory = false;
		public bool mIsArrow = false; 
		public GameObject[] mDisableOnHitObjects;
		public float DelayTime = 0.0f;

		/// <summary>
		/// The aim point is the target's position at this call, so later movement of the target is
		/// not followed.
		/// </summary>
		public void Init(Damage _dmg, CharacterLogic _target)
		{
			mDamage = _dmg;
			mTargets = new List<CharacterLogic>();
			mTargets.Add(_target);

			if(mTargets != null && mTargets.Count > 0)
			{
				mTargetPos = mTargets[0].transform.position;
			}
		}

		/// <summary>
		/// The list is stored as given, not copied. An empty list keeps the earlier mTargetPos and
		/// damages nobody.
		/// </summary>
		public void Init(Damage _dmg, List<CharacterLogic> _targets)
		{
			mDamage = _dmg;
			mTargets = _targets;
			
			if(mTargets != null && mTargets.Count > 0)
			{
				mTargetPos = mTargets[0].transform.position;
			}
		}
		
		/// <summary>
		/// Leaves mTargets null, so on hit all heroes and/or all current enemies selected by
		/// _targetSide take damage.
		/// </summary>
		public void Init(Damage _dmg, Vector3 _targetPos, Skill.eTargetSide _targetSide)
		{
			mDamage = _dmg;
			mTargetPos = _targetPos;
			mTargetSide = _targetSide;
		}

		private void Start()
		{
			var from = transform.position;
			var to =  mTargetPos + new Vector3(0.0f, Random.Range(1.0f,2.0f), -0.1f);
			
			if(mIsStraightTrajectory)
			{
				var paths = new Vector3[2] { from, to };
				
				transform.DOPath(paths, mDuration, PathType.Linear, PathMode.Full3D).OnComplete(OnReachTarget);
			}
			else
			{
				// Example: from (0,0,0) to (4,1,0) gives the midpoint (2,0.5,0), plus x in
				// [-0.5,1] and y in [2.5,3.5], such as (2.3,3.5,0), so the arc peaks above both
				// ends.
				var control = (from + to) / 2.0f + new Vector3(Random.Range(-0.5f, 1.0f), Random.Range(2.5f, 3.5f), 0.0f);

				var paths = new Vector3[3] { from, control, to};
				
				transform.DOPath(paths, mDuration, PathType.CatmullRom, PathMode.Full3D).OnComplete(OnReachTarget);
			}
			
			if(mIsArrow)
			{
				// Vector3 is a struct and the path arrays already hold copies, so flattening z
				// here only affects the angle.
				to.z = from.z;
			
				// cosB is dx over distance and Acos gives 0 to 180 degrees, so the sign comes from
				// whether the target is lower. From (0,0) to (3,-4): cosB 0.6, about 53.13
				// degrees, rotated by -53.13.
				float cosB = Vector3.Dot(to - from, new Vector3(1.0f, 0.0f, 0.0f)) / Vector3.Distance(to, from);
				
				float direction = 1.0f;
				
				if(from.y > to.y )
				{
					direction = -1.0f;
				}
				
				transform.Rotate(new Vector3(0.0f,0.0f,direction * Mathf.Acos(cosB) * Mathf.Rad2Deg)) ;		
			}
		}
		
		/// <summary>
		/// The plain bullet's end of flight. Subclasses fly and end themselves; here, with no
		/// delay and no Spine animation to remove it later, the bullet goes once it has hit.
		/// </summary>
		private void OnReachTarget()
		{
			DealDamage();
			if(DelayTime <= 0.0f && mSkeletonAnimation == null)
			{
				Destroy(gameObject);
			}
		}

		protected void DealDamage()
		{
			// With a delay the coroutine destroys the object itself when there is no Spine
			// animation; without a delay the caller ends the bullet.
			if(DelayTime > 0.0f)
			{
				StartCoroutine(CRApplyDamage(DelayTime));
			}	
			else
			{
				ApplyDamage();
			}
			
			foreach(GameObject go in mDisableOnHitObjects)
			{
				go.SetActive(false);
			}
			
			if(mSkeletonAnimation != null)
			{
				mSkeletonAnimation.gameObject.SetActive(true);
				mSkeletonAnimation.timeScale = 1.0f;
				// The handler destroys the whole bullet when any track entry completes.
				mSkeletonAnimation.state.Complete += (track_entry) =>	{	Destroy(this.gameObject); };
			}
		}

		private void ApplyDamage()
		{
			if(mTargets != null)
			{
				foreach(var target in mTargets)
				{
					if(target != null)
					{
						target.ApplyDamage(mDamage);
					}
				}
			}
			else
			{
				List<CharacterLogic> targets = new List<CharacterLogic>();
				
				// Both flags are tested on their own, so a mask with both bits damages heroes and
				// enemies alike.
				if((mTargetSide & Skill.eTargetSide.ETS_FRIEND) != 0)
				{
					foreach(var kvp in AFramework.Singleton<HeroesManager>.instance.Heroes)
					{
						targets.Add(kvp.Value);
					}
				}
				
				if((mTargetSide & Skill.eTargetSide.ETS_ENEMY) != 0)
				{
					foreach(var enemy in AFramework.Singleton<WavesManager>.instance.mEnemies)
					{
						targets.Add(enemy);
					}
				}
				
				foreach(var target in targets)
				{
					target.ApplyDamage(mDamage);
				}
			}
		}
		
		private System.Collections.IEnumerator CRApplyDamage(float delay)
		{
			// Unity stops the coroutine if the bullet is destroyed or deactivated during the wait,
			// and then no damage is applied.
			yield return new WaitForSeconds(delay);
			
			ApplyDamage();	
			
			if(mSkeletonAnimation == null)
			{
				Destroy(gameObject);
			}
		}
	}	
}
