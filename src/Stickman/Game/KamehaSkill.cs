using UnityEngine;
using AFramework;
using DG.Tweening;
using Stickman.Game.Interface;
using Stickman.Config;
using Stickman.Manager;

namespace Stickman.Game
{
    /// <summary>
    /// Beam skill: the owner moves to the target's row, fires a Kameha, and the skill ends when the
    /// beam reports a hit.
    /// </summary>
    public class KamehaSkill : Skill
    {
        public bool CanEnd;

        private CharacterLogic mTarget;
        private Vector3 mTargetPosition;
      
        public override void CastSkill()
        {
            base.CastSkill();
            CanEnd = false;           
            mTarget = WavesManager.instance.GetTarget();
            // Without a target no move is made and mTarget stays null, so the hit later does no
            // damage but still ends the skill.
            if (mTarget == null)
            {
                return;
            }
            mTargetPosition = mTarget.transform.position;
            var pos = mOwner.mStandPos;
            pos.y = mTargetPosition.y;
            pos.z = mTargetPosition.z - 0.01f;
            // stop last move action
            DOTween.Kill(mOwner.transform);
            mOwner.transform.DOMove(pos, 0.1f);
        }

        public override void OnEventApplySkill()
        {
            string skillPath = mStat.BulletPrefabPath;
            if (mOwner is HeroLogic)
            {
                skillPath = GameDefaultConfig.AssetBundles_Prefix + mStat.BulletPrefabPath;
            }
            var bullet = Object.Instantiate(ResourceManager.Load<GameObject>(skillPath)).GetComponent<Kameha>();
            Vector3 spawnPos = Vector3.zero;
            Vector3 targetPosition = mTargetPosition;
            if (mStat.BulletSpawnPosEx != null)
            {
                spawnPos = new Vector3(mStat.BulletSpawnPosEx.X, mStat.BulletSpawnPosEx.Y, mStat.BulletSpawnPosEx.Z);
                // The beam aims at the same height offset it spawns at, so it stays level; the
                // offset is added to a copy, so a cast that keeps the old target adds it once.
                targetPosition.y += mStat.BulletSpawnPosEx.Y;
            }
            bullet.transform.position = mOwner.transform.position + spawnPos;
            bullet.Init(this, targetPosition);
        }

        public void OnHitTarget()
        {
            if (mTarget != null)
            {
                Damage _damage = mOwner.GetNormalDamage(mOwner.CurrentDamage, mOwner.GenerateCrit());
                // Damage is a percent, fraction kept: 50 gives 0.5 times and 150 gives 1.5 times.
                _damage.DamageValue *= BigInteger.Abs(mStat.Damage) / 100;
                _damage.DamageType = Damage.eDamageType.EDT_Normal;
                _damage.Effects = mStat.SkillEffects;
                _damage.IsSkillDamage = true;
                if (mOwner.OnBuffSkillDamAttackEvent != null)
                {
                    var bonus = 1f;
                    mOwner.OnBuffSkillDamAttackEvent(ref bonus);

                    // The float bonus keeps its fraction; 1.5 gives 1.5 times.
                    _damage.DamageValue *= (BigInteger)bonus;
                }
                mTarget.ApplyDamage(_damage);
            }
            mTarget = null;
            mOwner.transform.position = mOwner.mStandPos;
            CanEnd = true;
            mOwner.EndSkill();
        }
    }
}
