/*
 * Plays a pooled instant-kill effect at a position for LiveTime seconds and then returns it to its
 * pool. Init must run first, because it loads the shared prefab and prepares cacheNum pooled
 * copies.
 */
using UnityEngine;
using AFramework;

namespace Stickman.Game
{
    public class TimeEffect : PooledObject
    {
        public float LiveTime = 1.5f;
        static TimeEffect sPrefab = null;

        float mRemainTime;

        public static void Init(int cacheNum)
        {
            sPrefab = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Effect/InstantKill/Eff_InstantKill.prefab").GetComponent<TimeEffect>();
            AFramework.ObjectPool.CachePool(sPrefab, cacheNum);
        }

        public static void SpawnLighting(Vector3 pos)
        {
            pos.z -= 0.05f;
            TimeEffect effect = ObjectPool.GetPool(sPrefab).GetObject() as TimeEffect;
            effect.transform.position = pos;
            effect.OnStart();
        }

        void OnStart()
        {
            mRemainTime = LiveTime;
        }

        void Update()
        {
            if (mRemainTime <= 0.0f)
                return;

            mRemainTime -= Time.deltaTime;
            // The early return above limits ReturnToPool to one call per spawn.
            if (mRemainTime <= 0.0f)
            {
                ReturnToPool();
            }
        }
    }
}
