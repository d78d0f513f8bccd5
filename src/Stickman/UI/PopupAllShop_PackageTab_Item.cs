/*
 * One bundle entry in the shop tab. OnEnable shows its localized price, or a blank when the store
 * has no such package, and sets a notice badge. Clicking it opens the bundle popup with that
 * bundle's items, marks the bundle viewed and hides the badge.
 */
using AFramework;
using AFramework.UI;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Stickman.UI
{
	public class PopupAllShop_PackageTab_Item : UIBehaviour
	{
		public string IAPPackName;

		public Button BuyButton;

		public Text PriceText;

		public GameObject NoticeImage;

		private void Start()
		{
			// Listeners are cleared first so the click handler is bound only once.
			BuyButton.onClick.RemoveAllListeners();
			BuyButton.onClick.AddListener(delegate
			{
				PopupBundleInfo component = SingletonMono<PopUpManager>.instance.PushPopup("PopupBundleInfo").GetComponent<PopupBundleInfo>();
				BundleInfo bundlePack = PopupAllShop_PackageTab.GetBundlePack(IAPPackName);
				SingletonMono<GameDataManager>.instance.ViewBundle(IAPPackName);
				NoticeImage.SetActive(value: false);
				component.LoadData(IAPPackName, bundlePack.Data);
			});
		}

		private void OnEnable()
		{
			IAPManager.IAPPackageInfo iAPPackageInfo = SingletonMono<IAPManager>.instance.FindPackage(IAPPackName);
			if (iAPPackageInfo != null)
			{
				PriceText.text = iAPPackageInfo.LocalCurrency + " " + iAPPackageInfo.LocalPrice;
			}
			else
			{
				PriceText.text = string.Empty;
			}
			NoticeImage.SetActive(SingletonMono<GameDataManager>.instance.IsBundleNoticeAvailable(IAPPackName));
		}
	}
}
