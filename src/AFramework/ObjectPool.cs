using System.Collections.Generic;
using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// Reusable copies of one prefab. Pools are shared per prefab and made on demand.
    /// </summary>
    public class ObjectPool
    {
        private static Dictionary<PooledObject, ObjectPool> sPools = new Dictionary<PooledObject, ObjectPool>();

        private PooledObject mPrefab;
        private Stack<PooledObject> mFree = new Stack<PooledObject>();

        private ObjectPool(PooledObject prefab)
        {
            mPrefab = prefab;
        }

        public static ObjectPool GetPool(PooledObject prefab)
        {
            ObjectPool pool;
            if (!sPools.TryGetValue(prefab, out pool))
            {
                pool = new ObjectPool(prefab);
                sPools[prefab] = pool;
            }
            return pool;
        }

        /// <summary>
        /// Makes sure the pool holds at least count idle copies.
        /// </summary>
        public static void CachePool(PooledObject prefab, int count)
        {
            ObjectPool pool = GetPool(prefab);
            for (int i = pool.mFree.Count; i < count; i++)
            {
                PooledObject item = pool.Create();
                item.gameObject.SetActive(false);
                pool.mFree.Push(item);
            }
        }

        /// <summary>
        /// An idle copy, or a new one when none is left, active and out of the pool.
        /// </summary>
        public PooledObject GetObject()
        {
            PooledObject item = null;
            // Copies destroyed meanwhile (a scene change) compare equal to null and are dropped.
            while (item == null && mFree.Count > 0)
            {
                item = mFree.Pop();
            }
            if (item == null)
            {
                item = Create();
            }
            item.mInPool = false;
            item.gameObject.SetActive(true);
            return item;
        }

        internal void Return(PooledObject item)
        {
            item.gameObject.SetActive(false);
            mFree.Push(item);
        }

        private PooledObject Create()
        {
            PooledObject item = Object.Instantiate(mPrefab);
            item.mPool = this;
            item.mInPool = true;
            return item;
        }
    }
}
