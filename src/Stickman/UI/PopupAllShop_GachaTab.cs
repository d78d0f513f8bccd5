/*
 * Runs the chest tab of the shop, which has three chests that can be opened with a free-chest
 * credit, with diamonds, or (for chest 0) by watching a rewarded video. Awake wires each chest's
 * buy and free buttons. OnEnable subscribes to diamond, free-gacha and ad-availability events, and
 * these lead into UpdateUI, which picks the free or buy button for each chest. The static
 * OpenChest rolls an item type and a rarity from the per-chest tables, tops up guaranteed
 * equipment rarities, passes the rewards to the open-chest popup, and then charges a free credit
 * or diamonds. The reward list is a shared static that is emptied after each opening.
 */
using AFramework;
using Stickman.Ads;
using Stickman.Config;
using Stickman.Game;
using Stickman.Manager;
using Stickman.Stat;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Globalization;

namespace Stickman.UI
{
	public class PopupAllShop_GachaTab : PopupAllShop_BaseTab
	{
		public enum GachaRarity
		{
			Normal,
			Rare,
			Epic,
			Legend,
			NUM
		}

		public enum GachaType
		{
			Gold,
			Piece,
			Equipment,
			IntanstKill,
			NUM
		}

		/// <summary>
		/// One rolled reward. Data depends on Type: a gold amount for Gold, a hero id for Piece,
		/// the generated equipment for Equipment, and nothing for IntanstKill.
		/// </summary>
		public struct GachaItem
		{
			public GachaRarity Rariry;

			public GachaType Type;

			public object Data;
		}

		public LocalizedText FreeCountdownText;

		public Button[] BuyButton;

		public Text[] PriceText;

		public Button[] FreeButton;

		/// <summary>
		/// Count labels inside each free button, found in Awake and set to the remaining free-chest
		/// count by UpdateUI.
		/// </summary>
		private LocalizedText[] FreeText;

		/// <summary>
		/// Chest names sent as the ChestType field of the open-chest tracking event, indexed by
		/// chest id 0 to 2.
		/// </summary>
		private static string[] ChestTypeList = new string[3]
		{
			"Wooden_Chest",
			"Gold_Chest",
			" Legendary_Chest "
		};

		/// <summary>
		/// Number of rewards rolled per chest, indexed by chest id.
		/// </summary>
		private static int[] ChestItemNum = new int[3]
		{
			1,
			10,
			50
		};

		/// <summary>
		/// Diamond cost per chest. Awake also writes these onto the buy buttons, and UpdateUI
		/// compares them against the diamond balance.
		/// </summary>
		private static int[] ChestPrices = new int[3]
		{
			35,
			300,
			1500
		};

		/// <summary>
		/// Minimum equipment count per rarity (Normal, Rare, Epic, Legend) for each chest: chest 1
		/// promises one Epic, chest 2 one Legend, and chest 0 nothing. OpenChest makes up any
		/// shortfall after rolling.
		/// </summary>
		private static int[][] GuaranteedEquipments = new int[3][]
		{
			new int[4],
			new int[4]
			{
				0,
				0,
				1,
				0
			},
			new int[4]
			{
				0,
				0,
				0,
				1
			}
		};

		/// <summary>
		/// Per-chest weights out of 100 for the item type, in GachaType order Gold, Piece,
		/// Equipment, IntanstKill; every row sums to 100.
		/// </summary>
		private static int[][] GachaTypePercent = new int[3][]
		{
			new int[4]
			{
				50,
				15,
				30,
				5
			},
			new int[4]
			{
				55,
				15,
				25,
				5
			},
			new int[4]
			{
				60,
				15,
				20,
				5
			}
		};

		/// <summary>
		/// Per-chest equipment rarity weights out of 1000, in GachaRarity order, read by
		/// RandomRariryEquipment.
		/// </summary>
		private static int[][] GachaEquipmentRarityPercent = new int[3][]
		{
			new int[4]
			{
				900,
				94,
				5,
				1
			},
			new int[4]
			{
				790,
				150,
				50,
				1
			},
			new int[4]
			{
				790,
				150,
				50,
				1
			}
		};

		public static int[] GachaPieceNum = new int[4]
		{
			1,
			2,
			4,
			8
		};

		/// <summary>
		/// Shared scratch list for OpenChest. It must be empty when OpenChest starts, because the
		/// guarantee bookkeeping reads mRewardList[j] as the item just added.
		/// </summary>
		private static List<GachaItem> mRewardList = new List<GachaItem>();

