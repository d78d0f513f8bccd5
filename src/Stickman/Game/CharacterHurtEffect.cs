/*
 * Flashes a CharacterGraphic red and back: Start builds a sequence tweening the tint white to red
 * and red to white, 0.2 s each. Update pushes the current tint every frame, and on completion the
 * tint is reset to white and the component removes itself.
 */
using UnityEngine;
using DG.Tweening;

namespace Stickman.Game
{
    public class CharacterHurtEffect : MonoBehaviour
    {
        private CharacterGraphic mCharacterGraphic;
        private Color mTintColor = Color.white;
        private Sequence mColorTween;

        void Start()
        {
            mCharacterGraphic = GetComponent<CharacterGraphic>();

            mColorTween = DOTween.Sequence();
            mColorTween.Append(
                DOTween.To(() => mTintColor,
                        x => mTintColor = x,
                        Color.red,
                        0.2f)
                .SetOptions(false))
            .Append(
                DOTween.To(() => mTintColor,
                        x => mTintColor = x,
                        Color.white,
                        0.2f)
                .SetOptions(false))
            .OnComplete(OnDoneEffect);
        }

        void Update()
        {
            mCharacterGraphic.SetTintColor(mTintColor);
        }

        private void OnDoneEffect()
        {
            mCharacterGraphic.SetTintColor(Color.white);

            Destroy(this);
        }

        private void OnDestroy()
        {
            // Kill(false) stops the sequence without completing it, so OnDoneEffect does not run
            // again from here.
            mColorTween.Kill(false);
        }
    }
}
