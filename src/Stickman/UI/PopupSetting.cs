using AFramework;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI {
    /// <summary>
    /// Settings popup whose buttons forward to the settings manager, the popup manager and the
    /// data-clearing routine. Only the music and sound toggles change what the popup shows.
    /// </summary>
    public class PopupSetting : PopupBase {
        public Button MusicButton;
        public Button SFXButton;
        public Button FBButton;
        public Button GiftButton;
        public Button FeedbackButton;
        public Button ClearButton;

        /// <summary>
        /// Listeners are registered here, once Init runs, rather than in Start.
        /// </summary>
        public override void Init() {
            base.Init();

            MusicButton.onClick.AddListener(() => {
                SingletonMono<SettingManager>.instance.ChangeMusicStatus();
                // The sprite is redrawn right after the toggle so it matches the new state.
                UpdateUI();
            });
            SFXButton.onClick.AddListener(() => {
                SingletonMono<SettingManager>.instance.ChangeSFXStatus();
                UpdateUI();
            });
            FBButton.onClick.AddListener(() => {
                SingletonMono<SettingManager>.instance.GoToFacebookPage();
            });
            GiftButton.onClick.AddListener(() => {
                // Opens the gift code popup on top of this one, with no extra arguments.
                SingletonMono<PopUpManager>.instance.PushPopup("PopupGiftCode", null);
            });
            FeedbackButton.onClick.AddListener(() => {
                SingletonMono<SettingManager>.instance.SendFeedbackMail();
            });

            ClearButton.onClick.AddListener(() => {
                SingletonMono<SettingManager>.instance.ClearData();
            });
        }

        /// <summary>
        /// Refreshes the toggle sprites each time the popup is shown, since the settings may have
        /// changed while it was hidden.
        /// </summary>
        void OnEnable() {
            UpdateUI();
        }

        void UpdateUI() {
            // Both sprites are loaded by asset path each time UI updates. The on sprite is used
            // when the setting is enabled and the off sprite otherwise.
            MusicButton.image.sprite = SingletonMono<SettingManager>.instance.IsMusicEnabled() ? ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Button/button_On.png") : ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Button/button_Off.png");
            SFXButton.image.sprite = SingletonMono<SettingManager>.instance.IsSFXEnabled() ? ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Button/button_On.png") : ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Button/button_Off.png");
        }
    }
}
