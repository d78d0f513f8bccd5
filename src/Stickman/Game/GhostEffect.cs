/*
 * Pooled afterimage: SpawnEffect fetches an instance from the ghost prefab's pool, gives it the
 * sprite in half-transparent white and starts a coroutine that lowers alpha by 0.05 at each frame
 * end until it reaches zero, then returns the instance to the pool. A null sprite spawns nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AFramework;

namespace Stickman.Game
{
    public class GhostEffect : PooledObject
    {
        public SpriteRenderer mRenderer;

        private bool mActive = false;
        private int mFrameSpawn = 0;
        private float mAlpha = 0;

        /// <summary>
        /// One cached instance is yielded every frame, so the loop allocates no new yield object.
        /// </summary>
        WaitForEndOfFrame mWait = new WaitForEndOfFrame();

        private void OnStart()
        {
            StartCoroutine(CRUpdate());
        }

        IEnumerator CRUpdate()
        {
            Color myColor = mRenderer.color;

            while (myColor.a > 0)
            {
                // From 0.5, about ten steps reach zero, so a ghost lasts about ten frames.
                myColor.a -= 0.05f;
                mRenderer.color = myColor;
                yield return mWait;
            }

            ReturnToPool();
        }

        public static void SpawnEffect(Sprite _sprite, Vector3 pos)
        {
            if (_sprite == null)
                return;

            GhostEffect effect = ObjectPool
                .GetPool(ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Effect/Goku/Effect/GHOST_PREFAB.prefab").GetComponent<PooledObject>())
                .GetObject() as GhostEffect;

            effect.mRenderer.sprite = _sprite;
            effect.mRenderer.color = new Color(1f, 1f, 1f, 0.5f);
            effect.transform.position = pos;
            effect.OnStart();
        }
    }
}
