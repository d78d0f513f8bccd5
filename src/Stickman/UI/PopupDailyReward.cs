/*
 * Shows a 30-day reward calendar where today's reward is claimed directly or, after a video
 * watched to its end, at double, and counts down to the next claim. Start clones 30 cells, hides
 * the prefab and calls InitUI, which paints icons, amounts and frames from the manager's list and
 * hooks both buttons. UpdateUI greys claimed days, marks today and sets button states, rerunning
 * after each claim and on ad-availability changes. Update ticks a local copy of the remaining time
 * on today's label and redraws once it runs out.
 */
using UnityEngine;
using AFramework;
using UnityEngine.UI;
using Stickman.Manager;
using System;
using System.Collections.Generic;
using Stickman.Ads;

namespace Stickman.UI
{
	public	class	PopupDailyReward	: PopupBase
	{
		public PopupDailyReward_Item ItemPrefab;
		public Transform Content;
		public Button ClaimButton;
        public Button VideoButton;

		private List<PopupDailyReward_Item> mItemsList = new List<PopupDailyReward_Item>();

        /// <summary>
        /// Seconds until the next claim, copied from the manager in UpdateUI and counted down
        /// locally in Update.
        /// </summary>
        private double mRemainTime;
        /// <summary>
        /// Today's cooldown label while a countdown runs; null when the reward can be claimed,
        /// which stops Update.
        /// </summary>
        private Text	CurrentCooldown;

		private void Start()
		{
			mItemsList.Clear();
			// Always 30 cells; InitUI indexes them by the manager's reward list, which may hold no
			// more than 30 entries.
			for (int i = 0; i < 30; ++i)
			{
				mItemsList.Add(Instantiate(ItemPrefab, Content));
			}
			ItemPrefab.gameObject.SetActive(false);

			InitUI();
		}

        private void OnEnable()
        {
            // Availability changes only redraw while the popup is enabled.
            AdsManager.instance.RegisterAdsVideoAvaiable(OnAdsAvaiable);
        }

        private void OnDisable()
        {
            AdsManager.instance.UnregisterAdsVideoAvaiable(OnAdsAvaiable);
        }

        private void OnAdsAvaiable(bool result)
        {
            UpdateUI();
        }

        private void InitUI()
		{
			var list = DailyRewardManager.instance.GetDailyRewardList();

			// Claimed days wrap every 30: after 31 claims only cell 0 is checked.
			int currentCountDay = DailyRewardManager.instance.GetClaimedDay() % 30;
			for (int i = 0; i < list.Count; ++i)
			{
				PopupDailyReward_Item item = mItemsList[i];
				DailyRewardManager.DailyReward reward = list[i];

                // Set icon size
                item.RewardImage.transform.localScale = Vector3.one;
				Sprite icon = null;
				switch (reward.Type)
				{
					case DailyRewardManager.eDailyRewardType.Diamond:
						icon = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Diamond.png");
                        // Set icon size
                        item.RewardImage.transform.localScale = Vector3.one * 0.5f;
                        break;

					case DailyRewardManager.eDailyRewardType.Gold:
						icon = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Gold.png");

						// Set icon size
						item.RewardImage.transform.localScale = Vector3.one * 0.5f;
						break;

					case DailyRewardManager.eDailyRewardType.RareChest:
						icon = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Chest_1.png");
						break;

					case DailyRewardManager.eDailyRewardType.WoodenChest:
						icon = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Chest_0.png");
						break;

					case DailyRewardManager.eDailyRewardType.LegendChest:
						icon = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Chest_2.png");
						break;

					case DailyRewardManager.eDailyRewardType.RainGold:
						icon = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/MenuData/DiamondSkill/rain_gold.png");
						break;

					case DailyRewardManager.eDailyRewardType.InstantKill:
						icon = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/MenuData/DiamondSkill/Die_all.png");
						break;
				}
				item.RewardImage.sprite = icon;

                // Shows the doubled count when double-daily is on, e.g. Num 50 shows x100; the
                // video's extra doubling is not shown.
                item.NumText.text = "x" + (reward.Num * (GameDataManager.instance.IsDoubleDaily() ? 2 : 1));

                if (i < currentCountDay)
				{
					item.CheckIconImage.gameObject.SetActive(true);
				}
				else
				{
					item.CheckIconImage.gameObject.SetActive(false);
				}

				// Frame picked by enum order: every type declared up to Gold gets one frame,
				// LegendChest another, the rest a third.
				if (reward.Type <= DailyRewardManager.eDailyRewardType.Gold)
				{
					item.GetComponent<Image>().sprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/MenuData/DailyReward/LucGiacXanh.png");
				}
				else if (reward.Type == DailyRewardManager.eDailyRewardType.LegendChest)
				{
					item.GetComponent<Image>().sprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/MenuData/DailyReward/LucGiacVang.png");
				}
				else
				{
					item.GetComponent<Image>().sprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/MenuData/DailyReward/LucGiacTim.png");
				}
			}

			// InitUI runs once from Start, so each button gets its listener once.
			ClaimButton.onClick.AddListener(() =>
			{
				DailyRewardManager.instance.ClaimReward((GameDataManager.instance.IsDoubleDaily()?2:1));
				UpdateUI();
			});

            VideoButton.onClick.AddListener(() => {
                if (AdsManager.instance.IsVideoAvaiable())
                {
                    AdsManager.instance.ShowVideo((AdsManager.AdsVideoEndError adsResult) =>
                    {
                        // The video claim, paid only for a video watched to its end, is twice the
                        // normal claim, with the double-daily bonus stacked on top: 2, or 4 when
                        // doubled.
                        if (adsResult == AdsManager.AdsVideoEndError.None)
                            DailyRewardManager.instance.ClaimReward(2*(GameDataManager.instance.IsDoubleDaily() ? 2 : 1));
                        UpdateUI();
                    });
                    // Disabled as soon as a video starts so it cannot be started twice; UpdateUI
                    // in the callback sets it again.
                    VideoButton.interactable = false;
                }
                else
                {
                    // The pushed PopupOk is cast to PopupYesNo to show the no-video message.
                    var popup = PopUpManager.instance.PushPopup("PopupOk") as PopupYesNo;
                    popup.Init(LocalizationManager.instance.GetLocalizedValue("TXT_NO_VIDEO"));
                }
            });

			UpdateUI();
		}

