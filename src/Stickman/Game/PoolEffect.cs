/*
 * Pooled hit effect that returns itself to the pool after AliveTime seconds. The two factory
 * methods differ only in which prefab they pool; each fetches an instance, places it and starts
 * the delayed return.
 */
using AFramework;
using System.Collections;
using UnityEngine;

namespace Stickman.Game
{
    public class PoolEffect : PooledObject
    {
        public float AliveTime = 0.5f;

        private void OnStart()
        {
            StartCoroutine(DelayReturn());
        }

        IEnumerator DelayReturn()
        {
            // Reads the instance's AliveTime, 0.5 s unless set otherwise.
            yield return new WaitForSeconds(AliveTime);
            ReturnToPool();
        }

        public static void CreateNormalHitEffect(Vector3 pos)
        {
            var effect = ObjectPool
                .GetPool(ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Effect/Goku/Effect/HIT_RED.prefab").GetComponent<PooledObject>())
                .GetObject() as PoolEffect;

            effect.transform.position = pos;
            effect.OnStart();
        }

        public static void CreateCriticalHitEffect(Vector3 pos)
        {
            var effect = ObjectPool
                .GetPool(ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Effect/Goku/Effect/HIT_WHITE.prefab").GetComponent<PooledObject>())
                .GetObject() as PoolEffect;

            effect.transform.position = pos;
            effect.OnStart();
        }
    }
}
