/*
 * Shows a diamond skill button with a free-use counter. Start binds, by SkillType, the price text,
 * a free-count getter and a trigger from the game data manager. It redraws the counter when the
 * manager reports free uses added or a skill triggered. Clicking calls the trigger and, when
 * DisableTime is positive, locks the button for that many seconds.
 */
using AFramework;
using Stickman.Config;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Stickman.UI
{
    public class DiamondSkillObject : AFramework.UI.UIBehaviour
    {
        public enum eDiamondSkillType
        {
            GoldRain,
            InstantKill
        }
        public eDiamondSkillType SkillType;
        public float DisableTime;

        public Button SkillButton;
        public LocalizedText FreeText;
        public GameObject BuyInfo;
        public Text PriceText;

        CustomDelegate.int_None mSkillFreeTime;
        CustomDelegate.void_Bool mSkillTrigger;

        public void Start()
        {
            switch (SkillType)
            {
                case eDiamondSkillType.GoldRain:
                    PriceText.text = GameDefaultConfig.GoldRain_Price.ToString();
                    mSkillFreeTime = SingletonMono<GameDataManager>.instance.GetDiamondSkill_GoldRainFreeTime;
                    mSkillTrigger = SingletonMono<GameDataManager>.instance.DiamondSkill_GoldRain;
                    break;
                case eDiamondSkillType.InstantKill:
                    PriceText.text = GameDefaultConfig.InstantKill_Price.ToString();
                    mSkillFreeTime = SingletonMono<GameDataManager>.instance.GetDiamondSkill_InstantKillFreeTime;
                    mSkillTrigger = SingletonMono<GameDataManager>.instance.DiamondSkill_InstantKill;
                    break;
                default:
                    break;
            }
            SingletonMono<GameDataManager>.instance.EventOnDiamondSkillFreeAdded += UpdateDiamondSkillUI;
            SingletonMono<GameDataManager>.instance.EventOnDiamondSkillTrigger += UpdateDiamondSkillUI;

            SkillButton.onClick.AddListener(() =>
            {
                mSkillTrigger(false);

                // A DisableTime of 0 or less leaves the button usable right away. Otherwise Delay
                // re-enables it after DisableTime seconds.
                if (DisableTime > 0)
                {
                    SkillButton.interactable = false;
                    StartCoroutine(Delay());
                }
            });

            UpdateDiamondSkillUI();
            // BuyInfo starts hidden, and nothing in this class shows it again.
            BuyInfo.SetActive(false);
        }

        void UpdateDiamondSkillUI()
        {
            // Parameterless form used by Start. The args array is never read.
            UpdateDiamondSkillUI(null);
        }

        void UpdateDiamondSkillUI(object[] args)
        {
            var curCount = mSkillFreeTime();

            // A count above zero shows the free label, filled in with the count. Zero or less
            // hides the label.
            if (curCount > 0)
            {
                FreeText.gameObject.SetActive(true);
                FreeText.Parse(curCount);
            }
            else
            {
                FreeText.gameObject.SetActive(false);
            }
        }

        IEnumerator Delay()
        {
            yield return new WaitForSeconds(DisableTime);
            SkillButton.interactable = true;
        }
    }
}
