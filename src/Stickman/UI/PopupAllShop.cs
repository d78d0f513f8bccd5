/*
 * Tabbed shop popup in which TabButtons, their Outline texts and ShopInfos panels match up by
 * index with eShopType. Both arrays need at least NUM entries. Selecting a tab activates only its
 * panel and highlights its label.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;

using AFramework;
using static AFramework.CustomDelegate;
using Stickman.Ads;
using Stickman.Manager;
using Stickman.Game;
using Stickman.Config;

namespace Stickman.UI
{
	public class PopupAllShop : PopupBase
	{
		public enum eShopType { Package, Daily, Gacha, Diamond, NUM };
		public Button CloseButton;
		public Button[] TabButtons;
		public PopupAllShop_BaseTab[] ShopInfos;

		Outline[] TabTexts;

		protected override void Awake()
		{
			base.Awake();
			TabTexts = new Outline[(int)eShopType.NUM];
			for (int i = 0; i < (int)eShopType.NUM; ++i)
			{
				TabTexts[i] = TabButtons[i].GetComponentInChildren<Outline>();
				// Copied per iteration because the lambda would otherwise capture the shared loop
				// variable and every tab would select NUM.
				var type = (eShopType)i;
				TabButtons[i].onClick.RemoveAllListeners();
				TabButtons[i].onClick.AddListener(() =>
				{
					OnTabSelected(type);
				});
			}

			CloseButton.onClick.RemoveAllListeners();
			CloseButton.onClick.AddListener(OnButtonClose);
		}

		public void OnTabSelected(eShopType type)
		{
			for (int i = 0; i < (int)eShopType.NUM; ++i)
			{
				var on = (int)type == i;
				// The selected tab can't be clicked again, and the others stay clickable.
				TabButtons[i].interactable = !on;
				TabTexts[i].effectColor = on ? GameDefaultConfig.TabTextHighlightColor : GameDefaultConfig.TabTextNormalColor;
				ShopInfos[i].gameObject.SetActive(on);
			}
		}
	}
}
