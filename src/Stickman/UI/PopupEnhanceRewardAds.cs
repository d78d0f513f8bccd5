/*
 * Reward-choice popup: Show pushes it through PopUpManager and fills in its texts and the two
 * reward amounts. Start wires three buttons, and OnEnable/OnDisable keep the ad button matched to
 * video availability. Skip grants the default reward. Buy spends diamonds for the enhanced reward,
 * and a fully watched video also grants the enhanced reward. Each granting path ends in
 * ClaimReward, which spawns gold rain for a positive amount and closes the popup.
 */
using AFramework;
using Stickman.Ads;
using Stickman.Config;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupEnhanceRewardAds : PopupBase
    {
        public Text PopupTitle;
        public Text BonusDescription;
        public Text BonusName;
        public Text BonusValue;

        public Text PriceText;
        public Button SkipButton;
        public Button BuyButton;
        public Button AdsButton;
        public LocalizedText SkipText;
        
        private BigInteger mDefaultReward;
        private BigInteger mEnhanceReward;

        private string mTrackingEventName;

        public static PopupEnhanceRewardAds Show(
            string title,
            string rewardName,
            string rewardDescription,
            BigInteger defaultReward,
            BigInteger enhanceReward,
            string trackingEvent)
        {
            var popup = PopUpManager.instance.PushPopup("PopupEnhanceRewardAds", null) as PopupEnhanceRewardAds;
            popup.PopupTitle.text = title;
            popup.BonusName.text = rewardName;
            popup.BonusDescription.text = rewardDescription;
            popup.BonusValue.text = "+" + enhanceReward.ToDisplayString();

            popup.mDefaultReward = defaultReward;
            popup.mEnhanceReward = enhanceReward;
            popup.mTrackingEventName = trackingEvent;
            // A default reward below 1 means skipping gives nothing, so the button reads TXT_SKIP
            // and is greyed; otherwise it reads TXT_RECEIVE.
            popup.SkipText.ChangeText(defaultReward < 1 ? "TXT_SKIP" : "TXT_RECEIVE");
            popup.SkipButton.image.material = defaultReward < 1 ? UIGlobalInfo.instance.GreyMaterial : null;
            // The diamond purchase button is hidden, leaving skip and the video as the visible
            // choices.
            popup.BuyButton.gameObject.SetActive(false);

            return popup;
        }

        private void OnEnable()
        {
            // Registers for availability changes and applies the current state at once, since the
            // popup may open after the last change.
            AdsManager.instance.RegisterAdsVideoAvaiable(OnAdsAvailable);
            OnAdsAvailable(AdsManager.instance.IsVideoAvaiable());
        }
        private void Start()
        {
            PriceText.text = GameDefaultConfig.EnhanceRewardPrice.ToString();
            SkipButton.onClick.RemoveAllListeners();
            SkipButton.onClick.AddListener(() =>
            {
                TrackingManager.instance.TrackEvent(mTrackingEventName, "Choose", "NextTime");
                ClaimReward(mDefaultReward);
            });
            BuyButton.onClick.RemoveAllListeners();
            BuyButton.onClick.AddListener(() =>
            {
                // The enhanced reward is granted only when UseDiamond returns true; otherwise the
                // popup stays open.
                if (GameDataManager.instance.UseDiamond(GameDefaultConfig.EnhanceRewardPrice))
                {
                    ClaimReward(mEnhanceReward);
                }
            });
            AdsButton.onClick.RemoveAllListeners();
            AdsButton.onClick.AddListener(() =>
            {
                AdsManager.instance.ShowVideo(OnAdsVideoEnd);
            });
        }

        private void OnDisable()
        {
            // Paired with the registration in OnEnable, so a hidden popup stops receiving
            // availability callbacks.
            AdsManager.instance.UnregisterAdsVideoAvaiable(OnAdsAvailable);
        }
        private void ClaimReward(BigInteger reward)
        {
            // A zero reward skips the gold rain but still closes the popup.
            if (reward > 0)
            {
                WavesManager.instance.SpawnGoldRain(reward, 15);
            }
            OnButtonClose();
        }

        private void OnAdsAvailable(bool available)
        {
            AdsButton.interactable = available;
            AdsButton.image.material = available ? null : UIGlobalInfo.instance.GreyMaterial;
        }

        private void OnAdsVideoEnd(AdsManager.AdsVideoEndError error)
        {
            if (error == AdsManager.AdsVideoEndError.None)
            {
                ClaimReward(mEnhanceReward);
            }
            else
            {
                // A failed or unfinished video gives no reward and leaves the popup open; the ad
                // button is refreshed to match current availability.
                OnAdsAvailable(AdsManager.instance.IsVideoAvaiable());
            }
        }
    }
}
