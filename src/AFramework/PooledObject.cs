using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// A copy made by an ObjectPool; ReturnToPool hides it and gives it back for reuse.
    /// </summary>
    public class PooledObject : MonoBehaviour
    {
        internal ObjectPool mPool;
        internal bool mInPool;

        /// <summary>
        /// Returning twice, or returning an object no pool made, only hides it.
        /// </summary>
        public void ReturnToPool()
        {
            if (mPool == null || mInPool)
            {
                gameObject.SetActive(false);
                return;
            }
            mInPool = true;
            mPool.Return(this);
        }
    }
}
