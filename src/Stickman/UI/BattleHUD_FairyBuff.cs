/*
 * Shows a timed buff badge for a passive skill. Show starts it from the skill's duration, and a
 * per-frame coroutine drains the fill bar and seconds label. When the time runs out the coroutine
 * hides the object and sets Free back to true.
 */
using AFramework;
using AFramework.UI;
using Stickman.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class BattleHUD_FairyBuff : UIBehaviour
    {
        public Text BuffText;
        public Image FillImage;

        /// <summary>
        /// Cleared by Show and set again only when the countdown ends, so it reads true while no
        /// countdown is running.
        /// </summary>
        [HideInInspector]
        public bool Free = true;

        PassiveSkill mSkill;
        string mText;
        float mCurrent;
        float mMax;

        //-------------------------------------------------------------------------------------------------------
        void Start()
        {
            gameObject.SetActive(false);
        }

        //-------------------------------------------------------------------------------------------------------
        public void Show(string text, PassiveSkill skill)
        {
            Free = false;
            mText = text;
            mSkill = skill;
            mMax = mSkill.GetDuration();
            mCurrent = mMax;

            // Activated before StartCoroutine, because Unity cannot start a coroutine on an
            // inactive object.
            gameObject.SetActive(true);
            StartCoroutine(CRCountdown());
        }

        //-------------------------------------------------------------------------------------------------------
        System.Collections.IEnumerator CRCountdown()
        {
            var waitTime = new WaitForEndOfFrame();

            // The do-while runs at least one frame. Example: with a duration of 5, after 1.2 s the
            // remaining time is 3.8, so the fill is 0.76 and the label gets 4 appended.
            do
            {
                mCurrent -= Time.deltaTime;
                FillImage.fillAmount = Mathf.Clamp01(mCurrent / mMax);
                BuffText.text = mText + Mathf.CeilToInt(mCurrent);

                yield return waitTime;
            } while (mCurrent > 0);
            gameObject.SetActive(false);
            Free = true;
        }
    }
}
