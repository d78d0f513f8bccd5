/*
 * Runs the top-right battle HUD: a toggle that tweens a collapsible mini menu's height, shortcut
 * buttons that push shop, casino, setting, daily and achievement popups, and handlers for bundle
 * updates and tutorial events. Start caches the menu's authored height as its cap, hides the menu
 * and rebinds every button; the three shop buttons open one popup on different tabs. Two tutorial
 * starts force the menu open at once, and completing any tutorial refreshes the free notice.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AFramework;
using AFramework.UI;
using Stickman.Manager;
using Stickman.Ads;

namespace Stickman.UI
{
	public class BattleHUD_TopRight : UIBehaviour
	{
		public	Button		MiniHudButton;
		public Button BundlePacksBtn;
        public RectTransform	MiniHudMenu;
		public ScrollRect MiniHudScrollObj;
        public RectTransform	MiniHudContentBar;

        public	Button	CheatButton;
		public	Button	ShopButton;
		public	Button	GachaButton;
		public Button CasinoButton;
        public Button AchievementButton;
		public Button DailyButton;
        public Button SettingButton;

		/// <summary>
		/// Height the menu opens to, recomputed on each open from its visible buttons; the max is
		/// the authored height read in Start and caps it.
		/// </summary>
		private float	mMiniHudMenuSize;
		private float	mMaxMiniHudMenuSize;

		/// <summary>
		/// True while the 0.2 s size tween runs; the toggle listener drops clicks meanwhile so two
		/// tweens never fight over the menu.
		/// </summary>
		private bool	mInEffect = false;

		private void Start()
		{
			GameDataManager.instance.EventOnIAPBundleUpdated += OnIAPBundleUpdated;

			TutorialManager.instance.OnTutorialEvent += onTutorialEvent;

			mMiniHudMenuSize = MiniHudMenu.sizeDelta.y;
			mMaxMiniHudMenuSize = mMiniHudMenuSize;
			MiniHudMenu.gameObject.SetActive(false);
			MiniHudButton.onClick.RemoveAllListeners();
			MiniHudButton.onClick.AddListener(() =>
			{
				if (mInEffect) return;

				TriggerMiniHudMenuScrollEffect(!MiniHudMenu.gameObject.activeSelf, false);
			});
			CheatButton.gameObject.SetActive(false);

			BundlePacksBtn.gameObject.SetActive(GameDataManager.instance.IsAnyBundleAvaialbe());
			BundlePacksBtn.onClick.RemoveAllListeners();
			BundlePacksBtn.onClick.AddListener(() =>
			{
				PopupAllShop popup = PopUpManager.instance.PushPopup("PopupAllShop") as PopupAllShop;
				popup.OnTabSelected(PopupAllShop.eShopType.Package);
			});

			ShopButton.onClick.RemoveAllListeners();
			ShopButton.onClick.AddListener(() =>
			{
				PopupAllShop popup = PopUpManager.instance.PushPopup("PopupAllShop") as PopupAllShop;
				popup.OnTabSelected(PopupAllShop.eShopType.Diamond);
			});

			GachaButton.onClick.RemoveAllListeners();
			GachaButton.onClick.AddListener(() =>
			{
				PopupAllShop popup = PopUpManager.instance.PushPopup("PopupAllShop") as PopupAllShop;
				popup.OnTabSelected(PopupAllShop.eShopType.Gacha);
			});

			CasinoButton.onClick.RemoveAllListeners();
			CasinoButton.onClick.AddListener(() =>
			{
				PopUpManager.instance.PushPopup("PopupCasino");
			});

			SettingButton.onClick.RemoveAllListeners();
			SettingButton.onClick.AddListener(() =>
			{
				PopUpManager.instance.PushPopup("PopupSetting");
			});

            DailyButton.onClick.RemoveAllListeners();
            DailyButton.onClick.AddListener(() =>
            {
                PopUpManager.instance.PushPopup("PopupDailyReward");
            });

            AchievementButton.onClick.RemoveAllListeners();
            AchievementButton.onClick.AddListener(() =>
            {
                PopUpManager.instance.PushPopup("PopupAchievement");
            });
        }

        /// <summary>
        /// Does nothing if the menu is already active, so it only snaps a closed menu open, without
        /// animation.
        /// </summary>
        private	void	ForceOpenMiniMenuScroll()
		{
			if (MiniHudMenu.gameObject.activeSelf) return;

			TriggerMiniHudMenuScrollEffect(true, true);
		}

		/// <summary>
		/// Direction comes from whether the menu is active, not from open: an active menu shrinks
		/// to 0. The flag only decides whether the open height is recomputed first.
		/// </summary>
		private	void	TriggerMiniHudMenuScrollEffect(bool open, bool noEffect)
		{
			if (open)
            {
                // Counts only active buttons under the content bar at 140 each plus padding, e.g.
                // three buttons give 3 * 140 + 48 + 30 = 498, then clamps to the authored height.
                mMiniHudMenuSize = Mathf.Min(MiniHudContentBar.GetComponentsInChildren<Button>(false).GetLength(0) * 140 + 48/* Content bar padding */
                    + 30,
                    mMaxMiniHudMenuSize);
            }

			// Scrolling is on only when the height reached the cap, so the buttons may not all
			// fit.
			MiniHudScrollObj.vertical = mMiniHudMenuSize >=
				mMaxMiniHudMenuSize;

            mInEffect = true;

            bool	currentActiveStatus = MiniHudMenu.gameObject.activeSelf;
			float	from = currentActiveStatus ? mMiniHudMenuSize : 0f;
			float	to = currentActiveStatus == false ? mMiniHudMenuSize : 0f;

            Vector2 defaultSize = MiniHudMenu.sizeDelta;
            // Activated before the tween so a closing menu stays visible while shrinking; an
            // opening one starts from height 0.
            MiniHudMenu.gameObject.SetActive(true);
            defaultSize.y = from;
            MiniHudMenu.sizeDelta = defaultSize;

			defaultSize.y = to;

			// Only ForceOpenMiniMenuScroll passes true, on a closed menu that the lines above have
			// already activated, so only the size needs setting.
			if (noEffect)
			{
				MiniHudMenu.sizeDelta = defaultSize;
                mInEffect = false;
            }
			else
			{
				MiniHudMenu
				.DOSizeDelta(defaultSize, 0.2f)
				.OnComplete(() =>
				{
					MiniHudMenu.gameObject.SetActive(!currentActiveStatus);
					mInEffect = false;
				});
			}

			// Flips the toggle icon vertically: mirrored while the menu opens, upright when it
			// closes.
			Vector3 scale = MiniHudButton.image.transform.localScale;
			scale.y = currentActiveStatus ? 1f : -1f;
			MiniHudButton.image.transform.localScale = scale;
		}

		void onTutorialEvent(int id, TutorialManager.ETutorialEventTrigger trigger)
		{
			if (trigger == TutorialManager.ETutorialEventTrigger.StartTutorial)
			{
				if (id == (int)ETutorialSequenceID.Sequence_0_Misson1_Gold2000 || id == (int)ETutorialSequenceID.Sequence_0_Mission3_DailyReward)
				{
					ForceOpenMiniMenuScroll();
				}
			}
			else if (trigger == TutorialManager.ETutorialEventTrigger.CompleteTutorial)
			{
				GameDataManager.instance.UpdateFreeNotice();
			}
		}

		/// <summary>
		/// Ignores which package changed and re-reads bundle availability and the bundle notice
		/// from the data manager.
		/// </summary>
		private	void	OnIAPBundleUpdated(string packageName)
		{
			BundlePacksBtn.gameObject.SetActive(GameDataManager.instance.IsAnyBundleAvaialbe());

			Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_BundlePack).Value = GameDataManager.instance.IsBundleNoticeAvailable();
		}
	}
}
