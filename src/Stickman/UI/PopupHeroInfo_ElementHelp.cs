/*
 * Help panel for the element bonus. Its close button hides the panel, and on Start the element
 * factor from config entry -1 is rounded to a whole number and passed twice into the localized
 * help text.
 */
using AFramework;
using AFramework.UI;
using Stickman.Config;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupHeroInfo_ElementHelp : UIBehaviour
    {
        public Button HelpInfoCloseButton;

        public LocalizedText HelpInfoText;

        // Use this for initialization
        void Start()
        {
            HelpInfoCloseButton.onClick.RemoveAllListeners();
            HelpInfoCloseButton.onClick.AddListener(() => gameObject.SetActive(false));

            var percentBonus = Mathf.RoundToInt(ConfigManager.instance.mConfigLevelNormalMode.GetConfig(-1).ELEMENT_FACTOR);
            HelpInfoText.Parse(new object[] { percentBonus, percentBonus });
        }
    }
}
