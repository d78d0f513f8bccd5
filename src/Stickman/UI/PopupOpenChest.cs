/*
 * Reveals gacha rewards as a horizontal row of cards that animate in one by one and then scroll.
 * Open pushes the popup and runs ShowGachaRewards on the popup manager, which grants each reward
 * to the player in rarity order and builds its card through GenerateRewardUI. Once all cards
 * exist, Update plays their animations at fixed intervals. From the fourth card on, it scrolls the
 * content left until the scrollbar reaches its end. The card list is static and shared, and
 * OnButtonClose destroys the cards, clears the list and resets the flags so the popup can show a
 * new batch.
 */
using UnityEngine;
using AFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.UI;
using Stickman.Item;
using Stickman.Game;
using Stickman.Config;
using Stickman.Manager;

namespace Stickman.UI
{
    public class PopupOpenChest : PopupBase
    {
        public GameObject ItemTemplate;
        public Button SkipButton;

        public RectTransform ContentObject;
        public Scrollbar ScrollBarObject;
        /// <summary>
        /// Static, so it is shared by every PopupOpenChest instance; it is emptied only in
        /// OnButtonClose.
        /// </summary>
        public static List<PopupOpenChest_Template> rewardItemList = new List<PopupOpenChest_Template>();
        public HorizontalLayoutGroup ScrollLayoutGroup;

        /// <summary>
        /// Width of one card, used to size the scroll content.
        /// </summary>
        private const float itemSize = 370f;
        /// <summary>
        /// Width of the viewport, measured on the first reveal; -1 means it has not been measured
        /// yet.
        /// </summary>
        private float defaultSize = -1;
        private int rewardIndex = 0;

        private bool generateRewardDone = false;
        private float timeInverval = 0f;
        private bool shouldScroll = false;
        private bool isScrollFinished = false;
        private bool isPlayAnimRewardDone = false;

        private void Start()
        {
            ItemTemplate.gameObject.SetActive(false);
            SkipButton.onClick.RemoveAllListeners();
            SkipButton.onClick.AddListener(() => OnButtonClose());
        }

        public static void Open(List<PopupAllShop_GachaTab.GachaItem> itemList)
        {
            var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOpenChest") as PopupOpenChest;
            // The coroutine runs on the popup manager and receives a new list, so later changes to
            // the caller's list do not affect the reveal.
            SingletonMono<PopUpManager>.instance.StartCoroutine(popup.ShowGachaRewards(new List<PopupAllShop_GachaTab.GachaItem>(itemList.ToArray())));
        }

