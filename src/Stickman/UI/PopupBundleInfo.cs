/*
 * Popup that lists a bundle's contents and buys it. LoadData is called after the popup is pushed:
 * it stores the package name, fills the price and activates one template per item. The buy button
 * starts a store purchase and stays disabled until the purchase succeeds or fails. On success, the
 * items granted come from the same bundle table the shop reads. The bundle is then marked bought,
 * data is saved, and the popup closes.
 */
using AFramework;
using Stickman.Config;
using Stickman.Game;
using Stickman.Manager;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Stickman.UI
{
	public class PopupBundleInfo : PopupBase
	{
		/// <summary>
		/// Values double as indexes into ItemTemplates. Chest0 to Chest2 map to chest ids 0 to 2 by
		/// subtracting 5.
		/// </summary>
		public enum eItemType
		{
			Hero,
			Gold,
			Diamond,
			AutoPermanent,
			DoublePermanent,
			Chest0,
			Chest1,
			Chest2,
			GoldRain,
			InstantKill,
			DoubleLogin
		}

		public class ItemData
		{
			public eItemType eType;

			/// <summary>
			/// An amount for most types; for Hero it packs evolution level * 10 + hero id.
			/// </summary>
			public int iValue;

			public ItemData(eItemType type, int value)
			{
				eType = type;
				iValue = value;
			}
		}

		public PopupBundleInfo_Item[] ItemTemplates;

		public Button BuyButton;

		public Text PriceText;

		private string mPackageName;

		private ItemData[] mItemData;

		protected override void Awake()
		{
			base.Awake();
			BuyButton.onClick.AddListener(delegate
			{
				// When store items are not loaded, a no-internet message is shown instead of
				// starting a purchase.
				if (!SingletonMono<IAPManager>.instance.IsItemLoaded)
				{
					PopupBase popupBase = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk");
					((PopupYesNo)popupBase).Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_NOINTERNET"), null);
				}
				else
				{
					SingletonMono<IAPManager>.instance.PurchaseItem(mPackageName);
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary["Time"] = Time.realtimeSinceStartup.ToString();
					dictionary["Level"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
					SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.STARTER_PACK.ToString(), dictionary);
					// Disabled to block repeat taps while the purchase is pending; re-enabled by
					// LoadData or by a failed purchase.
					BuyButton.interactable = false;
				}
			});
		}

		private void OnEnable()
		{
			OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
		}

		private void OnDisable()
		{
			OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
		}

		public void LoadData(string packageName, object[] args)
		{
			mPackageName = packageName;
			IAPManager.IAPPackageInfo iAPPackageInfo = SingletonMono<IAPManager>.instance.FindPackage(packageName);
			if (iAPPackageInfo != null)
			{
				PriceText.text = iAPPackageInfo.LocalCurrency + " " + iAPPackageInfo.LocalPrice;
			}
			else
			{
				PriceText.text = string.Empty;
			}
			BuyButton.interactable = true;
			// args must be the ItemData array of a BundleInfo; it is cast without a check.
			mItemData = (ItemData[])args;
			// All templates are hidden first, so only types present in this bundle are shown. Two
			// items of the same type share one template, and the later one's values win.
			for (int i = 0; i < ItemTemplates.Length; i++)
			{
				ItemTemplates[i].gameObject.SetActive(value: false);
			}
			for (int j = 0; j < mItemData.Length; j++)
			{
				PopupBundleInfo_Item popupBundleInfo_Item = ItemTemplates[(int)mItemData[j].eType];
				popupBundleInfo_Item.gameObject.SetActive(value: true);
				switch (mItemData[j].eType)
				{
				case eItemType.Hero:
				{
					// Example: 23 gives hero 3 at evolution 2. Star k is grey when the evolution
					// level is below k, so evolution 2 lights stars 0 to 2.
					int heroId = mItemData[j].iValue % 10;
					int evolutionLevel = mItemData[j].iValue / 10;
					Stickman.Game.CharacterInfo configHero = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHero(heroId);
					popupBundleInfo_Item.AmountText.text = configHero.Name;
					for (int k = 0; k < popupBundleInfo_Item.EvolStar.Length; k++)
					{
						popupBundleInfo_Item.EvolStar[k].material = ((evolutionLevel < k) ? SingletonMono<UIGlobalInfo>.instance.GreyMaterial : null);
					}
					UIGlobalInfo.UpdateUIHeroAnimation(popupBundleInfo_Item.HeroAnimation, configHero.Name, evolutionLevel);
					break;
				}
				// These types show their template only, with no amount text.
				case eItemType.AutoPermanent:
				case eItemType.DoublePermanent:
				case eItemType.DoubleLogin:
					break;
				default:
					popupBundleInfo_Item.AmountText.text = mItemData[j].iValue.ToString();
					break;
				}
			}
		}

		private void OnPurchaseSucceededEvent(OnePF.Purchase _purchase)
		{
			// Matches the purchased SKU to a known package. The popup closes afterwards whether or
			// not a package or bundle was found.
			IAPManager.IAPPackageInfo iAPPackageInfo = Array.Find(SingletonMono<IAPManager>.instance.Packages, (IAPManager.IAPPackageInfo x) => x.PackageID == _purchase.Sku);
			if (iAPPackageInfo != null)
			{
				BundleInfo bundlePack = PopupAllShop_PackageTab.GetBundlePack(iAPPackageInfo.PackageID);
				if (bundlePack != null)
				{
					ItemData[] data = bundlePack.Data;
					for (int i = 0; i < data.Length; i++)
					{
						switch (data[i].eType)
						{
						case eItemType.Hero:
							int num = data[i].iValue % 10;
							int num2 = data[i].iValue / 10;
							// Evolution 0 grants the hero itself. Otherwise an existing hero at
							// level 0 gains 10 relics, or one at level 1 gains 30, before evolving
							// one step; heroes above level 1 get nothing.
							if (num2 == 0)
							{
								Singleton<HeroesManager>.instance.BuyHero(num);
							}
							else
							{
								HeroLogic hero = Singleton<HeroesManager>.instance.GetHero(num);
								if (hero.CharacterStat.EvolutionLevel == 0)
								{
									hero.GainRelic(10);
									hero.Evolve();
								}
								else if (hero.CharacterStat.EvolutionLevel == 1)
								{
									hero.GainRelic(30);
									hero.Evolve();
								}
								break;
							}
							break;
						case eItemType.Gold:
							SingletonMono<GameDataManager>.instance.AddGold(data[i].iValue);
							break;
						case eItemType.Diamond:
							SingletonMono<GameDataManager>.instance.AddDiamond(data[i].iValue);
							break;
						case eItemType.AutoPermanent:
						case eItemType.DoublePermanent:
							// Permanent items are recorded once against the package id rather than
							// by item value.
							SingletonMono<GameDataManager>.instance.EarnReward(iAPPackageInfo.PackageID, 1);
							break;
						case eItemType.Chest0:
						case eItemType.Chest1:
						case eItemType.Chest2:
							// Chest1 - 5 = 1, so the credit goes to chest id 1, the same credit
							// OpenChest spends before diamonds.
							SingletonMono<GameDataManager>.instance.AddFreeChest((int)(data[i].eType - 5), data[i].iValue);
							break;
						case eItemType.GoldRain:
							SingletonMono<GameDataManager>.instance.AddDiamondSkill_GoldRain(data[i].iValue);
							break;
						case eItemType.InstantKill:
							SingletonMono<GameDataManager>.instance.AddDiamondSkill_InstantKill(data[i].iValue);
							break;
						default:
							Debug.LogError("Unknow Bundle Item");
							break;
						}
					}
					// Marks the bundle bought and saves only after every item has been granted.
					SingletonMono<GameDataManager>.instance.BundleSetBought(iAPPackageInfo.PackageID);
					SingletonMono<GameDataManager>.instance.TriggerSave();
				}
			}
			OnButtonClose();
		}

		private void OnPurchaseFailedEvent(int _error, string _message)
		{
			BuyButton.interactable = true;
		}
	}
}