		/// <summary>
		/// There is no range check, so chest must be 0, 1 or 2.
		/// </summary>
		public static int GetChestPrices(int chest)
		{
			return ChestPrices[chest];
		}

		/// <summary>
		/// Binds each chest's buttons once. The chest 0 buy button plays a rewarded video instead
		/// of spending diamonds. The other buy buttons and all free buttons open the chest at once,
		/// and OpenChest decides whether a free credit or diamonds pay for it.
		/// </summary>
		private void Awake()
		{
			FreeText = new LocalizedText[FreeButton.Length];
			for (int i = 0; i < BuyButton.Length; i++)
			{
				FreeText[i] = FreeButton[i].GetComponentInChildren<LocalizedText>();
				BuyButton[i].GetComponentInChildren<Text>().text = ChestPrices[i].ToString();
				// Clears listeners so the bindings below are the only ones on the buy button.
				BuyButton[i].onClick.RemoveAllListeners();
				// Copy of the loop index for the lambdas; capturing i directly would give every
				// button the final value of i.
				int chestId = i;
				if (i == 0)
				{
					BuyButton[i].onClick.AddListener(delegate
					{
						SingletonMono<AdsManager>.instance.ShowVideo(OnAdsVideoEnd);
					});
				}
				else
				{
					BuyButton[i].onClick.AddListener(delegate
					{
						OpenChest(chestId);
						UpdateUI();
					});
				}
				FreeButton[i].onClick.AddListener(delegate
				{
					OpenChest(chestId);
					UpdateUI();
				});
			}
		}

		/// <summary>
		/// Each subscription here is undone in OnDisable. The direct calls bring the ad button and
		/// chest buttons up to date without waiting for an event.
		/// </summary>
		private void OnEnable()
		{
			SingletonMono<GameDataManager>.instance.EventOnDiamondUpdated += OnDiamondUpdated;
			SingletonMono<GameDataManager>.instance.EventOnFreeGacha += UpdateUI;
			SingletonMono<AdsManager>.instance.RegisterAdsVideoAvaiable(OnAdsAvailable);
			OnAdsAvailable(SingletonMono<AdsManager>.instance.IsVideoAvaiable());
			UpdateUI();
		}

		private void OnDisable()
		{
			SingletonMono<GameDataManager>.instance.EventOnDiamondUpdated -= OnDiamondUpdated;
			SingletonMono<GameDataManager>.instance.EventOnFreeGacha -= UpdateUI;
			SingletonMono<AdsManager>.instance.UnregisterAdsVideoAvaiable(OnAdsAvailable);
		}

		/// <summary>
		/// Shows the time until the next free gacha only while no free chest remains today and
		/// server time is known. Example: 3725 seconds left gives 1 hour, floor(125 / 60) = 2
		/// minutes and ceil(5) = 5 seconds.
		/// </summary>
		private void Update()
		{
			if (SingletonMono<GameDataManager>.instance.GetDailyFreeChest() == 0 && SingletonMono<TimeServer>.instance.IsServerTime)
			{
				// NextFreeGacha is stored as text and parsed with the invariant culture, so it
				// must be in a format that culture accepts.
				double secondsLeft = (DateTime.Parse(SingletonMono<GameDataManager>.instance.NextFreeGacha, CultureInfo.InvariantCulture) - SingletonMono<TimeServer>.instance.CurrentDateTime).TotalSeconds;
				FreeCountdownText.gameObject.SetActive(true);
				FreeCountdownText.Parse(Mathf.FloorToInt((float)(secondsLeft / 3600.0)), Mathf.FloorToInt((float)(secondsLeft % 3600.0) / 60f), Mathf.CeilToInt((float)(secondsLeft % 60.0)));
			}
			else
			{
				FreeCountdownText.gameObject.SetActive(false);
			}
		}

		private void OnDiamondUpdated()
		{
			UpdateUI();
		}

