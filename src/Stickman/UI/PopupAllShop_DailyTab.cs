/*
 * Daily shop tab where each item slot matches the hero at the same index and grants one hero piece
 * (relic) per completed rewarded video. The per-hero remaining counts come from GameDataManager.
 * Start wires the buttons, and UpdateUI redraws the slots when ad availability changes and after
 * each video.
 */
using UnityEngine;

using UnityEngine.UI;

using AFramework;
using AFramework.UI;
using AFramework.UI.ExtendScrollView;

using Stickman.Manager;
using Stickman.Ads;
using Stickman.Config;
using Stickman.Game;

namespace Stickman.UI
{
	public class PopupAllShop_DailyTab : PopupAllShop_BaseTab
	{
		public PopupAllShop_DailyTab_Item[] DailyItem;

		void Start()
		{
			for (int i = 0; i < DailyItem.Length; ++i)
			{
				// Per-iteration copy so each button's lambda keeps its own hero index.
				var local = i;
				DailyItem[local].ItemButton.onClick.RemoveAllListeners();
				DailyItem[local].ItemButton.onClick.AddListener(() =>
				{
					SingletonMono<AdsManager>.instance.ShowVideo((result) => 
						{ 
							// Grants and counts down only when the video completed and the hero is
							// unlocked. A failed video still redraws the slots.
							if (result == AdsManager.AdsVideoEndError.None && Singleton<HeroesManager>.instance.IsHeroUnlocked(local))
				            {
				                Singleton<HeroesManager>.instance.GetHero(local).GainRelic(1);
				                SingletonMono<GameDataManager>.instance.DailyItemRemain()[local] -= 1;
				            }
				            UpdateUI();
						} );
				});
			}
		}

		void OnEnable()
        {
            SingletonMono<AdsManager>.instance.RegisterAdsVideoAvaiable(OnAdsAvailable);
			// Draws the current state immediately on enable instead of waiting for the next
			// availability callback.
			OnAdsAvailable(SingletonMono<AdsManager>.instance.IsVideoAvaiable());
        }

        void OnDisable()
        {
            SingletonMono<AdsManager>.instance.UnregisterAdsVideoAvaiable(OnAdsAvailable);
        }

		void UpdateUI()
		{
			var remains = SingletonMono<GameDataManager>.instance.DailyItemRemain();
			for (int i = 0; i < DailyItem.Length; ++i)
			{
				var dailyItem = DailyItem[i];
				// Hidden by default and shown only when every check below passes.
				dailyItem.gameObject.SetActive(false);

				// Skips locked heroes and indexes with no remaining-count entry; the Count check
				// also keeps remains[i] in range.
				if (!Singleton<HeroesManager>.instance.IsHeroUnlocked(i) || i >= remains.Count)
					continue;
				var hero = Singleton<HeroesManager>.instance.GetHero(i);
				// Heroes with a negative unlock price are never offered here.
				if (hero.CharacterInfo.UnlockPrice < 0)
					continue;

				dailyItem.gameObject.SetActive(true);
				dailyItem.ItemName.text = hero.CharacterInfo.Name + " Piece";
				dailyItem.ItemImage.sprite = ResourceManager.Load<Sprite>(hero.CharacterInfo.HeroAvatarPath + "0_Round.png");
				// Clickable only while a video is ready and this hero still has pieces left for
				// the day.
				dailyItem.ItemButton.interactable = SingletonMono<AdsManager>.instance.IsVideoAvaiable() && remains[i] > 0;
				dailyItem.RemainText.text = string.Format("Remain: {0}", remains[i]);
			}
		}

		void OnAdsAvailable(bool available)
		{
			UpdateUI();
		}
	}
}
