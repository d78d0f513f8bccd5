/*
 * Floating help box for a passive skill. Start wires the close button to hide the box, and Show
 * fills it, moves it and makes it visible.
 */
using AFramework.UI;
using Stickman.Game;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupHeroInfo_PassiveSkillHelp : UIBehaviour
    {
        public Button HelpInfoCloseButton;

        public Text SkillName;

        public Text SkillDescription;

        public Image SkillIcon;

        // Use this for initialization
        void Start()
        {
            HelpInfoCloseButton.onClick.RemoveAllListeners();
            HelpInfoCloseButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        /// <summary>
        /// Only the x position moves to posX, and y and z are kept. The description uses only the
        /// first entry of SkillEffects, so a skill needs at least one effect.
        /// </summary>
        public void Show(float posX, SkillStat skill)
        {
            SkillName.text = skill.Name;
            SkillDescription.text = GameDataManager.GetRewardText(skill.SkillEffects[0].ClassName, skill.SkillEffects[0].Damage);
            SkillIcon.sprite = ResourceManager.Load<Sprite>(skill.AvatarPath);
            Vector3 pos = gameObject.transform.position;
            pos.x = posX;
            gameObject.transform.position = pos;
            gameObject.SetActive(true);
        }
    }
}
