/*
 * A bullet that appears one to two units above its target, deals damage at once and destroys
 * itself after two seconds.
 */
using AFramework;
using Stickman;
using DG.Tweening;
using UnityEngine;

namespace Stickman.Game
{
    public class ThanosBullet : Bullet
    {
		void Start ()
		{
			transform.position = mTargetPos + new Vector3(0f, Random.Range(1f,2f), -0.1f);
			DealDamage();
			GameObject.Destroy(gameObject, 2f);
		}
	}
}