		/// <summary>
		/// Sorts cells into three states against the wrapped day count: claimed days greyed and
		/// checked, today in colour with its cooldown label, later days plain.
		/// </summary>
		private void UpdateUI()
		{
			ClaimButton.interactable = DailyRewardManager.instance.HaveRewardToClaim();
            mRemainTime = DailyRewardManager.instance.GetRemainTime();

            int currentCountDay = DailyRewardManager.instance.GetClaimedDay() % 30;
			for (int i = 0; i < mItemsList.Count; ++i)
			{
				PopupDailyReward_Item item = mItemsList[i];

				if (i < currentCountDay)
				{
					item.GetComponent<Image>().material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
					item.RewardImage.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;

					item.CheckIconImage.gameObject.SetActive(true);
                    item.CooldownText.gameObject.SetActive(false);
                }
				else if (currentCountDay == i)
				{
					item.GetComponent<Image>().material = null;
					item.RewardImage.material = null;


					// Today's label is kept for Update's countdown, unless a reward is already
					// claimable, when it shows the ready text and is dropped.
					CurrentCooldown = item.CooldownText;
                    item.CooldownText.gameObject.SetActive(true);
					if (DailyRewardManager.instance.HaveRewardToClaim())
                    {
						CurrentCooldown.text = LocalizationManager.instance.GetLocalizedValue("TXT_CAN_CLAIM");
						CurrentCooldown = null;
                    }
				}
				else
				{
					item.GetComponent<Image>().material = null;
					item.RewardImage.material = null;

					item.CheckIconImage.gameObject.SetActive(false);
					item.CooldownText.gameObject.SetActive(false);
				}
			}

            // The video button works only with a video ready and a reward waiting; otherwise it is
            // greyed.
            if (AdsManager.instance.IsVideoAvaiable())
            {
                VideoButton.interactable = DailyRewardManager.instance.HaveRewardToClaim();
                VideoButton.image.material = null;
            }
            else
            {
                VideoButton.interactable = false;
                VideoButton.image.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            }
		}

		private void Update()
		{
            if (CurrentCooldown == null)
            {
                return;
            }

            // A negative time means the countdown already finished.
            if (mRemainTime < 0)
            {
                return;
            }

            mRemainTime -= Time.deltaTime;

            if (mRemainTime < 0)
            {
                CurrentCooldown.gameObject.SetActive(true);
                CurrentCooldown.text = "Can claim!!";
                CurrentCooldown = null;
                // The buttons and the day's text follow the manager again.
                UpdateUI();
                return;
            }

            // Splits seconds into clock parts: 3725.4 s gives 1 hour, 2 minutes and 5 seconds,
            // shown as 01:02:05.
            int hour = (int)(mRemainTime / 3600);
            int minute = ((int)(mRemainTime / 60)) % 60;
            int second = (int)(mRemainTime - (hour * 3600) - (minute * 60));

            CurrentCooldown.text = string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
		}
	}
}
