/*
 * Turns a skill stat into effect components attached to the owner while the skill is active. Init
 * stores the stat and owner and, for an evolution-based skill, recomputes the first effect's
 * damage from the owner's evolution level. ActiveSkill adds one component per listed effect,
 * resolved by class name, and records a disable time when an effect has a duration. DeActiveSkill
 * removes those components and marks the skill inactive again.
 */
using AFramework;
using Stickman.Game.Interface;
using Stickman.Game.SkillEffect;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stickman.Game
{
    public class PassiveSkill
    {
        protected SkillStat mStat;
        protected CharacterLogic mOwner;

        /// <summary>
        /// Guards against adding the effects twice and against removing effects that were never
        /// added.
        /// </summary>
        private bool mIsActive;
        /// <summary>
        /// After ActiveSkill this holds an absolute Time.time at which the timed effect ends, or 0
        /// if no effect has a duration.
        /// </summary>
        private float mDisableTime;
        private float mDuration;
        bool EvolutionBaseSkill;

        public SkillStat Stat
        {
            get { return mStat; }
        }

        public virtual void Init(SkillStat _stat, CharacterLogic _owner, bool isEvolSkill = false)
        {
            mStat = _stat;
            mOwner = _owner;
            EvolutionBaseSkill = isEvolSkill;
            RefreshSkillStat();          
        }

        public void RefreshSkillStat()
        {
            if (EvolutionBaseSkill)
            {
                // With evolution level 2 and a stat Damage of 10, the first effect's damage
                // becomes 3 × 10 = 30; this overwrites the shared stat's effect entry.
                mStat.SkillEffects[0].Damage = (mOwner.CharacterStat.EvolutionLevel+1) * Mathf.RoundToInt(mStat.Damage.ToFloat());
            }
        }

        public void ActiveSkill()
        {
            // Repeated activation does nothing, and an owner below the unlock level gets no
            // effects.
            if (mIsActive || mOwner.CharacterStat.Level < mStat.LevelUnlock)
            {
                return;
            }
            mIsActive = true;

            foreach (var _effect in mStat.SkillEffects)
            {
                // The effect's ClassName is looked up inside the Stickman.Game.SkillEffect
                // namespace and added as a component on the owner.
                ISkillEffect _skillEffect = mOwner.gameObject.AddComponent(Type.GetType("Stickman.Game.SkillEffect." + _effect.ClassName)) as ISkillEffect;
                _skillEffect.Init(mOwner, _effect);
                mEffects.Add(_skillEffect);

                if (_skillEffect.Stats.Duration > 0)
                {
                    // When several effects have a duration, the last one in the list sets both
                    // values.
                    mDisableTime = _skillEffect.Stats.Duration;
                    mDuration = mDisableTime;
                }   
            }
            if (mDisableTime > 0)
            {
                // Turns the relative duration into an end time; a 5-second effect started at time
                // 100 gives 105.
                mDisableTime += Time.time;
            }
        }

        public void DeActiveSkill()
        {
            if (!mIsActive)
                return;

            // Each effect is taken out of the list before its Remove runs, so the loop ends once
            // the list is empty.
            while (mEffects.Count > 0){
                ISkillEffect _effect = mEffects[0];
                mEffects.Remove(_effect);
                _effect.Remove();
            }

            mEffects.Clear();

            mIsActive = false;
        }

        public float GetDisableTime()
        {
            return mDisableTime;
        }

        public float GetDuration()
        {
            return mDuration;
        }

        List<ISkillEffect> mEffects = new List<ISkillEffect>();
    }
}
