/*
 * Drives a five-star rating popup. Tapping a star stores its value, greys out the stars above it
 * and logs the choice. The rate button then opens the app's store page for four or five stars, or
 * a feedback email for anything lower. Either way it marks the game as rated and closes. Skipping
 * only closes the popup and logs the choice.
 */
using System.Text;
using AFramework;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI {
    public class PopupRating : PopupBase {
        public Button RateButton;
        public Button SkipButton;

        public Button[] StarButtons;
        /// <summary>
        /// Chosen star count, from 1 to 5. It is 0 until a star is tapped, which sends the rate
        /// button to the feedback path.
        /// </summary>
        int mValue;

        private void Start() {
            RateButton.onClick.AddListener(() =>
            {
                OpenRatingWebsite();
            });

            SkipButton.onClick.AddListener(() =>
            {
                OnButtonClose();
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FILTER_RATING.ToString(), "Choose", "Later");
            });

            // StarButtons must hold at least five buttons.
            for (int i = 0; i < 5; i++) {
                // A fresh local for each pass gives each closure its own star value. The loop
                // variable i is shared across iterations, so capturing it would give every star
                // the same value.
                int value = i + 1;
                StarButtons[i].onClick.AddListener(() =>
                {
                    mValue = value;
                    UpdateUI();
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FILTER_RATING.ToString(), "Choose", string.Format("Rating{0}", mValue));
                });
            }
        }

        void UpdateUI() {
            for (int i = 0; i < 5; i++)
            {
                // Stars at indexes at or above the choice get the grey material, and the rest use
                // the default. For example, with mValue 3, indexes 0 to 2 stay lit and 3 to 4 turn
                // grey.
                StarButtons[i].image.material = i >= mValue ? SingletonMono<UIGlobalInfo>.instance.GreyMaterial : null;
            }
        }

        public void OpenRatingWebsite() {
            // The store page is built from the running app's own identifier.
            if (mValue >= 4) {
				Application.OpenURL ("http://play.google.com/store/apps/details?id=" + Application.identifier);
            }
            else {
                OpenMailToFeedback();
            }

            // RateGame is set whichever path is taken.
            SingletonMono<SettingManager>.instance.RateGame = true;
            OnButtonClose();
        }

        public static void OpenMailToFeedback() {
            StringBuilder _sb_MailSubject = new StringBuilder();
            StringBuilder _sb_MailBody = new StringBuilder();
            // The body ends with the device model and the device id so feedback can be matched to
            // a device.
            _sb_MailBody.Append("Feedback ...\n\n\n\n").Append("-------------------------------\n").Append("We'd love to know how we make Super Hero better. \n\n").Append("-------------------------------\n").Append("Sent from ").Append(SystemInfo.deviceModel).Append("\n").Append("Id: ").Append(Utility.GetUDID());
            // Subject and body are escaped, so spaces, brackets and line breaks stay inside the
            // mailto query.
            _sb_MailSubject.Append("mailto:").Append("support@studio.example");
            _sb_MailSubject.Append("?subject=").Append(System.Uri.EscapeDataString("[Super Hero] Feedback User"));
            _sb_MailSubject.Append("&body=").Append(System.Uri.EscapeDataString(_sb_MailBody.ToString()));
            Application.OpenURL(_sb_MailSubject.ToString());
        }
    }
}
