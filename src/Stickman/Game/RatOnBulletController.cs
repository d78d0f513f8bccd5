/*
 * On start, shifts the object to a random nearby local position, then tweens it over 0.8 s to a
 * random point near its parent's origin.
 */
using DG.Tweening;
using UnityEngine;

namespace Stickman.Game
{
    public class RatOnBulletController : MonoBehaviour
    {
        void Start()
        {
            transform.localPosition = new Vector3(transform.localPosition.x - Random.Range(0f, 3f), Random.Range(-1.5f, 1.5f), 0f);
            transform.DOLocalMove(new Vector3(Random.Range(0f, -1f), Random.Range(-0.8f, 0.8f), 0f), 0.8f);
        }
    }
}
