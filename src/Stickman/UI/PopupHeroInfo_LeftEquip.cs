/*
 * Handles taps on a left-side equipment slot of the hero info popup. While LockIcon is visible, a
 * tap offers to unlock the slot by watching rewarded videos, counting views on the hero's stat
 * until the slot price is reached. Otherwise a visible equipment icon opens the equipment popup
 * for ItemId.
 */
using AFramework;
using AFramework.UI;
using Stickman.Ads;
using Stickman.Config;
using Stickman.Game;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupHeroInfo_LeftEquip : UIBehaviour
    {
        [HideInInspector]
        public int ItemId;

        public int HeroId;

        public Button OpenPopupButton;

        public Image EquipmentIcon;

        public GameObject LockIcon;

        // Use this for initialization
        void Awake()
        {
            OpenPopupButton.onClick.RemoveAllListeners();
            OpenPopupButton.onClick.AddListener(() =>
            {
                // The visible lock icon, not hero data, decides between the unlock flow and
                // showing the item.
                if (LockIcon.activeSelf)
                {
                    // Logic show popup to unlock slot
                    var heroLogic = HeroesManager.instance.GetCreatedHero(HeroId);
                    HeroStat heroStat = heroLogic.CharacterStat as HeroStat;

                    // Only slots below 5 can be bought, and at 5 or more the tap does nothing. The
                    // price comes from EquipSlotPrice at index EquipSlot - 1, so EquipSlot 1 reads
                    // the first entry.
                    if (heroStat.EquipSlot < 5)
                    {
                        int price = GameDefaultConfig.EquipSlotPrice[heroStat.EquipSlot - 1];
                        PopupYesNo popup = PopUpManager.instance.PushPopup("PopupYesNo") as PopupYesNo;
                        // The message shows the videos still needed: a price of 3 with 1 already
                        // viewed shows 2.
                        popup.Init(string.Format(LocalizationManager.instance.GetLocalizedValue("TXT_UNLOCK_EQUIP_SLOT"), price - heroStat.SlotAdsViewed),
                            (bool result) =>
                            {
                                if (result)
                                {
                                    if (AdsManager.instance.IsVideoAvaiable())
                                    {
                                        AdsManager.instance.ShowVideo((Ads.AdsManager.AdsVideoEndError adsResult) =>
                                        {
                                            // Only a video that ended without error counts as a
                                            // view.
                                            if (adsResult == Ads.AdsManager.AdsVideoEndError.None)
                                            {
                                                heroStat.SlotAdsViewed++;
                                            }

                                            // This runs after every video result. When the views
                                            // reach the price, they are reduced by the price
                                            // rather than reset, and one slot is unlocked.
                                            if (heroStat.SlotAdsViewed >= price)
                                            {
                                                heroStat.SlotAdsViewed -= price;
                                                heroLogic.UnlockItemSlot(1);
                                            }

                                        });
                                    }
                                    else
                                    {
                                        // The OK popup is the same PopupYesNo type, set up with no
                                        // callback.
                                        PopupYesNo popupok = (PopupYesNo)PopUpManager.instance.PushPopup("PopupOk");
                                        popupok.Init(LocalizationManager.instance.GetLocalizedValue("TXT_NO_VIDEO"), null);
                                    }

                                }
                            });

                    }
                }
                else
                {
                    if (EquipmentIcon.gameObject.activeSelf)
                    {
                        var itemData = InventoryManager.instance.GetEquipemt(ItemId);
                        // The item is marked as viewed before its popup opens.
                        itemData.View();
                        // show popup
                        PopupEquipment popup = PopUpManager.instance.PushPopup("PopupEquipment") as PopupEquipment;
                        popup.SetData(itemData);
                    }
                }
            });
        }
    }
}
