/*
 * Opens the hero info popup when the HUD's hero button is clicked.
 */
using UnityEngine;
using AFramework;
using AFramework.UI;

namespace Stickman.UI
{
    public class BattleHUD_BottomRight : UIBehaviour
    {
        public UnityEngine.UI.Button PopupHeroButton;

        // Use this for initialization
        void Start()
        {
            // Clears any listeners already on the button, including ones set in the Inspector, so
            // a click only pushes the hero popup.
            PopupHeroButton.onClick.RemoveAllListeners();
            PopupHeroButton.onClick.AddListener(() =>
            {
                SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo", null);
            });
        }

    }
}
