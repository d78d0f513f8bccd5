/*
 * Shows one equipment item in a popup and lets the player sell it, or equip or unequip it on the
 * hero it belongs to. SetData must run before either button is pressed, since it stores the item
 * in mItem, which both button handlers read; it also fills in the icon, the rarity styling, the
 * effect lines and the sell price. Start wires the buttons: selling goes through a yes/no
 * confirmation and then SellItem, while equipping toggles the item on the hero named by the item's
 * first character requirement. Both actions close the popup when done.
 */
using UnityEngine;
using AFramework;
using System;
using UnityEngine.UI;
using Stickman.Item;
using Stickman.Game;
using Stickman.Manager;
using Stickman.Config;

namespace Stickman.UI
{
    public class PopupEquipment : PopupBase
    {
        public Button CloseButton;

        public Image EquipmentBackground;
        public Image EquipmentIcon;
        public Text EquipmentName;
        public LocalizedText EquipmentRarityText;
        public Text EquipmentDesctiption;

        public Button SellButton;
        public Button EquipButton;
        public LocalizedText EquipStatusText;

        public GameObject NoSlotButton;
        public Text SellPrice;

        /// <summary>
        /// The item set by SetData; the equip toggle and SellItem both read it, so it must be set
        /// before those buttons are used.
        /// </summary>
        private EquipmentData mItem;

        private void Start()
        {
            // Clearing first keeps a single runtime handler on each button.
            CloseButton.onClick.RemoveAllListeners();
            CloseButton.onClick.AddListener(() => OnButtonClose());
            SellButton.onClick.RemoveAllListeners();
            SellButton.onClick.AddListener(() =>
            {
                // The confirmation message embeds the text already shown in SellPrice, so the
                // player sees the same figure SetData displayed.
                PopupYesNo popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupYesNo") as PopupYesNo;
                popup.Init(string.Format(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_SELL_ITEM_CONFIRM"), SellPrice.text), (result) =>
                {
                    SellItem(result);
                });
            });
            EquipButton.onClick.RemoveAllListeners();
            EquipButton.onClick.AddListener(() =>
            {
                // The owning hero is the first entry of CharacterRequirement. The equipped state
                // is checked again at click time rather than taken from what SetData saw.
                HeroLogic heroLogic = Singleton<HeroesManager>.instance.GetCreatedHero(mItem.CharacterRequirement[0]);
                if (((HeroStat)heroLogic.CharacterStat).IsEquiped(mItem.ItemId))
                {
                    heroLogic.UnEquipItem(mItem.ItemId);
                }
                else
                {
                    heroLogic.EquipItem(mItem.ItemId);
                }
                OnButtonClose();
            });
        }

        public void SetData(EquipmentData item)
        {
            mItem = item;
            var equipConfig = Singleton<ConfigManager>.instance.mConfigEquipmentTemplate.GetConfig(mItem.TemplateId);
            // The equipment Type indexes three parallel tables in GameDefaultConfig: background
            // sprite path, rarity text key and rarity colour.
            EquipmentBackground.sprite = ResourceManager.Load<Sprite>(GameDefaultConfig.EquipmentBackgroundRarity[equipConfig.Type]);
            EquipmentIcon.sprite = ResourceManager.Load<Sprite>(equipConfig.ImagePath);
            EquipmentName.text = equipConfig.Description;
            EquipmentRarityText.ChangeText(GameDefaultConfig.EquipmentRarityText[equipConfig.Type]);
            EquipmentRarityText.GetTextComponent().color = GameDefaultConfig.EquipmentRarityColor[equipConfig.Type];

            string des = string.Empty;
            // Each effect becomes one reward-text line, and every line, including the last, ends
            // with a newline.
            foreach (ItemEffectData eff in mItem.EffectsValue)
            {
                des += GameDataManager.GetRewardText(eff.Name, eff.Percentage); ;
                des += "\n";
            }
            EquipmentDesctiption.text = des;

            HeroLogic heroLogic = Singleton<HeroesManager>.instance.GetCreatedHero(mItem.CharacterRequirement[0]);
            bool isEquiped = ((HeroStat)heroLogic.CharacterStat).IsEquiped(mItem.ItemId);
            bool canEquipMore = ((HeroStat)heroLogic.CharacterStat).CanEquipMore();

            // The equip button stays visible when the item can be unequipped or the hero has a
            // free slot; otherwise NoSlotButton takes its place. For example, an item that is not
            // equipped on a hero with no free slot hides the equip button and shows NoSlotButton.
            EquipButton.gameObject.SetActive(isEquiped || canEquipMore);
            NoSlotButton.SetActive(!EquipButton.gameObject.activeSelf);
            // One button serves both directions, and its label follows the equipped state.
            EquipStatusText.ChangeText(isEquiped ? "TXT_UNEQUIP" : "TXT_EQUIP");

            //enemy gold x multiplier by effect count
            SellPrice.text = (Singleton<StagesManager>.instance.EnemyGold * GameDefaultConfig.SELL_MULTIPLIER[mItem.Effects.Count - 1]).ToShortDisplayString();
        }

        /// <summary>
        /// result is the answer from the yes/no popup; a no leaves both the item and the popup as
        /// they are.
        /// </summary>
        private void SellItem(bool result)
        {
            if (result)
            {

                // Gold uses the same formula as the displayed price, computed again with the
                // current EnemyGold; the item is then removed from the inventory.
                SingletonMono<GameDataManager>.instance.AddGold(Singleton<StagesManager>.instance.EnemyGold * GameDefaultConfig.SELL_MULTIPLIER[mItem.Effects.Count - 1]);

                SingletonMono<InventoryManager>.instance.DiscardItem(mItem);
                OnButtonClose();
            }
        }
    }
}
