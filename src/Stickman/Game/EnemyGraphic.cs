/*
 * Drives an enemy's visual reactions to hits and death, playing clips on the animator and handing
 * control back to the enemy's logic component, which is cast to EnemyLogic throughout. OnDead
 * takes one of three paths. A non-boss with a death clip that has finished appearing plays the
 * clip, sets the logic's die-effect flag and white tint, fades that tint out and destroys itself
 * after the clip; before that it is destroyed at once. A boss sets the flag and gets a BossDieFX
 * component. Any other enemy pauses and reports its death immediately.
 */
using UnityEngine;
using AFramework.Atlas;
using System.Collections;
using DG.Tweening;

namespace Stickman.Game
{
    public class EnemyGraphic : CharacterGraphic
    {
        public AnimationClip DeadAnim;
        public AnimationClip HitAnim;

        public override void OnHit()
        {
            base.OnHit();
            // The hit clip is skipped once the death effect has started, so a late hit cannot cut
            // into the death clip.
            if (!(mCharacterLogic as EnemyLogic).mOnDieFX && HitAnim != null)
            {
                mAnimator.Play(Animator.StringToHash(HitAnim.name));
            }
        }

        public override void OnDead()
        {
            base.OnDead();             
            if (DeadAnim != null && !mCharacterInfo.Boss)
            {
                if (mCharacterLogic.InInited)
                {
                    mAnimator.Play(Animator.StringToHash(DeadAnim.name), -1, 0f);
                    (mCharacterLogic as EnemyLogic).mOnDieFX = true;
                    (mCharacterLogic as EnemyLogic).mDiedColor = Color.white;
                    StartCoroutine(CREnemyDieFX());
                    // The object is removed at the clip's average length plus 0.1 s, e.g. a 1.2 s
                    // clip is destroyed at 1.3 s.
                    Destroy(mCharacterLogic.gameObject, DeadAnim.averageDuration + 0.1f);
                }
                else
                {
                    // An enemy still in its appear phase is removed immediately, with no death
                    // clip.
                    Destroy(mCharacterLogic.gameObject);
                }
            }
            else if(mCharacterInfo.Boss)
            {
                (mCharacterLogic as EnemyLogic).mOnDieFX = true;
                gameObject.AddComponent<BossDieFX>();
            }
            else
            {
                Pause();               
                (mCharacterLogic as EnemyLogic).OnDoneAnimationDead();
            }
        }

        IEnumerator CREnemyDieFX()
        {
            yield return new WaitForSeconds(0.5f);
            // After a 0.5 s wait, mDiedColor is tweened from white to fully clear over one second;
            // EnemyLogic.CharacterUpdate applies it as the tint.
            DOTween.To(() => (mCharacterLogic as EnemyLogic).mDiedColor, x => (mCharacterLogic as EnemyLogic).mDiedColor = x, new Color(0, 0, 0, 0), 1f);
        }

        public void OnDoneAnimationDead()
        {
            (mCharacterLogic as EnemyLogic).OnDoneAnimationDead();
        }

        public GameObject GetDieFXPrefab()
        {
            return (mCharacterLogic as EnemyLogic).DieFXPrefab;
        }

        protected override void OnAnimationEvent(string eventName)
        {
            base.OnAnimationEvent(eventName);
        }

        protected override void OnAnimationComplete(string animationName)
        {            
            // The end of the death clip reports the death to the logic instead of running the base
            // handling.
            if (DeadAnim != null && animationName == DeadAnim.name)
            {
                (mCharacterLogic as EnemyLogic).OnDoneAnimationDead();   
            }
            else
            {
                base.OnAnimationComplete(animationName);
            }
        }
    }
}
