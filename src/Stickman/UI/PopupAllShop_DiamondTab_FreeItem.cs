/*
 * Free diamond offer: the button plays a rewarded video, and a completed one adds
 * GameDefaultConfig.DiamondAdsReward diamonds and uses up one of DiamondAdsRemain. Button state
 * follows both video availability and that remaining count.
 */
using UnityEngine;

using UnityEngine.UI;

using AFramework;
using AFramework.UI;
using Stickman.Ads;
using Stickman.Config;
using Stickman.Manager;

namespace Stickman.UI
{
	public class PopupAllShop_DiamondTab_FreeItem : UIBehaviour
	{
		public Text AmoutText;
		public Button BuyButton;

		void Start()
		{
			BuyButton.onClick.RemoveAllListeners();
			BuyButton.onClick.AddListener(() =>
			{
				SingletonMono<AdsManager>.instance.ShowVideo(OnAdsVideoEnd);
			});

			// The label is set once to a literal value, independent of the reward that
			// OnAdsVideoEnd grants.
			AmoutText.text = 40.ToString();
		}

		void OnEnable()
		{
			SingletonMono<AdsManager>.instance.RegisterAdsVideoAvaiable(OnAdsAvailable);
			OnAdsAvailable(SingletonMono<AdsManager>.instance.IsVideoAvaiable());
		}

		void OnDisable()
		{
			SingletonMono<AdsManager>.instance.UnregisterAdsVideoAvaiable(OnAdsAvailable);
		}

		void OnAdsAvailable(bool available)
		{
			// The remaining count only gates clicking; the grey material below reflects video
			// availability alone.
			BuyButton.interactable = available && SingletonMono<GameDataManager>.instance.DiamondAdsRemain > 0;
			BuyButton.image.material = available ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
		}

		void OnAdsVideoEnd(AdsManager.AdsVideoEndError error)
		{
			if (error == AdsManager.AdsVideoEndError.None)
			{
				SingletonMono<GameDataManager>.instance.AddDiamond(GameDefaultConfig.DiamondAdsReward);
				SingletonMono<GameDataManager>.instance.DiamondAdsRemain--;
				
				SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.WATCH_VIDEO.ToString(), "Type", "FREE_DIAMOND");
			}
			// Re-evaluated after every outcome, so the button disables once DiamondAdsRemain
			// reaches 0.
			OnAdsAvailable(SingletonMono<AdsManager>.instance.IsVideoAvaiable());
		}
	}
}
