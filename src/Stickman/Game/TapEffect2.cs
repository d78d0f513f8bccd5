/*
 * Spawns a pooled light ball at a tap, which curves toward the leader hero and then attaches to
 * it. It returns to its pool once its particles die, using the same half-second polling as the
 * plain tap effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AFramework;
using DG.Tweening;
using Stickman.Manager;

namespace Stickman.Game
{
    public class TapEffect2 : PooledObject
    {
        ParticleSystem mParticle;

        void Awake()
        {
            mParticle = GetComponent<ParticleSystem>();
        }
        IEnumerator CheckIfAlive()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                if (!mParticle.IsAlive(true))
                {
                    ReturnToPool();
                }
            }
        }
        void OnStart()
        {
            StartCoroutine(CheckIfAlive());

            Vector3 selfPos = transform.position;
            Vector3 leaderPos = Singleton<HeroesManager>.instance.GetLeaderHero().transform.position;
            // The end point lies 80 percent of the way from the tap to the leader, so a tap at (0,
            // 0) with the leader at (10, 0) ends at (8, 0).
            leaderPos = 0.2f * selfPos + 0.8f* leaderPos;
            Vector3 randDir = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
            randDir.Normalize();
            // The midpoint sits two units from the end point in a random direction in the x-y
            // plane, which gives each ball a different curve.
            Vector3 midPos = leaderPos + 2.0f * randDir;

            Vector3[] path = { selfPos, midPos, leaderPos };
            transform.DOPath(path, 0.8f, PathType.CatmullRom, PathMode.Full3D, 10).OnComplete(MoveToLeader); 
        }

        public static void CreateTapEffect(Vector3 touchPos)
        {
            touchPos.z = -30.0f;
            touchPos = Camera.main.ScreenToWorldPoint(touchPos) + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0.0f);

            TapEffect2 tapEffect = ObjectPool.GetPool(ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/Tap2/CFXM3_LightBall_A.prefab").GetComponent<PooledObject>()).GetObject() as TapEffect2;
            tapEffect.transform.position = touchPos;
            tapEffect.OnStart();
        }

        void MoveToLeader()
        {
            Transform leader = Singleton<HeroesManager>.instance.GetLeaderHero().transform;
            // Parenting keeps the world position, so the ball then follows the leader and settles
            // at a random local offset around five units above it.
            transform.SetParent(leader, true);
            transform.DOLocalMove(new Vector3(Random.Range(-2.0f, 2.0f), 5.0f + Random.Range(-2.0f, 2.0f), -1.0f), 0.2f);
        }
    }
}