        private IEnumerator ShowGachaRewards(List<PopupAllShop_GachaTab.GachaItem> itemList)
        {
            // Waiting until the end of the frame lets layout settle before the viewport width is
            // read.
            yield return new WaitForEndOfFrame();

            if (defaultSize < 0)
            {
                defaultSize = (ContentObject.parent).GetComponent<RectTransform>().rect.width;
            }

            // Sorting is ascending by the rarity value cast to ushort; OrderBy is stable, so items
            // of equal rarity keep their input order.
            var sortList = itemList.OrderBy(h => (ushort)h.Rariry).ToList(); //first rare item
            foreach (var item in sortList)
            {
                switch (item.Type)
                {
                    case PopupAllShop_GachaTab.GachaType.Gold:
                        SingletonMono<GameDataManager>.instance.AddGold((BigInteger)item.Data);
                        GenerateRewardUI(PopupAllShop_GachaTab.GachaType.Gold, item.Rariry, SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_BAG_OF_GOLD"), (item.Data as BigInteger).ToFloat(), null);
                        break;
                    case PopupAllShop_GachaTab.GachaType.Piece:
                        var heroLogic = Singleton<HeroesManager>.instance.GetCreatedHero((int)item.Data);
                        // The number of pieces granted comes from GachaPieceNum, indexed by the
                        // item's rarity.
                        heroLogic.GainRelic(PopupAllShop_GachaTab.GachaPieceNum[(int)item.Rariry]);
                        HeroLogic h = Singleton<HeroesManager>.instance.GetHero((int)item.Data);
                        // The card shows an amount of 1, whatever GachaPieceNum granted.
                        GenerateRewardUI(PopupAllShop_GachaTab.GachaType.Piece, item.Rariry, string.Format("{0} {1}", h.CharacterInfo.Name, "Fragment"), 1, h.CharacterInfo.HeroAvatarPath + "0_Round.png");
                        break;
                    case PopupAllShop_GachaTab.GachaType.Equipment:
                        SingletonMono<InventoryManager>.instance.AddEquipment((EquipmentData)item.Data);
                        EquipmentTemplate data = Singleton<ConfigManager>.instance.mConfigEquipmentTemplate.GetConfig((item.Data as EquipmentData).TemplateId);
                        GenerateRewardUI(PopupAllShop_GachaTab.GachaType.Equipment, item.Rariry, data.Description, 1, data.ImagePath);
                        break;
                    case PopupAllShop_GachaTab.GachaType.IntanstKill:
                        SingletonMono<GameDataManager>.instance.AddDiamondSkill_InstantKill(1);
                        GenerateRewardUI(PopupAllShop_GachaTab.GachaType.IntanstKill, item.Rariry, "Instanst Kill", 1, null);
                        break;
                }

            }
            // Update starts animating cards only after this flag is set, so every card exists
            // before the first one plays.
            generateRewardDone = true;
            rewardIndex = 0;
        }

        private void GenerateRewardUI(PopupAllShop_GachaTab.GachaType type,PopupAllShop_GachaTab.GachaRarity rewardRarity, string rewardName, BigInteger amount, string rewardImagePath)
        {

            PopupOpenChest_Template rewardTemplate = null;
            // Only IntanstKill rewards stack: a later one with the same rarity adds to the
            // existing card instead of creating another. Every other type always gets its own
            // card.
            if (type == PopupAllShop_GachaTab.GachaType.IntanstKill)
            {
                rewardTemplate = rewardItemList.FirstOrDefault(h => h.RewardRarity == rewardRarity && h.Type == type);
            }
            if (rewardTemplate != null)
            {
                rewardTemplate.Add(amount);
                return;
            }

            GameObject newItem = Instantiate(ItemTemplate, ItemTemplate.transform.parent);
            PopupOpenChest_Template itemTemplate = newItem.GetComponent<PopupOpenChest_Template>();
            rewardItemList.Add(itemTemplate);
            newItem.SetActive(true);
            itemTemplate.Init(type, rewardRarity, rewardName, amount, rewardImagePath);

            //content size fix
            float totalSize = rewardItemList.Count * itemSize;
            // Once the cards are wider than the viewport, the content grows to fit them plus
            // padding; otherwise it stays exactly as wide as the viewport. For example, a 1080
            // viewport with 3 cards gives 1110 > 1080. The padding is then RoundToInt(540 % 185) =
            // 170, and the content width is 1110 + 170 + 170 = 1450.
            if (totalSize > defaultSize)
            {
                ScrollLayoutGroup.padding.left = Mathf.RoundToInt((defaultSize / 2) % 185);
                ScrollLayoutGroup.padding.right = Mathf.RoundToInt((defaultSize / 2) % 185);
                totalSize += ScrollLayoutGroup.padding.right;
                totalSize += ScrollLayoutGroup.padding.right;
                ContentObject.sizeDelta = new Vector2(totalSize, ContentObject.sizeDelta.y);
            }
            else
            {
                ScrollLayoutGroup.padding.left = 0;
                ScrollLayoutGroup.padding.right = 0;
                ContentObject.sizeDelta = new Vector2(defaultSize, ContentObject.sizeDelta.y);
            }
        }

        private void Update()
        {

            if (generateRewardDone && rewardItemList.Count > 0)
            {
                timeInverval += Time.deltaTime;
                // One card starts its animation every 0.36 seconds until every card has played.
                if (timeInverval >= 0.36f && rewardIndex < rewardItemList.Count)
                {
                    timeInverval = 0f;
                    rewardItemList[rewardIndex].PlayAnimation();
                    rewardIndex += 1;

                    shouldScroll = rewardIndex >= 4 ? true : false; // start scroll when 4th
                    isPlayAnimRewardDone = rewardIndex == rewardItemList.Count ? true : false; //reward animation finish

                }
            }

            //scroll
            if (ScrollBarObject.value < 1 && !isScrollFinished && shouldScroll)
            {
                // While scrolling is on and the scrollbar is below 1, the content moves left at
                // 850 units per second.
                ContentObject.anchoredPosition += Vector2.left * 850f * Time.deltaTime;
            }

            // Scrolling stops for good only once the scrollbar has reached its end and every card
            // has animated.
            if (ScrollBarObject.value >= 1 && isPlayAnimRewardDone && !isScrollFinished)
            {
                isScrollFinished = true;
            }

        }

        public override void OnButtonClose()
        {
            // Destroying the cards and resetting the position and flags here lets the next Open
            // start with an empty row.
            foreach (var item in rewardItemList)
            {
                Destroy(item.gameObject);
            }
            rewardItemList.Clear();
            ContentObject.anchoredPosition = Vector3.zero;
            generateRewardDone = false;
            isPlayAnimRewardDone = false;
            isScrollFinished = false;
            shouldScroll = false;
            base.OnButtonClose();
        }
    }
}
