/*
 * Skill confirmation popup: Init fills the title, description and price and stores the action, and
 * the confirm listener set in Start runs that action, then closes the popup.
 */
using AFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupDiamondSkill : PopupBase
    {
        public Text SkillTitle;
        public Text SkillDescription;
        public Text SkillPrice;
        public Button ConfirmButton;

        private CustomDelegate.void_None mCallback;

        private void Start()
        {
            ConfirmButton.onClick.RemoveAllListeners();
            ConfirmButton.onClick.AddListener(() =>
            {
                // Init must have run before a click, since mCallback is invoked without a check.
                mCallback();
                OnButtonClose();
            });
        }

        public void Init(string title, string description, int price, CustomDelegate.void_None callback)
        {
            SkillTitle.text = title;
            SkillDescription.text = description;
            SkillPrice.text = price.ToString();
            // A price of zero or less hides the price label, as for a free skill.
            SkillPrice.gameObject.SetActive(price > 0);

            mCallback = callback;
        }
    }
}
