/*
 * Moves a bullet from its spawn point to a random spot 1 to 2 units above the target over a fixed
 * duration. On arrival it applies the base class damage, spawns an impact effect and destroys
 * itself. It relies on mTargetPos and mDuration being set before Start runs.
 */
using AFramework;
using Stickman.Game.Interface;
using DG.Tweening;
using Stickman.Config;
using UnityEngine;

namespace Stickman.Game
{
    public class ProjectileBullet : Bullet
    {
        public GameObject ImpactParticlePrefab;

        private void Start()
        {
            Vector3 startPos = transform.position;
            var endPos = mTargetPos + new Vector3(0f, Random.Range(1f, 2f), -0.1f);
            Vector3[] path = { startPos, endPos };
            // The tween uses DOTween's default easing, unlike the other bullets here, which use
            // linear easing.
            transform.DOPath(path, mDuration)
                .OnComplete(ProjectileDealDamage);
        }

        private void ProjectileDealDamage()
        {
            DealDamage();

            Instantiate(ImpactParticlePrefab, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}
