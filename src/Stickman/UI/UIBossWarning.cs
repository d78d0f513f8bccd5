/*
 * Pulses four screen-edge images during boss waves by driving their shared alpha from an animation
 * curve. Each frame, Update hides the object once the stages manager reports no boss wave.
 * Otherwise it advances a normalized timer and applies the curve value to all four images.
 * ShowWarning restarts the cycle only when the object goes from hidden to shown.
 */
using AFramework;
using DG.Tweening;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class UIBossWarning : ManualSingletonMono<UIBossWarning>
    {
        public Image Left;
        public Image Right;
        public Image Top;
        public Image Bottom;
        public float Period = 1f;
        public AnimationCurve Alpha;

        private float Timer = 0f;

        void Start()
        {
            // Starts hidden, and Unity runs Update only while the object is active, so it takes a
            // ShowWarning(true) call to begin pulsing.
            this.gameObject.SetActive(false);
        }

        public void ShowWarning(bool show)
        {
            if (show && !this.gameObject.activeSelf)
            {
                Timer = 0;
            }
            this.gameObject.SetActive(show);
        }

        void Update()
        {
            if (!StagesManager.instance.IsBossWave())
            {
                ShowWarning(false);
                return;
            }
            // Unscaled time makes one cycle take Period real seconds, even while the game is
            // paused.
            Timer += Time.unscaledDeltaTime / Period;
            // Wraps the timer back into the curve's 0..1 range, e.g. 1.25 becomes 0.25; exactly 1
            // is kept.
            while(Timer > 1)
            {
                Timer--;
            }
            var alpha = Alpha.Evaluate(Timer);

            // Left's RGB is copied with the new alpha to all four images, so the other three take
            // on Left's tint.
            var c = Left.color;
            c.a = alpha;
            Left.color = c;
            Right.color = c;
            Top.color = c;
            Bottom.color = c;

        }
    }
}
