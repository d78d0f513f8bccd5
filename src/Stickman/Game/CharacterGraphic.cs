/*
 * Drives a character's Animator and relays animation timing to the CharacterLogic on the parent
 * object. Start adds a start event and an end event to each controller clip, so OnAnimationStart
 * advances the attack combo and OnAnimationComplete ends the running skill or returns to idle.
 * Events placed inside clips reach OnAnimationEvent, which reports attack hits and skill or trail
 * moments. Init must run before these callbacks fire, because they read mCharacterLogic. Init also
 * loads trail and on-hit prefabs for the current evolution level.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FyberPlugin;
using Stickman.Config;

namespace Stickman.Game
{
	public class CharacterGraphic : MonoBehaviour
	{
		protected CharacterLogic mCharacterLogic;
		protected CharacterInfo mCharacterInfo;
		
		public AnimationClip[] AttackAnim;
		public AnimationClip IdleAnim;
		public AnimationClip CritAttackAnim;

		private GameObject[] mTrailPrefab;
		private GameObject[] mOnHitFxPrefab;
		
		protected Animator mAnimator;
		protected SpriteRenderer mRenderer;
		
		protected int mAttackCounter = 0;
		public int AttackCounter
		{
			get { return mAttackCounter; }
		}
		
		private float fSaveTimeScale = 1.0f;
		
		/// <summary>
		/// Static because clips are shared assets. Adding the events again for each spawned
		/// character would make every callback fire several times.
		/// </summary>
		private static List<AnimationClip> sAnimCache = new List<AnimationClip>();
		
		void Start()
		{
			mRenderer = GetComponent<SpriteRenderer>();
			mAnimator = GetComponent<Animator>();
			
			foreach(var anim in mAnimator.runtimeAnimatorController.animationClips)
			{
				if(sAnimCache.Contains(anim) == true) continue;
				
				sAnimCache.Add(anim);
				
				AnimationEvent evt_start = new AnimationEvent();
				
				evt_start.time = 0.0f;
				evt_start.functionName = "OnAnimationStart";
				evt_start.stringParameter = anim.name;
				
				AnimationEvent evt_end = new AnimationEvent();
				
				evt_end.time = anim.length;
				evt_end.functionName = "OnAnimationComplete";
				evt_end.stringParameter = anim.name;
				
				anim.AddEvent(evt_start);
				anim.AddEvent(evt_end);
			}
		}

		/// <summary>
		/// While a skill runs, the end of any clip ends the skill, the idle clip included.
		/// </summary>
		protected virtual void OnAnimationComplete(string animationName)
		{
			if(mCharacterLogic.CurrentSkill != null)
			{
				mCharacterLogic.EndSkill();			
			}
			else if(animationName != IdleAnim.name)
			{
				mAnimator.Play(Animator.StringToHash(IdleAnim.name));
			}
		}
		
		protected virtual void OnAnimationStart(string animationName)
		{
			if(Array.FindIndex(AttackAnim, w=>w.name.Equals(animationName)) >= 0)
			{
				// With 3 attack clips the counter goes 0, 1, 2, 0. NormalAttack plays
				// AttackAnim[mAttackCounter], so each attack start selects the next clip.
				mAttackCounter = (mAttackCounter+1) % AttackAnim.Length;
			}
		}

		protected virtual void OnAnimationEvent(string eventName)
		{
			// This tests the current layer-0 state, not eventName, so any event fired during an
			// attack or crit clip counts as the normal-attack hit.
			if(Array.FindIndex(AttackAnim, w=>mAnimator.GetCurrentAnimatorStateInfo(0).IsName(w.name)) >= 0
				|| (CritAttackAnim != null && mAnimator.GetCurrentAnimatorStateInfo(0).IsName(CritAttackAnim.name)))
			{
				mCharacterLogic.OnDoneNormalAttackAni();
			}
			
			// The skill event is checked before the trail event, so when both names match only the
			// skill is applied.
			if(mCharacterLogic.CurrentSkill != null && eventName == mCharacterLogic.CurrentSkill.Stat.SkillEvent)
			{
				mCharacterLogic.EventApplySkill();
			}
			else if(mCharacterLogic.CurrentSkill != null && eventName == mCharacterLogic.CurrentSkill.Stat.TrailEvent)
			{
				mCharacterLogic.AddEffectPrefab(mCharacterLogic.CurrentSkill.Stat.TrailFXInfo);
			}
		}
		
		public virtual void Init()
		{
			mCharacterLogic = transform.parent.GetComponent<CharacterLogic>();
			
			mCharacterInfo = mCharacterLogic.CharacterInfo;
			
			if(mCharacterInfo.EvolutionLevelInfos != null
				&& mCharacterInfo.EvolutionLevelInfos.Count > 0)
			{
				// A level of 0 or below uses entry 0, and a positive level indexes directly, so
				// the list needs an entry for every reachable level.
				string[] paths = mCharacterInfo.EvolutionLevelInfos[(mCharacterLogic.CharacterStat.EvolutionLevel > 0) ? mCharacterLogic.CharacterStat.EvolutionLevel : 0].TrailAttackPrefabPath;

				if(paths != null)
				{
					mTrailPrefab = new GameObject[paths.Length];
					
					for(int i = 0; i < mTrailPrefab.Length; ++i)
					{						
						// Empty paths keep a null slot, so prefab indices stay aligned with the
						// path list.
						if(string.IsNullOrEmpty(paths[i]))
						{
							mTrailPrefab[i] = null;	
						}	
						else
						{
							mTrailPrefab[i] = ResourceManager.Load<GameObject>(GameDefaultConfig.AssetBundles_Prefix + paths[i]);
						}
					}
				}
				
				string[] fx_paths = mCharacterInfo.EvolutionLevelInfos[(mCharacterLogic.CharacterStat.EvolutionLevel > 0) ? mCharacterLogic.CharacterStat.EvolutionLevel : 0].OnHitFXPrefabPath;

				if(fx_paths != null)
				{
					mOnHitFxPrefab = new GameObject[fx_paths.Length];
					
					for(int i = 0; i < mOnHitFxPrefab.Length; ++i)
					{						
						if(string.IsNullOrEmpty(fx_paths[i]))
						{
							mOnHitFxPrefab[i] = null;	
						}	
						else
						{
							mOnHitFxPrefab[i] = ResourceManager.Load<GameObject>(GameDefaultConfig.AssetBundles_Prefix + fx_paths[i]);
						}
					}
				}
			}
		}
		
		public virtual void NormalAttack(bool isCrit = false)
		{
			// This base version picks the clip by the combo counter and does not read isCrit.
			mAnimator.Play(Animator.StringToHash(AttackAnim[mAttackCounter].name));
		}
		
		public void SetTintColor(Color color)
		{
			mRenderer.color = color;
		}
		
		public void PlaySkill(SkillStat _stat)
		{
			if(mAnimator != null)
			{
				// Resets speed so the skill clip plays at normal rate whatever speed was set
				// before.
				mAnimator.speed = 1.0f;
				mAnimator.Play(Animator.StringToHash(_stat.AnimationName));
			}
			else
			{
				Debug.LogError("CharacterGraphic::PlaySkill");
			}
		}
		
		public void PlayAnimation(string _ani)
		{
			if(mAnimator != null)
			{
				mAnimator.speed = 1.0f;
				mAnimator.Play(Animator.StringToHash(_ani));
			}
		}

		public void Pause()
		{
		}
		
		public void Unpause()
		{
		}
		
		public virtual void OnDead(){}
		public virtual void OnHit(){}
		public virtual void OnReborn(){}
		public GameObject GetShadowObj() { return mCharacterLogic.ShadowObj; }
	}
}
