/*
 * Jitters the object's local position while any shake request is younger than 0.5 s of level time.
 * AddShakeEffect queues requests; Update drops expired ones and picks a new random offset each
 * frame, three times larger if any live request is critical. A coroutine waits until the list is
 * empty, resets the position and removes the component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Stickman.Game
{
    public class CharacterShakeEffect : MonoBehaviour
    {
        private class ShakeData
        {
            public bool IsCrit;
            public float StartTime;

            public ShakeData(bool _isCrit, float _time)
            {
                IsCrit = _isCrit;
                StartTime = _time;
            }
        }

        private List<ShakeData> mShakeList = new List<ShakeData>();
        private Vector3 mBackupLocalPostion;

        public void AddShakeEffect(bool isCrit)
        {
            mShakeList.Add(new ShakeData(isCrit, Time.timeSinceLevelLoad));
        }

        void Start()
        {
            // The position restored at the end is the local origin.
            mBackupLocalPostion = Vector3.zero;

            StartCoroutine(WaitForEffectDone());
        }

        void Update()
        {
            mShakeList.RemoveAll(x => Time.timeSinceLevelLoad - x.StartTime >= 0.5f);

            float shakeScale = mShakeList.Find(x => x.IsCrit) != null ? 3f : 1f;
            // Normal shakes give x in 0.1..0.5 and y in -0.1..0.1; critical ones give x in
            // 0.3..1.5 and y in -0.3..0.3, so x is always positive.
            transform.localPosition = new Vector3(UnityEngine.Random.Range(0.1f * shakeScale, 0.5f * shakeScale),
                UnityEngine.Random.Range(-0.1f * shakeScale, 0.1f * shakeScale), 0);
        }

        private IEnumerator WaitForEffectDone()
        {
            // Ends once every request has expired; if none was added by the time this is checked,
            // it ends at once.
            yield return new WaitUntil(() => mShakeList.Count == 0);

            transform.localPosition = mBackupLocalPostion;
            Destroy(this);
        }
    }
}
