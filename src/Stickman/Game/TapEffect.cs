/*
 * Spawns a pooled hit particle at a tapped screen position and returns it to its pool once the
 * particle system has finished playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AFramework;

namespace Stickman.Game
{
    public class TapEffect : PooledObject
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
                // Polls every half second whether the system or any of its child systems is still
                // alive, rather than checking every frame.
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
        }

        public static void CreateTapEffect(Vector3 touchPos)
        {
            // The z of -30 is the depth that ScreenToWorldPoint uses, and a random offset of up to
            // 0.1 on x and y keeps repeated taps from stacking exactly.
            touchPos.z = -30.0f;
            touchPos = Camera.main.ScreenToWorldPoint(touchPos) + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0.0f);

            TapEffect tapEffect = ObjectPool.GetPool(ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Effect/Tap/CFXM3_Hit_Light_A_Air.prefab").GetComponent<PooledObject>()).GetObject() as TapEffect;
            tapEffect.transform.position = touchPos;
            tapEffect.OnStart();
        }
    }
}
