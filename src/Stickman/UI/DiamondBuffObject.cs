/*
 * Shows one diamond-bought buff as a button with a countdown. Start picks, by BuffId, the text
 * keys, duration, price, a remaining-time getter and a trigger from the game data manager. The
 * button opens a confirm popup that is given the trigger, and the data manager's buff-trigger
 * event refreshes the display. The display is chosen from the remaining time: ON with the button
 * disabled, a running countdown, or OFF.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using AFramework;
using Stickman.Config;
using Stickman.Manager;

namespace Stickman.UI
{
    public class DiamondBuffObject : MonoBehaviour
    {
        public enum eDiamondBuffType
        {
            Gold,
            Auto,
        };
        public eDiamondBuffType BuffId;

        public Button BuffButton;
        public Text BuffRemainTime;
        public Image BuffFillImage;

        string mTitleText;
        string mDescriptionText;

        int mTime;
        int mPrice;

        /// <summary>
        /// Bound in Start to the data manager's getter and trigger for the selected buff. The
        /// popup, the countdown and the refresh all use them.
        /// </summary>
        CustomDelegate.float_None mSkillRemainTime;
        CustomDelegate.void_Bool mBuffTrigger;

        void Start()
        {
            switch (BuffId)
            {
                case eDiamondBuffType.Gold:
                    mTitleText = "TXT_GOLDBUFF_CONFIRM";
                    mDescriptionText = "TXT_GOLDBUFF_DES";
                    mTime = GameDefaultConfig.DoubleGoldBuff_Cooldown;
                    mPrice = GameDefaultConfig.DoubleGoldBuff_Price;

                    mSkillRemainTime = SingletonMono<GameDataManager>.instance.GetDiamondBuff_DoubleGoldRemainTime;
                    mBuffTrigger = SingletonMono<GameDataManager>.instance.DiamondBuff_DoubleGold;

                    break;
                case eDiamondBuffType.Auto:
                    mTitleText = "TXT_AUTOBUFF_CONFIRM";
                    mDescriptionText = "TXT_AUTOBUFF_DES";
                    mTime = GameDefaultConfig.AutoBuff_Cooldown;
                    mPrice = GameDefaultConfig.AutoBuff_Price;

                    mSkillRemainTime = SingletonMono<GameDataManager>.instance.GetDiamondBuff_AutoRemainTime;
                    mBuffTrigger = SingletonMono<GameDataManager>.instance.DiamondBuff_Auto;
                    break;
            }
            SingletonMono<GameDataManager>.instance.EventOnDiamondBuffTrigger += OnBuffTriggered;

            // The popup gets the localized title and description, the price, and the trigger to
            // run if the purchase goes ahead.
            BuffButton.onClick.AddListener(() =>
            {
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupDiamondBuff", null) as PopupTriggerBuff;
                popup.Init(
                    SingletonMono<LocalizationManager>.instance.GetLocalizedValue(mTitleText),
                    string.Format(SingletonMono<LocalizationManager>.instance.GetLocalizedValue(mDescriptionText), mTime / 60),
                    mPrice,
                    mBuffTrigger,
                    null,
                    TrackType.SKILL_DIAMOND);
            });

            // Run once here so the display matches the buff's state before any trigger event
            // arrives.
            OnBuffTriggered();
        }

        void OnBuffTriggered()
        {
            var buffTime = mSkillRemainTime();
            // When the getter returns exactly 88888888, the buff is shown as ON with a full fill
            // and the button disabled, and no countdown runs.
            if (buffTime == 88888888f)
            {
                BuffFillImage.fillAmount = 1f;
                BuffRemainTime.text = "ON";
                BuffButton.interactable = false;
            }
            else if (buffTime > 0)
            {
                // Any other positive time starts the countdown, and zero or less shows OFF.
                StartCoroutine(CRBuffCountdown());
            }
            else
            {
                BuffFillImage.fillAmount = 0f;
                BuffRemainTime.text = "OFF";
            }
        }


        IEnumerator CRBuffCountdown()
        {
            // One WaitForEndOfFrame is reused, so the loop rechecks the time once per frame.
            var waitTime = new WaitForEndOfFrame();
            // The time is rounded up, so a fraction still shows as 1 (0.3 reads 1). The loop ends
            // only when the getter returns 0 or less.
            var timeRemain = Mathf.CeilToInt(mSkillRemainTime());
            while (timeRemain > 0)
            {
                BuffRemainTime.text = timeRemain.ToString();
                // Fill is the remaining time over the full duration, clamped to 0..1: 151 of 600
                // gives about 0.25.
                BuffFillImage.fillAmount = Mathf.Clamp01((float)timeRemain / mTime);
                yield return waitTime;
                timeRemain = Mathf.CeilToInt(mSkillRemainTime());
            }
            BuffFillImage.fillAmount = 0f;
            BuffRemainTime.text = "OFF";
        }
    }
}
