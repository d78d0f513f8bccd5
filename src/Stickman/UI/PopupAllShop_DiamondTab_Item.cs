/*
 * Shows and sells one in-app diamond pack looked up by IAPPackName; the purchase itself is handed
 * to IAPManager. The display refreshes on enable and whenever diamonds change, which covers the
 * state after a purchase.
 */
using UnityEngine;

using UnityEngine.UI;

using AFramework;
using AFramework.UI;
using Stickman.Game;
using Stickman.Manager;

namespace Stickman.UI
{
	public class PopupAllShop_DiamondTab_Item : UIBehaviour
	{
		public string IAPPackName;
		public Text PriceText;
		public GameObject FirstTimePurchaseObject;
		public Text AmoutText;
		public Button BuyButton;

		void Start()
		{
			BuyButton.onClick.RemoveAllListeners();
			BuyButton.onClick.AddListener(() =>
			{
				SingletonMono<IAPManager>.instance.PurchaseItem(IAPPackName);
			});
		}

		void OnEnable()
		{
			SingletonMono<GameDataManager>.instance.EventOnDiamondUpdated += UpdateUI;
			UpdateUI();
		}

		void OnDisable()
		{
			SingletonMono<GameDataManager>.instance.EventOnDiamondUpdated -= UpdateUI;
		}

		void UpdateUI()
		{
			// The first-purchase marker's active state also decides the bonus amount and colour
			// below.
			FirstTimePurchaseObject.SetActive(SingletonMono<GameDataManager>.instance.NerverPuschase);
			var pack = SingletonMono<IAPManager>.instance.FindPackage(IAPPackName);
			if (pack != null)
			{
				// Uses only the first reward. With a Quality of 100, a first buyer sees 100 × 150
				// / 100 = 150 and others see 100. Float math can yield a fractional label.
				AmoutText.text = ((pack.Rewards[0].Quality * (FirstTimePurchaseObject.activeSelf ? 150f : 100f)) / 100).ToString();
				AmoutText.color = FirstTimePurchaseObject.activeSelf ? Color.green : new Color(1f, (216f / 255f), 0f, 1f);
				PriceText.text = pack.LocalCurrency+" "+pack.LocalPrice;
			}
			else
			{
				// Unknown pack name leaves both labels blank.
				AmoutText.text = string.Empty;
				PriceText.text = string.Empty;
			}
		}
	}
}
