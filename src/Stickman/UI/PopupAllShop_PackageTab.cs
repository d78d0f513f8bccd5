/*
 * Shows the bundle tab of the shop and holds the bundle definitions it looks up. GetBundlePack
 * lazily builds a static table that maps a package name to its contents, and both the item buttons
 * and the bundle popup read it. UpdateUI shows each pack item whose bundle is available and lets
 * each booster item decide its own visibility. It then sizes the horizontal scroll content to the
 * visible count. The tab refreshes on enable, on bundle updates, and on every purchase success or
 * failure.
 */
using AFramework;
using Stickman.Config;
using Stickman.Game;
using Stickman.Manager;
using Stickman.Stat;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Stickman.UI
{
	/// <summary>
	/// One purchasable bundle: its package name, an hour limit, an image path and the items it
	/// grants.
	/// </summary>
	public class BundleInfo
	{
		public string PackName;

		public int HourLimit;

		public string ImagePath;

		public PopupBundleInfo.ItemData[] Data;

		public BundleInfo(string nameP, int hour, string imageP, PopupBundleInfo.ItemData[] dataP)
		{
			PackName = nameP;
			HourLimit = hour;
			ImagePath = imageP;
			Data = dataP;
		}
	}

	public class PopupAllShop_PackageTab : PopupAllShop_BaseTab
	{
		/// <summary>
		/// Package identifiers; the bundle table in GetBundlePack is keyed by these same strings.
		/// </summary>
		public const string StarterPack = "legacygrimm.grimm.legacy.starter_pack";

		public const string BeastEvolPack = "miletia.grimm.beast_evolution";

		public const string JackEvolPack = "legacygrimm.grimm.jack_evolution";

		public const string CatEvolPack = "legacygrimm.grimm.cat_evolution";

		public const string AladEvolPack = "legacygrimm.grimm.alad_evolution";

		public const string MermaidUltiEvolPack = "legacygrimm.grimm.mermaid_ultimate";

		public const string BeastUltiEvolPack = "legacygrimm.grimm.beast_ultimate";

		public const string JackUltiEvolPack = "legacygrimm.grimm.jack_ultimate";

		public const string CatUltiEvolPack = "legacygrimm.grimm.cat_ultimate";

		public const string AladUltiEvolPack = "legacygrimm.grimm.alad_ultimate";

		public const string FingerPack = "legacygrimm.grimm.finger_pack";

		public const string GoldenPack = "legacygrimm.grimm.golden_pack";

		public const string DailyBoostPack = "legacygrimm.grimm.daily_boost";

		public const string NoelPack = "legacygrimm.grimm.noel_pack";

		public const string SantaPack1 = "legacygrimm.grimm.santa_pack_1";

		public const string SantaPack2 = "legacygrimm.grimm.santa_pack_2";

		public RectTransform ScrollContent;

		public PopupAllShop_PackageTab_Item[] ItemPack;

		public BoosterUpgradeTemplate[] BoosterItem;

		/// <summary>
		/// Width of the first pack item, read once in Awake and used as the width of every visible
		/// entry, boosters included.
		/// </summary>
		private float mItemWidth;

		/// <summary>
		/// Width of the scroll viewport (the content's parent), read once in Awake.
		/// </summary>
		private float mBeginSize;

		private static Dictionary<string, BundleInfo> BundlePacks = null;

		/// <summary>
		/// Builds the table on the first call only. Any name not in the table returns null, and the
		/// table shown holds just the finger pack.
		/// </summary>
		public static BundleInfo GetBundlePack(string packname)
		{
			if (BundlePacks == null)
			{
				BundlePacks = new Dictionary<string, BundleInfo>();
				BundlePacks["legacygrimm.grimm.finger_pack"] = new BundleInfo("legacygrimm.grimm.finger_pack", 99999, "FingerPack", new PopupBundleInfo.ItemData[3]
				{
					new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.AutoPermanent, 1),
					new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.DoubleLogin, 1),
					new PopupBundleInfo.ItemData(PopupBundleInfo.eItemType.Diamond, 100)
				});
			}
			return BundlePacks.ContainsKey(packname) ? BundlePacks[packname] : null;
		}

		private void Awake()
		{
			mItemWidth = ItemPack[0].GetComponent<RectTransform>().rect.width;
			mBeginSize = ScrollContent.parent.GetComponent<RectTransform>().rect.width;
		}

		private void OnEnable()
		{
			OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
			SingletonMono<GameDataManager>.instance.EventOnIAPBundleUpdated += OnBundleUpdated;
			UpdateUI();
		}

		private void OnDisable()
		{
			OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
			SingletonMono<GameDataManager>.instance.EventOnIAPBundleUpdated -= OnBundleUpdated;
		}

		private void OnBundleUpdated(string packName)
		{
			UpdateUI();
		}

		/// <summary>
		/// Counts visible entries and computes the content width as padding + n * item width + (n -
		/// 1) * spacing. Example: padding 10 + 10, three items of 200 and spacing 20 give 20 + 600
		/// + 40 = 660.
		/// </summary>
		private void UpdateUI()
		{
			int shownCount = 0;
			for (int i = 0; i < ItemPack.Length; i++)
			{
				ItemPack[i].gameObject.SetActive(SingletonMono<GameDataManager>.instance.IsBundleAvaialbe(ItemPack[i].IAPPackName));
				if (ItemPack[i].gameObject.activeSelf)
				{
					shownCount++;
				}
			}
			for (int j = 0; j < BoosterItem.Length; j++)
			{
				BoosterItem[j].UpdateUI();
				if (BoosterItem[j].gameObject.activeSelf)
				{
					shownCount++;
				}
			}
			HorizontalLayoutGroup layout = ScrollContent.GetComponent<HorizontalLayoutGroup>();
			float contentWidth = layout.padding.left + layout.padding.right + shownCount * mItemWidth + (shownCount - 1) * layout.spacing;
			// If the content is wider than the viewport, the items are left-aligned and the
			// content is sized so it scrolls. Otherwise the items are centred and the width delta
			// is reset to 0.
			if (mBeginSize < contentWidth)
			{
				layout.childAlignment = TextAnchor.MiddleLeft;
				ScrollContent.sizeDelta = new Vector2(contentWidth, ScrollContent.sizeDelta.y);
			}
			else
			{
				layout.childAlignment = TextAnchor.MiddleCenter;
				ScrollContent.sizeDelta = new Vector2(0f, ScrollContent.sizeDelta.y);
			}
		}

		/// <summary>
		/// A purchase can change bundle availability, so both outcomes redraw the tab.
		/// </summary>
		private void OnPurchaseSucceededEvent(OnePF.Purchase _purchase)
		{
			UpdateUI();
		}

		private void OnPurchaseFailedEvent(int _error, string _message)
		{
			UpdateUI();
		}
	}
}
