/*
 * Shows one booster upgrade, gold or fairy, that is paid for by watching rewarded videos. Static
 * tables give the bonus and the video count for each level, and the next level is the stored level
 * plus one. The buy button opens a yes/no popup showing how many videos remain; after confirmation
 * a video plays, and each completed video adds one to a counter on GameDataManager until the price
 * is reached and the booster upgrades. UpdateUI redraws the text and button state and hides the
 * object until its tutorial gate is passed. It runs on diamond updates, on ad availability changes
 * and after each video.
 */
using UnityEngine;
using AFramework;
using AFramework.UI;

using Stickman.Manager;
using Stickman.Ads;

namespace Stickman.UI
{
	// Handle Each Booster Upgrade
	public class BoosterUpgradeTemplate : UIBehaviour
	{
		public enum eBoosterType { Gold, Fairy };

		/// <summary>
		/// Indexed by level, with index 0 unused as zero; the array length caps the level, so gold
		/// tops out at 10 and fairy at 5. Each bonus is formatted into the description as {0}.
		/// </summary>
		static int[] GoldBonus = new int[] { 0, 10, 10, 10, 20, 30, 50, 70, 100, 150, 200 };
		/// <summary>
		/// Number of completed videos needed to reach each level; must be at least as long as the
		/// matching bonus table because both are read with the same index.
		/// </summary>
		static int[] GoldPrice = new int[] { 0, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 };

        static int[] FairyBonus = new int[] { 0, 10, 20, 30, 40, 50 };
        static int[] FairyPrice = new int[] { 0, 5, 5, 5, 5, 5 };

		/// <summary>
		/// No bounds check: a level below 0 or at or past the table length throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static int GetBoosterGoldBonus(int level)
		{
			return GoldBonus[level];
		}

		public static int GetBoosterFairyBonus(int level)
		{
			return FairyBonus[level];
		}

		/// <summary>
		/// True when either booster has a next level left and its tutorial is complete. For
		/// example, a stored gold level of 10 gives 11, which equals GoldBonus.Length, so gold no
		/// longer counts.
		/// </summary>
		public static bool IsBoosterAvailable()
		{
			var goldLevel = SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel() + 1;
			var fairyLevel = SingletonMono<GameDataManager>.instance.GetBoosterFairyLevel() + 1;
			if (SingletonMono<TutorialManager>.instance.IsCompleteTutorial(16) && goldLevel < GoldBonus.Length)
				return true;

			if (SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)ETutorial.Click_Fairy) && fairyLevel < FairyBonus.Length)
				return true;

