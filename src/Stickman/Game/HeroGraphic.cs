/*
 * Drives a hero's sprite animation and movement in response to its logic component. NormalAttack
 * either plays the crit clip, restarts an attack clip, or speeds up the clip already running.
 * Animation callbacks then set or clear mCanSkipAni and mContinueAttack. These decide whether the
 * next tap may cut in, and whether a melee hero dashes to its target or returns to its stand
 * position. Death and rebirth shift the transform along z and back.
 */
using DG.Tweening;
using UnityEngine;

namespace Stickman.Game
{
    public class HeroGraphic : CharacterGraphic
    {
        /// <summary>
        /// Set by an animation event while an attack or crit clip plays, and cleared when an attack
        /// clip starts. A tap can restart the attack only after that event has fired.
        /// </summary>
        private bool mCanSkipAni;
        /// <summary>
        /// Set by each NormalAttack that doesn't take the crit path, and consumed by the next
        /// OnAnimationComplete. That call then skips the walk back and keeps the faster animator
        /// speed.
        /// </summary>
        private bool mContinueAttack;
        private GameObject LeaderAuras;
        private const int TrailSpawnRate = 2;
        private int mTrailCount = TrailSpawnRate;

        public void SetLeader(bool isLeader)
        {
            if (LeaderAuras != null)
            {
                LeaderAuras.SetActive(isLeader);
            }
        }

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(mCharacterInfo.AuraPath))
            {
                LeaderAuras = Object.Instantiate(ResourceManager.Load<GameObject>(mCharacterInfo.AuraPath));
                LeaderAuras.transform.SetParent(transform, false);
                LeaderAuras.transform.localPosition = new Vector3(0, 0, 0.1f);
            }

            SetLeader((mCharacterLogic as Stickman.Game.HeroLogic).IsLeader());

        }

        public override void NormalAttack(bool isCrit = false)
        {
            // Only non-leader heroes use the crit clip. The leader's crits fall through to the
            // normal attack path.
            if (isCrit && !(mCharacterLogic as Stickman.Game.HeroLogic).IsLeader() && CritAttackAnim != null)
            {
                mAnimator.Play(Animator.StringToHash(CritAttackAnim.name));
                return;
            }

            mContinueAttack = true;
            if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName(IdleAnim.name) || mCanSkipAni)
            {
                mAnimator.Play(Animator.StringToHash(AttackAnim[mAttackCounter].name), -1, 0);
            }
            else
            {
                // When the current clip can't be cut, it plays three times faster so the queued
                // attack follows sooner. OnAnimationComplete restores speed 1 once no attack is
                // queued.
                mAnimator.speed = 3;
            }
        }

        public override void OnDead()
        {
            transform.DOKill();
            // The hero is pushed 10000 units along z; OnReborn sets z back to 0.
            transform.localPosition += new Vector3(0, 0, 10000);
            base.OnDead();
        }

        public override void OnReborn()
        {
            Vector3 position = transform.localPosition;
            position.z = 0;
            transform.localPosition = position;
            base.OnReborn();
        }


        protected override void OnAnimationComplete(string animationName)
        {
            if (!mCharacterInfo.RangeAttack)
            {
                if (mCharacterLogic.CurrentSkill == null && !mContinueAttack)
                {
                    mCharacterLogic.transform.DOMove(mCharacterLogic.mStandPos, .1f);
                }
            }

            if (mContinueAttack)
            {
                mContinueAttack = false;
            }
            else
            {
                mAnimator.speed = 1;
            }
            base.OnAnimationComplete(animationName);
        }

        protected override void OnAnimationStart(string animationName)
        {
            base.OnAnimationStart(animationName);
            if (System.Array.FindIndex(AttackAnim, w => w.name.Equals(animationName)) >= 0)
            {
                if (!mCharacterInfo.RangeAttack)
                {
                    if (mCharacterLogic.AttackTarget != null)
                    {
                        if ((mCharacterLogic.CharacterStat as HeroStat).IsLeader || mCharacterLogic.CurrentSkill != null)
                        {
                            var position = mCharacterLogic.AttackTarget.mStandPos;
                            // Places this hero just left of the target: at the target collider's
                            // left edge minus half of this hero's collider width. On z it sits
                            // 0.05 below the target.
                            position.x = mCharacterLogic.AttackTarget.mBoxCollider.bounds.min.x - mCharacterLogic.mBoxCollider.bounds.size.x / 2;
                            position.z = mCharacterLogic.AttackTarget.transform.position.z - 0.05f;
                            mCharacterLogic.transform.DOMove(position, .1f).OnUpdate(SpawnMoveTrail);
                        }
                    }
                }

                mCanSkipAni = false;
            }
        }

        protected override void OnAnimationEvent(string eventName)
        {
            base.OnAnimationEvent(eventName);
            if (System.Array.FindIndex(AttackAnim, w => mAnimator.GetCurrentAnimatorStateInfo(0).IsName(w.name)) >= 0 ||
                (CritAttackAnim != null && mAnimator.GetCurrentAnimatorStateInfo(0).IsName(CritAttackAnim.name)))
            {
                mCanSkipAni = true;
            }
        }

        /// <summary>
        /// With TrailSpawnRate 2, the counter runs 2→1→0 over two tween updates, and the third
        /// update spawns a ghost and resets the counter. The result is one ghost every third
        /// update.
        /// </summary>
        private void SpawnMoveTrail()
        {
            if (mTrailCount > 0)
            {
                mTrailCount--;
                return;
            }

            mTrailCount = TrailSpawnRate;

            GhostEffect.SpawnEffect(mRenderer.sprite, transform.position + new Vector3(0, 0, 0.1f));
        }
    }
}
