/*
 * Squashes and stretches the object vertically: a sequence tweens y scale to 0.8, then 1.1 times
 * the starting value, then back, 0.1 s each, and the component removes itself when the sequence
 * completes.
 */
using DG.Tweening;
using UnityEngine;

namespace Stickman.Game
{
    public class EnemyMeleAttackEffect : MonoBehaviour
    {
        private CharacterGraphic mCharacterGraphic;
        private Sequence mTween;

        private float mInitScaleY;

        private void Start()
        {
            mCharacterGraphic = GetComponent<CharacterGraphic>();
            mInitScaleY = transform.localScale.y;
            mTween = DOTween.Sequence();
            mTween.Append(transform.DOScaleY(mInitScaleY * 0.8f, 0.1f))
                  .Append(transform.DOScaleY(mInitScaleY * 1.1f, 0.1f))
                  .Append(transform.DOScaleY(mInitScaleY, 0.1f))
                  .OnComplete(OnDone);
        }

        private void OnDone()
        {
            Destroy(this);
        }
    }
}
