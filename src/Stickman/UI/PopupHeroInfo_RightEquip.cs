/*
 * Right-side equipment slot of the hero info popup. A tap marks the item with ItemId as viewed,
 * hides the notice icon and opens the equipment popup with that item.
 */
using AFramework;
using AFramework.UI;
using Stickman.Item;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupHeroInfo_RightEquip : UIBehaviour
    {
        /// <summary>
        /// Not shown in the Inspector, so it must be set from code before the button is tapped.
        /// </summary>
        [HideInInspector]
        public int ItemId;

        public Button OpenPopupButton;

        public Image EquipmentIcon;

        public Image EquipedIcon;

        public GameObject NoticeIcon;

        // Use this for initialization
        void Awake()
        {
            OpenPopupButton.onClick.RemoveAllListeners();
            OpenPopupButton.onClick.AddListener(() =>
            {
                var itemData = InventoryManager.instance.GetEquipemt(ItemId);
                itemData.View();
                NoticeIcon.SetActive(false);
                // show popup
                PopupEquipment popup = PopUpManager.instance.PushPopup("PopupEquipment") as PopupEquipment;
                popup.SetData(itemData);
            });
        }
    }
}
