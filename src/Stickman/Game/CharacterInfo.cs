/*
 * Serializable data describing a character: base stats, formula strings and a list of
 * per-evolution-level visuals and skills. CharacterGraphic indexes EvolutionLevelInfos by
 * evolution level to load that level's trail and on-hit prefabs.
 */
using UnityEngine;
using System.Collections.Generic;
using AFramework;

namespace Stickman.Game
{
	[System.Serializable]
	public class CharacterEvolutionLevelInfo
	{
		public string BulletPrefabPath;
		public JsonHelper.Vector3[] BulletSpawnPosEx;
		
		/// <summary>
		/// Null or empty entries are allowed and become null prefab slots at the same index.
		/// </summary>
		public string[] TrailAttackPrefabPath;
		public string[] OnHitFXPrefabPath;
		
		public SkillStat ActiveSkill;
		public List<SkillStat> PassiveSkills;
		
		public string NormalAttackHitEffectOnTarget = string.Empty;
		public string CritAttackHitEffectOnTarget = string.Empty;
		
		public string HeroGraphicPrefabPath;
		public string SkinName;
		
		public string IdleAnimation;
		
		public string MirrorHeroPrefabPath;
		public string SpineAssetDataPath;
		public string DefaultSkin;
	}
	
	[System.Serializable]
	public class CharacterInfo
	{
		public enum eHeroClass
		{
			EHC_ATTACK,
			EHC_DEFENSE,
			EHC_UTILITY,
			
			/// <summary>
			/// Counts the three classes above it.
			/// </summary>
			EHC_COUNT,
		}
	
		public int id;
		public bool RangeAttack;
		public string Name;
		public string PrefabPath = string.Empty;
		public float AttackSpeed = 4;
		public BigInteger Hp;
		public BigInteger Damage;
		public float CritDamage = 1;
		public float CritChange;
		public string AttackSFX = string.Empty;
		public bool Boss;
		
		public eHeroClass HeroClass;
		public eCharacterElement CharacterElement;
		public string UpgradeFormular;
		public string DamageFormular;
		public string HPFormular;
		
		public string HeroAvatarPath;
		
		public Damage.eDamageType DamageType;

		public long UnlockPrice;
		public int StartLevel;
		
		public string HeroDescription;
		
		public float DeadTime = 0.0f;
		
		public string AuraPath;
		
		/// <summary>
		/// Indexed by evolution level, where a level of 0 or below maps to entry 0.
		/// </summary>
		public List<CharacterEvolutionLevelInfo> EvolutionLevelInfos;
	}
}
