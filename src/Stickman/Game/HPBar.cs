/*
 * Shows a sprite health bar scaled to the given fraction, which hides itself three seconds after
 * the last hit unless health is at or below 20 percent.
 */
using UnityEngine;
using AFramework;

namespace Stickman.Game
{
    public class HPBar : MonoBehaviour
    {
        public SpriteRenderer mHPBar;

        bool mAwayShow = false;

        Color mColor = Color.green;

        float mTimer = 3.0f;

        public bool AwayShow
        {
            set
            {
                mAwayShow = value;
            }
        }
       
        public void SetColor(Color mycolor)
        {
            mColor = mycolor;
        }

        // 0 < hp < 1
        public void SetHPPercen(float hp)
        {
            hp = (hp < 0) ? 0 : hp;

            Vector3 scale = mHPBar.transform.localScale;
            scale.x = hp;
            mHPBar.transform.localScale = scale;
            mHPBar.color = mColor;

            // Low health keeps the bar visible, and each call here overwrites whatever was set
            // through AwayShow.
            mAwayShow = hp <= 0.2f;
        }

        void Update()
        {
            // Once the timer has run out, the bar stays as it is until OnHit restarts the
            // countdown.
            if (mTimer <= 0.0f)
            {
                return;
            }
            mTimer -= Time.deltaTime;
            if (mTimer <= 0.0f && !mAwayShow)
            {
                gameObject.SetActive(false);
            }
        }

        public void OnHit()
        {
            mTimer = 3.0f;
            gameObject.SetActive(true);
        }
    }
}
