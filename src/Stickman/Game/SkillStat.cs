using AFramework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Stickman.Game
{
	[System.Serializable]
	public class EffectInfo
	{
		public string PrefabPath;
		public bool AddToObject;
		public List<float> Position;
		public List<float> Scale;
		/// <summary>
		/// -1 leaves the auto-destroy time unset.
		/// </summary>
		public float AutoDestroyTime = -1;
    }

    [System.Serializable]
	public class SkillStat
	{
		public string	ClassName;				// the class to instantiated, derived from Skill
		public string	Name;					// display name
		public string	AvatarPath;				// path of the avatar image
		public float	Cooldown;				// time between 2 activations
		public float	Duration;				// time of effect
		public int		LevelUnlock;
		public int		Drain;
		public int SkillLevel = 1;
		public Skill.eTargetSide	TargetSide;		// effect on which side
		/// <summary>
		/// Only -2, -1 and 1 have any effect in Skill; other values add no enemy targets.
		/// </summary>
		public int		NumTarget;				// number of target (-1 means all enemies, -2 means none)
		/// <summary>
		/// A value of 100 means 100% of the owner's current damage, and the sign picks heal or
		/// normal damage.
		/// </summary>
		public BigInteger		Damage;					// % of attack damage applied to targets, <0 heals the targets
		public int BaseDamage;
		public string SkillSFX = string.Empty;
		public float	DelayAfterHitEvent;   
		public string	AnimationName;			// to execute for active object
		public string	SkillEvent;				// to call back at the correct frame of the animation to apply attack on enemy/buff on character
		public string TrailEvent;
		public EffectInfo TrailFXInfo;
		public List<EffectInfo> OnStartFxInfo;	// the on screen effect to show when activate skill (e.g. fire word attack)
		public List<EffectInfo> OnHitFxInfo;	    // the effect to show on each hit
		public List<EffectInfo> OnTargetFxInfo;
		public List<SkillEffectStat> SkillEffects;		// list of attribute to perform
		/// <summary>
		/// Negative values heal the allies instead. Allies are processed when this is nonzero or
		/// AlliesSkillEffects is set.
		/// </summary>
		public int AlliesDamage;						// >0 damage for allies
		public List<SkillEffectStat> AlliesSkillEffects;// same SkillEffects for Allies

		public string BulletPrefabPath;			// path to the bullet prefab
		public int NumBullet;						// number of the bullet for each shoot
		/// <summary>
		/// An offset added to the owner's position. When null, the bullet spawns at the owner.
		/// </summary>
		public JsonHelper.Vector3 BulletSpawnPosEx;
		public int NumSpwan;						// number of spawned children object
	
		public string Description;
		public string Price;
		public string DamageFormular;
		public string PriceFormular;

		public Hashtable Extra;

	}
}
