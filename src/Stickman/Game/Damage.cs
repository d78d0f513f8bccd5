/*
 * Carries one hit's payload from attacker to target: a base amount, type, element, crit flag,
 * skill flag, splash share and an optional effect list. GetValue turns the stored base amount into
 * the final number. It scales by DamagePercent and, only for crits, by CritDamPercent. The setters
 * let callers change those factors before the value is read.
 */
using System.Collections.Generic;
using UnityEngine;
using AFramework;

namespace Stickman.Game
{
    public class Damage
    {
        public enum eDamageType
        {
            EDT_Normal = 0,
            EDT_Heal,
            EDT_Count
        }

        protected eDamageType mDamageType;
        protected eCharacterElement mDamageElement;
        /// <summary>
        /// Multiplier applied to mDamageValue in GetValue. It starts at 1, so an unadjusted damage
        /// passes through unchanged.
        /// </summary>
        protected float mDamagePercent = 1f;
        protected BigInteger mDamageValue;
        protected bool mIsCrit;
        /// <summary>
        /// Used only when mIsCrit is set. With the default of 1, a crit whose multiplier was never
        /// set deals normal damage.
        /// </summary>
        protected float mCritDamPercent = 1f;
        public GameObject mOnHitEffectPrefab;

        protected List<SkillEffectStat> mEffects;

        public Damage(BigInteger _damage, eDamageType _type, eCharacterElement _element, bool _isCrit = false, bool _isSkillDmg = false)
        {
            mDamageValue = _damage;
            mDamageType = _type;
            mDamageElement = _element;
            mIsCrit = _isCrit;
            IsSkillDamage = _isSkillDmg;
            SplashDamage = 0f;
        }

        public eDamageType DamageType
        {
            get { return mDamageType; }
            set { mDamageType = value; }
        }

        public eCharacterElement DamageElement
        {
            get { return mDamageElement; }
        }

        public BigInteger DamageValue
        {
            get { return mDamageValue; }
            set { mDamageValue = value; }
        }

        public float DamagePercent
        {
            get { return mDamagePercent; }
            set { mDamagePercent = value; }
        }

        public bool IsCrit
        {
            get { return mIsCrit; }
        }

        public float CritDamPercent
        {
            get { return mCritDamPercent; }
            set { mCritDamPercent = value; }
        }

        public bool IsSkillDamage { get; set; }

        public float SplashDamage { get; set; }
        public List<SkillEffectStat> Effects
        {
            get { return mEffects; }
            set { mEffects = value; }
        }

        /// <summary>
        /// Example: base 1000 with percent 1.5 gives 1500, and a crit with CritDamPercent 2 turns
        /// that into 3000. Without a crit the result stays 1500.
        /// </summary>
        public BigInteger GetValue()
        {
            var value = mDamageValue * mDamagePercent;

            if (mIsCrit)
            {
                value *= mCritDamPercent;
            }

            return value;
        }
    }

}