		/// <summary>
		/// For each chest, shows the free button with its remaining credits when there are any, and
		/// otherwise the buy button. Chests 1 and 2 are greyed and disabled when diamonds fall
		/// short of the price. The chest 0 buy button is left to OnAdsAvailable, since that chest
		/// is paid by video.
		/// </summary>
		private void UpdateUI()
		{
			BigInteger diamond = SingletonMono<GameDataManager>.instance.GetCurrentDiamond();
			for (int i = 0; i < BuyButton.Length; i++)
			{
				int freeChest = SingletonMono<GameDataManager>.instance.GetFreeChest(i);
				if (freeChest <= 0)
				{
					if (i != 0)
					{
						bool canAfford = diamond >= ChestPrices[i];
						BuyButton[i].image.material = (canAfford ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial);
						BuyButton[i].interactable = canAfford;
					}
					BuyButton[i].gameObject.SetActive(true);
					FreeButton[i].gameObject.SetActive(false);
				}
				else
				{
					FreeText[i].Parse(freeChest);
					BuyButton[i].gameObject.SetActive(false);
					FreeButton[i].gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Rolls ChestItemNum[chestType] rewards, shows them, then pays for them. With mapReward
		/// true nothing is charged. Otherwise a free credit is used if one exists, and if not, the
		/// chest price is deducted in diamonds. The achievement counter and the open-chest tracking
		/// event fire either way.
		/// </summary>
		public static void OpenChest(int chestType, bool mapReward = false)
		{
			int itemCount = ChestItemNum[chestType];
			// True when both hero equipment lists are empty; the first roll is then forced to
			// Equipment.
			bool noEquipmentYet = (SingletonMono<InventoryManager>.instance.GetHeroEquipments(0).Count + SingletonMono<InventoryManager>.instance.GetHeroEquipments(1).Count) <= 0;
			// Working copy of the guarantee row, so the static table itself is never decremented.
			int[] guaranteedLeft = new int[4];
			for (int i = 0; i < GuaranteedEquipments[chestType].Length; i++)
			{
				guaranteedLeft[i] = GuaranteedEquipments[chestType][i];
			}
			for (int j = 0; j < itemCount; j++)
			{
				GachaType type = GachaType.Gold;
				// Weighted pick: each weight is subtracted until the roll falls inside one.
				// Example for chest 0 with roll 70: 70 - 50 = 20, 20 - 15 = 5, and 5 < 30 selects
				// Equipment.
				int roll = UnityEngine.Random.Range(0, 100);
				for (int k = 0; k < GachaTypePercent[chestType].Length; k++)
				{
					// This check sits inside the loop but breaks on the first pass. It overrides
					// only one item's roll and then switches itself off for the rest.
					if (noEquipmentYet)
					{
						type = GachaType.Equipment;
						noEquipmentYet = false;
						break;
					}
					if (roll < GachaTypePercent[chestType][k])
					{
						type = (GachaType)k;
						break;
					}
					roll -= GachaTypePercent[chestType][k];
				}
				mRewardList.Add(GenerateItem(type, chestType));
				if (type == GachaType.Equipment)
				{
					// Each rolled equipment counts against the guarantee for its rarity. Counts
					// may go below zero, which the top-up loop treats as met.
					guaranteedLeft[(int)mRewardList[j].Rariry]--;
				}
			}
			// Top-up step. For each rarity still owed, the first non-equipment reward is removed
			// and equipment of that rarity is appended, so the item count is unchanged. Example:
			// chest 1 with no Epic rolled still owes one, so one gold, piece or instant-kill
			// reward becomes an Epic. If every reward is already equipment, the owed item is
			// skipped.
			for (int l = 0; l < guaranteedLeft.Length; l++)
			{
				if (guaranteedLeft[l] > 0)
				{
					for (int m = 0; m < guaranteedLeft[l]; m++)
					{
						int replaceIndex = mRewardList.FindIndex((GachaItem x) => x.Type != GachaType.Equipment);
						if (replaceIndex < 0)
						{
							continue;
						}
						mRewardList.RemoveAt(replaceIndex);
						mRewardList.Add(GenerateEquipment((GachaRarity)l));
					}
				}
			}
			// The list is cleared right after the popup call returns, ready for the next opening.
			PopupOpenChest.Open(mRewardList);
			mRewardList.Clear();
			Singleton<AchievementManager>.instance.AchievementAdd(4, 1L);
			if (!mapReward)
			{
				// Free credits are spent before diamonds. The ad path relies on this by adding a
				// credit just before calling OpenChest.
				if (SingletonMono<GameDataManager>.instance.GetFreeChest(chestType) > 0)
				{
					SingletonMono<GameDataManager>.instance.UseFreeChest(chestType);
				}
				else
				{
					SingletonMono<GameDataManager>.instance.UseDiamond(ChestPrices[chestType]);
					SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", $"ChestPrices_{chestType}");
				}
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["ChestType"] = ChestTypeList[chestType];
			dictionary["MapLevel"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
			SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.OPEN_CHEST.ToString(), dictionary);
		}

		private static GachaItem GenerateItem(GachaType type, int chestType)
		{
			GachaItem result = default(GachaItem);
			result.Type = type;
			switch (type)
			{
			case GachaType.Gold:
				// Gold is EnemyGold times a random multiplier from 100 to 200 inclusive, because
				// the integer Range upper bound is exclusive.
				result.Data = Singleton<StagesManager>.instance.EnemyGold * UnityEngine.Random.Range(100, 201);
				result.Rariry = GachaRarity.Normal;
				break;
			case GachaType.IntanstKill:
				result.Rariry = GachaRarity.Rare;
				break;
			case GachaType.Piece:
			{
				// Picks a random hero that can still evolve. The piece is Rare, except hero id 5,
				// which is marked Legend. When every hero is at max evolution, the whole result is
				// replaced by an equipment item, so Type becomes Equipment too.
				Dictionary<int, HeroLogic>.ValueCollection values = Singleton<HeroesManager>.instance.Heroes.Values;
				List<int> list = new List<int>();
				foreach (HeroLogic item in values)
				{
					if (!item.IsMaxEvol())
					{
						list.Add(item.CharacterInfo.id);
					}
				}
				if (list.Count > 0)
				{
					result.Data = list[UnityEngine.Random.Range(0, list.Count)];
					result.Rariry = GachaRarity.Rare;
					if ((int)result.Data == 5)
					{
						result.Rariry = GachaRarity.Legend;
					}
				}
				else
				{
					result = GenerateEquipment(RandomRariryEquipment(chestType));
				}
				break;
			}
			case GachaType.Equipment:
				result.Rariry = RandomRariryEquipment(chestType);
				result.Data = SingletonMono<InventoryManager>.instance.GenerateEquipment((int)result.Rariry);
				break;
			}
			return result;
		}

		private static GachaItem GenerateEquipment(GachaRarity rarity)
		{
			GachaItem result = default(GachaItem);
			result.Type = GachaType.Equipment;
			result.Rariry = rarity;
			result.Data = SingletonMono<InventoryManager>.instance.GenerateEquipment((int)result.Rariry);
			return result;
		}

		/// <summary>
		/// Weighted pick over the rarity row out of 1000. Example for chest 0 with roll 995: 995 -
		/// 900 = 95, 95 - 94 = 1, and 1 &lt; 5 gives Epic. A roll past the row total returns
		/// Normal.
		/// </summary>
		private static GachaRarity RandomRariryEquipment(int chestType)
		{
			int roll = UnityEngine.Random.Range(0, 1000);
			for (int i = 0; i < GachaEquipmentRarityPercent[chestType].Length; i++)
			{
				if (roll < GachaEquipmentRarityPercent[chestType][i])
				{
					return (GachaRarity)i;
				}
				roll -= GachaEquipmentRarityPercent[chestType][i];
			}
			return GachaRarity.Normal;
		}

		/// <summary>
		/// The same weighted type pick as in OpenChest, but without the first-equipment override.
		/// </summary>
		private static GachaType GenerateItemType(int chestType)
		{
			int roll = UnityEngine.Random.Range(0, 100);
			for (int i = 0; i < 4; i++)
			{
				if (roll < GachaTypePercent[chestType][i])
				{
					return (GachaType)i;
				}
				roll -= GachaTypePercent[chestType][i];
			}
			return GachaType.Gold;
		}

		/// <summary>
		/// Only the video-paid chest 0 button follows ad availability; it is disabled and grey
		/// while no video can be shown.
		/// </summary>
		private void OnAdsAvailable(bool available)
		{
			BuyButton[0].interactable = available;
			BuyButton[0].image.material = (available ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial);
		}

		/// <summary>
		/// When a video completes, grants one chest 0 credit and opens the chest, and OpenChest
		/// then spends that credit instead of diamonds. On any error the button is refreshed from
		/// current availability.
		/// </summary>
		private void OnAdsVideoEnd(AdsManager.AdsVideoEndError error)
		{
			if (error == AdsManager.AdsVideoEndError.None)
			{
				SingletonMono<GameDataManager>.instance.AddFreeChest(0, 1);
				OpenChest(0);
				UpdateUI();
				SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.WATCH_VIDEO.ToString(), "Type", "Chest");
			}
			else
			{
				OnAdsAvailable(SingletonMono<AdsManager>.instance.IsVideoAvaiable());
			}
		}
	}
}
