/*
 * Flies a blast from its spawn point toward the first of its targets and, on arrival, applies one
 * shared Damage to every target in the array. Init stores the damage and targets and runs Execute
 * at once. Execute faces the sprite toward the target, starts a straight tween and spawns a firing
 * effect. When the tween finishes, DealDamage applies the hits, spawns an explosion with a sound
 * and destroys the bullet. Both steps are virtual, so subclasses can change the flight or the hit.
 */
using AFramework;
using DG.Tweening;
using Stickman.Game.Interface;
using Stickman.Config;
using Stickman.Manager;
using System;
using UnityEngine;

namespace Stickman.Game
{
    public class KiBullet : MonoBehaviour
    {
        protected CharacterLogic[] mTargets;
        protected Damage mDamage;
        protected Vector3 mTargetPos;

        /// <summary>
        /// World units per second, used to turn the flight distance into a tween duration.
        /// </summary>
        public float Speed = 8f;

        public void Init(Damage _dmg, CharacterLogic[] _targets)
        {
            mDamage = _dmg;
            mTargets = _targets;
            Execute();
            // The blast sound plays even when Execute has already destroyed the bullet for lack of
            // targets.
            SoundManager.instance.PlaySFX(GameDefaultConfig.Sound_Sfx_KiBlast);
        }

        protected virtual void Execute()
        {
            if (mTargets != null && mTargets.Length > 0)
            {
                mTargetPos = mTargets[0].transform.position; // bullet direction depends on the first target position
            }
            else
            {
                // With a null or empty array the bullet is removed without moving or dealing
                // damage.
                Destroy(gameObject);
                return;
            }

            // A target to the right keeps the x scale, and any other position mirrors it; the
            // firing effect gets the same flip.
            var scale = new Vector3(mTargetPos.x > transform.position.x ? 1f : -1f, 1f, 1f);
            transform.localScale = Vector3.Scale(transform.localScale, scale);

            var startPos = transform.position;
            // The end point is raised by a random 1 to 2 units and moved 0.1 toward negative z.
            var endPos = mTargetPos + new Vector3(0f, UnityEngine.Random.Range(1f, 2f), -0.1f);
            Vector3[] path = { startPos, endPos };
            // Only x and y count toward the distance, so 16 units at a Speed of 8 takes 2 seconds.
            transform.DOPath(path, ((Vector2)endPos - (Vector2)startPos).magnitude / Speed).SetEase(Ease.Linear).OnComplete(DealDamage);

            var particle = Instantiate(ResourceManager.Load<GameObject>(GameDefaultConfig.KiFireEffect));
            var particleTs = particle.transform;
            particleTs.position = transform.position;
            particleTs.localScale = Vector3.Scale(particleTs.localScale, scale);
        }

        protected virtual void DealDamage()
        {
            if (mTargets != null)
            {
                // Every non-null target receives the same Damage instance, even those away from
                // the end point.
                foreach (var target in mTargets)
                {
                    if (target != null)
                    {
                        target.ApplyDamage(mDamage);
                    }
                }
            }

            Instantiate(ResourceManager.Load<GameObject>(GameDefaultConfig.KiExploseEffect))
                .transform.position = transform.position;
            SoundManager.instance.PlaySFX(GameDefaultConfig.Sound_Sfx_KiHit);

            Destroy(gameObject);
        }
    }
}
