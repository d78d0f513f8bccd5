/*
 * Draws a frame-time and frames-per-second readout in the screen's top-left corner, smoothing the
 * frame duration in Update and drawing the label on every OnGUI pass.
 */
using UnityEngine;

namespace Stickman.UI
{
    public class FPSDisplay : MonoBehaviour
    {
        float deltaTime = 0f;
        void Update()
        {
            // Exponential moving average: each frame moves the estimate 10% toward the new delta,
            // e.g. 0.020 + (0.030 − 0.020) × 0.1 = 0.021 s.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        }

        void OnGUI()
        {
            int w = Screen.width, h = Screen.height;

            GUIStyle style = new GUIStyle();

            int lightFactor = 50;
            Rect rect = new Rect(0, 0, w, h * 2 / lightFactor);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = h * 2 / lightFactor;
            style.normal.textColor = new Color(1.0f, 0.0f, 1.0f, 1.0f);
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            GUI.Label(rect, text, style);
        }
    }
}
