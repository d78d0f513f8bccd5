/*
 * Shows a short text label that floats up or bounces. InitCache loads the prefab and prefills its
 * pool; CreateFloatingText takes an instance, positions it and calls Init, which starts the motion
 * tween and writes color and text into the child TextMesh. Both motions end by destroying the
 * GameObject.
 */
using UnityEngine;
using AFramework;
using DG.Tweening;

namespace Stickman.Game
{
    public class FloatingText : MonoBehaviour
    {
        public enum TextEffect
        {
            Float,
            Bounce
        }

        private static PooledObject sPrefab = null;
        /// <summary>
        /// The float motion lasts mLifeTime + mFadeTime, 0.4 s, over mYMoveDistance units.
        /// </summary>
        private float mLifeTime = 0.3f;
        private float mFadeTime = 0.1f;
        private float mYMoveDistance = 2f;

        public void Init(string fontName, string content, Color color, TextEffect effect = TextEffect.Float)
        {
            switch (effect)
            {
                case TextEffect.Float:
                    mLifeTime = 0.3f;

                    // Random sideways jitter of up to 0.8 units keeps labels spawned at one spot
                    // from stacking exactly.
                    transform.position += new Vector3(Random.Range(-0.8f, 0.8f), 0, 0);

                    transform.DOMoveY(transform.position.y + mYMoveDistance, mLifeTime + mFadeTime)
                        .OnComplete(OnDone);
                    break;
                case TextEffect.Bounce:
                    float power = 2.5f;
                    mLifeTime = 1.8000001f;
                    var tPos = transform.position + new Vector3(Random.Range(-0.8f, 0.8f), 0, 0);

                    var bounceSeq = DOTween.Sequence();
                    // Three jumps of 2.5, 1.25 and 0.625 units lasting 0.3, 0.2 and 0.1 s all land
                    // on one point; the object is destroyed 0.1 s after the last, about 0.7 s in
                    // total.
                    bounceSeq.Append(transform.DOJump(tPos, power, 1, 0.3f));
                    bounceSeq.Append(transform.DOJump(tPos, power / 2, 1, 0.2f));
                    bounceSeq.Append(transform.DOJump(tPos, power / 4, 1, 0.1f).OnComplete(() =>
                    {
                        Destroy(gameObject, mFadeTime);
                    }));
                    break;
            }

            var textMesh = GetComponentInChildren<TextMesh>();
            if (textMesh != null)
            {
                textMesh.color = color;
                textMesh.text = content;
            }
            else
            {
                Debug.LogError("Empty resouce font pre_CarterOne_SDF ");
            }
        }

        void OnDone()
        {
            Destroy(gameObject);
        }

        public static void InitCache(int cacheNum)
        {
            sPrefab = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Prefabs/FloatingTextObject.prefab").GetComponent<PooledObject>();
            ObjectPool.CachePool(sPrefab, cacheNum);
        }

        public static FloatingText CreateFloatingText(Vector3 beginPos, string fontName, string content, Color color, TextEffect effect = TextEffect.Float)
        {
            // Requires InitCache first; the pooled object must carry a FloatingText component.
            var ret = ObjectPool.GetPool(sPrefab).GetObject().GetComponent<FloatingText>();
            ret.transform.position = beginPos;
            ret.Init(fontName, content, color, effect);

            return ret;
        }
    }
}