			return false;
		}

		public BoosterUpgradeTemplate.eBoosterType BoosterType;
		public UnityEngine.UI.Text DescriptionText;
		public UnityEngine.UI.Button BuyButton;
		public GameObject MaxObject;

		void Awake()
		{
			BuyButton.onClick.AddListener(() =>
			{
				int level = 0;
				// Stays int.MaxValue only if BoosterType matches neither case.
				int price = int.MaxValue;
				int watched = 0;
				switch (BoosterType)
				{
					case eBoosterType.Gold:
						level = SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel()+1;
						if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(16))
							return;
						if (level >= BoosterUpgradeTemplate.GoldBonus.Length)
							return;

						price = BoosterUpgradeTemplate.GoldPrice[level];
						watched = SingletonMono<GameDataManager>.instance.BoosterGoldAdsWatched;
						break;
					case eBoosterType.Fairy:
						level = SingletonMono<GameDataManager>.instance.GetBoosterFairyLevel()+1;
						if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)ETutorial.Click_Fairy))
							return;
						if (level >= BoosterUpgradeTemplate.FairyBonus.Length)
							return;
						
						price = BoosterUpgradeTemplate.FairyPrice[level];
						watched = SingletonMono<GameDataManager>.instance.BoosterFairyAdsWatched;
						break;
				}

				var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupYesNo", null) as PopupYesNo;
				// Shows the videos still needed: price 5 with 3 already watched displays 2.
				popup.Init(string.Format(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_WATCH_TO_UPGRADE"), (price - watched)), (result) =>
				{
					if (result)
					{
						if (SingletonMono<AdsManager>.instance.IsVideoAvaiable())
						{
							SingletonMono<AdsManager>.instance.ShowVideo((adsResult) =>
							{
								if (adsResult == AdsManager.AdsVideoEndError.None)
								{
									if (BoosterType == eBoosterType.Gold)
									{
										SingletonMono<GameDataManager>.instance.BoosterGoldAdsWatched += 1;
										// Example: price 5 and counter 4 becomes 5, which reaches
										// the price, so 5 is subtracted back to 0 and the booster
										// upgrades. Subtracting instead of resetting keeps any
										// surplus.
										if (SingletonMono<GameDataManager>.instance.BoosterGoldAdsWatched >= price)
										{
											SingletonMono<GameDataManager>.instance.BoosterGoldAdsWatched -= price;
											SingletonMono<GameDataManager>.instance.UpgradeBooster(BoosterType);
										}
									}
									else
									{
										SingletonMono<GameDataManager>.instance.BoosterFairyAdsWatched += 1;
										if (SingletonMono<GameDataManager>.instance.BoosterFairyAdsWatched >= price)
										{
											SingletonMono<GameDataManager>.instance.BoosterFairyAdsWatched -= price;
											SingletonMono<GameDataManager>.instance.UpgradeBooster(BoosterType);
										}
									}
								}

								// Runs on every ad result, including failures, so the grey
								// material follows the current video availability.
								UpdateUI();
							});
						}
						else
						{
							var popup2 = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk", null) as PopupYesNo;
							// A null callback means closing this notice does nothing further.
							popup2.Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_NO_VIDEO"), null);
						}
					}
				});
			});
		}

		void OnEnable()
		{
			// Must stay paired with the removal in OnDisable; otherwise a disabled template would
			// keep redrawing on diamond events.
			SingletonMono<GameDataManager>.instance.EventOnDiamondUpdated += UpdateUI;
			SingletonMono<AdsManager>.instance.RegisterAdsVideoAvaiable(OnAdsAvailable);
		}

		void OnDisable()
		{
			SingletonMono<GameDataManager>.instance.EventOnDiamondUpdated -= UpdateUI;
			SingletonMono<AdsManager>.instance.UnregisterAdsVideoAvaiable(OnAdsAvailable);
		}

		void OnAdsAvailable(bool available)
		{
			UpdateUI();
		}

		public void UpdateUI()
		{
			var level = 0;
			var price = int.MaxValue;
			switch (BoosterType)
			{
				case eBoosterType.Gold:
					level = SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel()+1;
					if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(16))
					{
						// Deactivating here fires OnDisable, which unsubscribes both handlers, so
						// only an outside call to UpdateUI can show the object again.
						gameObject.SetActive(false);
						return;
					}
					if (level >= BoosterUpgradeTemplate.GoldBonus.Length)
					{
						// Clamps to the last index so the tables can still be read at max level.
						// For example, stored gold level 10 gives 11, clamped to 10, which shows
						// bonus 200.
						level = BoosterUpgradeTemplate.GoldBonus.Length - 1;
						BuyButton.gameObject.SetActive(false);
					}
					else
						BuyButton.gameObject.SetActive(true);

					price = BoosterUpgradeTemplate.GoldPrice[level];

					var goldText = SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_GOLDBOOSTER_BONUS1");
					// Level 1 shows only the first line, level 2 adds the second, and level 3 and
					// above add the third. All lines share the single {0} argument.
					if (level > 1)
					{
						goldText += "\n";
						goldText += SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_GOLDBOOSTER_BONUS2");
					}

					if (level > 2)
					{
						goldText += "\n";
						goldText += SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_GOLDBOOSTER_BONUS3");
					}

					DescriptionText.text = string.Format(goldText, BoosterUpgradeTemplate.GoldBonus[level]);
					break;
				case eBoosterType.Fairy:
					level = SingletonMono<GameDataManager>.instance.GetBoosterFairyLevel()+1;
					if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)ETutorial.Click_Fairy))
					{
						gameObject.SetActive(false);
						return;
					}
					if (level >= BoosterUpgradeTemplate.FairyBonus.Length)
					{
						level = BoosterUpgradeTemplate.FairyBonus.Length - 1;
						BuyButton.gameObject.SetActive(false);
					}
					else
						BuyButton.gameObject.SetActive(true);

					price = BoosterUpgradeTemplate.FairyPrice[level];
					DescriptionText.text = string.Format(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_FAIRYBOOSTER_BONUS"), BoosterUpgradeTemplate.FairyBonus[level]);
					break;
			}

			if (!SingletonMono<AdsManager>.instance.IsVideoAvaiable())
				BuyButton.image.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
			else
				BuyButton.image.material = null;

			// MaxObject is shown exactly when the buy button is hidden, meaning the top level is
			// reached.
			MaxObject.SetActive(!BuyButton.gameObject.activeSelf);
			// Reactivating fires OnEnable when the object was inactive, which subscribes the
			// handlers again.
			gameObject.SetActive(true);
		}
	}
}
