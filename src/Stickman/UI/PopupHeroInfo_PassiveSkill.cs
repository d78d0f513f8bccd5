/*
 * Holds a passive skill's button, icon and lock icon, plus the skill data it shows.
 */
using UnityEngine;
using UnityEngine.UI;
using AFramework.UI;
using Stickman.Game;

namespace Stickman.UI
{
    public class PopupHeroInfo_PassiveSkill : UIBehaviour
    {
        public Button PassiveSkillButton;
        public Image PassiveSkillImage;
        public Image LockIcon;

        [HideInInspector]
        public SkillStat SkilData;
    }
}
