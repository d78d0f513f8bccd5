/*
 * Holds a saved equipment item and turns its stored random rolls into real effect values taken
 * from the item's template. Equip, Discard and View pass through to the inventory manager, which
 * treats the first CharacterRequirement entry as the owning hero. Refresh must run before
 * EffectsValue is read.
 */
using AFramework;
using Stickman.Config;
using Stickman.Manager;
using System;
using UnityEngine;

namespace Stickman.Item
{
    [Serializable]
    public class EquipmentData : ItemData
    {
        public int UpgradeLevel;
        public int[] CharacterRequirement;

        public bool IsViewed;

        /// <summary>
        /// This cache is private and not marked for serialization, so it is not saved and starts
        /// null after loading; that is why the inventory calls Refresh on load.
        /// </summary>
        private ItemEffectData[] mEffectsValue;
        public EquipmentData()
        {
        }
        public ItemEffectData[] EffectsValue
        {
            get { return mEffectsValue; }
        }

        public void Equip()
        {
            SingletonMono<InventoryManager>.instance.EquipItem(this);
        }
        public void Discard()
        {
            SingletonMono<InventoryManager>.instance.DiscardItem(this);
        }
        public void View()
        {
            if (!IsViewed)
            {
                IsViewed = true;
                SingletonMono<InventoryManager>.instance.UpdateEquipmentNotice(CharacterRequirement[0]);
            }
        }

        public void Refresh()
        {
            // Values are computed once, and later calls keep the cached array.
            if (mEffectsValue != null)
                return;

            mEffectsValue = new ItemEffectData[Effects.Count];
            EquipmentEffectTemplate[] effectTemplates = Singleton<ConfigManager>.instance.mConfigEquipmentTemplate.GetConfig(TemplateId).Effects;
            for (int i = 0; i < mEffectsValue.Length; i++)
            {
                mEffectsValue[i] = new ItemEffectData();
                mEffectsValue[i].Name = Effects[i].Name;
                for (int j = 0; j < effectTemplates.Length; j++)
                {
                    // An effect whose name matches no template keeps only its name, with all
                    // values at zero.
                    if (Effects[i].Name == effectTemplates[j].Name)
                    {
                        if (effectTemplates[j].Amount != null)
                        {
                            // Each roll is mapped linearly into the template's min and max pair:
                            // with a range of 10 to 50 and a roll of half of EquipmentRandomRange,
                            // the value is 10 + round(40 × 0.5) = 30.
                            mEffectsValue[i].Amount = effectTemplates[j].Amount[0] + Mathf.RoundToInt(((float)effectTemplates[j].Amount[1] - effectTemplates[j].Amount[0]) * Effects[i].Amount / GameDefaultConfig.EquipmentRandomRange);
                        }
                        if (effectTemplates[j].Percentage != null)
                        {
                            mEffectsValue[i].Percentage = effectTemplates[j].Percentage[0] + Mathf.RoundToInt(((float)effectTemplates[j].Percentage[1] - effectTemplates[j].Percentage[0]) * Effects[i].Percentage / GameDefaultConfig.EquipmentRandomRange);
                            // Rounds the percentage down to a multiple of Beauty, so 30 with a
                            // Beauty of 4 becomes 28.
                            mEffectsValue[i].Percentage -= mEffectsValue[i].Percentage % effectTemplates[j].Beauty;
                        }
                        if (effectTemplates[j].Duration != null)
                        {
                            mEffectsValue[i].Duration = effectTemplates[j].Duration[0] + Mathf.RoundToInt((effectTemplates[j].Duration[1] - effectTemplates[j].Duration[0]) * Effects[i].Duration / GameDefaultConfig.EquipmentRandomRange);
                        }
                        break;
                    }
                }
            }
        }
    }
}
