/*
 * Keeps the saved equipment collection, keyed by a random item id, and mirrors it in one list per
 * hero for lookups by hero id. SetData rebuilds those lists from the save and must run before any
 * hero-indexed lookup. Adding and discarding update both views, and equipping toggles the hero's
 * equipped state; all three raise EventOnEquipmentUpdated. GenerateEquipment only rolls a new item
 * from templates; AddEquipment files it.
 */
using System.Collections.Generic;
using UnityEngine;
using AFramework;
using Stickman.Game;
using Stickman.Item;
using Stickman.Config;
using AdvancedConditionBasedNotifications;
using Stickman.Module;
using Stickman.UI;
using System;

namespace Stickman.Manager
{
    [Serializable]
    public class InventoryData
    {
        /// <summary>
        /// A concrete, non-generic subclass gives the serializer a type it can store for the
        /// id-to-equipment map.
        /// </summary>
        [Serializable]
        public class EquipmentsDictionary : com.spacepuppy.Collections.SerializableDictionaryBase<int, EquipmentData>
        {
        }
        public EquipmentsDictionary Equipments;

        public int SAVE_VERSION = 1;
    }

    public class InventoryManager : SingletonMono<InventoryManager>, ISaveData
    {
        InventoryData mData;
        bool mInited = false;

        public event CustomDelegate.void_None EventOnEquipmentUpdated;
        public void Init()
        {
            transform.parent = GameObject.Find("Manager").transform;
            mInited = true;
        }

        /// <summary>
        /// Indexed by hero id; these lists share their item objects with mData.Equipments, so a
        /// change to an item shows in both.
        /// </summary>
        List<List<EquipmentData>> mHeroEquipments = new List<List<EquipmentData>>();
        void SortEquipmentList(int heroId)
        {
            // Unviewed items sort first, since false compares below true, and among items with the
            // same viewed state the ones with more effects come first.
            mHeroEquipments[heroId].Sort((x, y) =>
            {
                int isViewed = x.IsViewed.CompareTo(y.IsViewed);
                if (isViewed == 0)
                {
                    return y.Effects.Count.CompareTo(x.Effects.Count);
                }
                else
                {
                    return isViewed;
                }
            });
        }

        public List<EquipmentData> GetHeroEquipments(int heroId)
        {
            return mHeroEquipments[heroId];
        }

        public EquipmentData GetEquipemt(int itemId)
        {
            return mData.Equipments[itemId];
        }

        public void AddEquipment(EquipmentData item)
        {
            // Add to inventory
            item.ItemId = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            // Redraws until the id is unused, which keeps ids unique in the dictionary;
            // int.MaxValue itself is never drawn because the upper bound is excluded.
            while (mData.Equipments.ContainsKey(item.ItemId))
            {
                item.ItemId = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            }

            // The item is filed under its first required hero, and that list is then resorted to
            // restore the viewed-state and effect-count order.
            mHeroEquipments[item.CharacterRequirement[0]].Insert(0, item);
            SortEquipmentList(item.CharacterRequirement[0]);
            mData.Equipments[item.ItemId] = item;

            if (EventOnEquipmentUpdated != null)
            {
                EventOnEquipmentUpdated();
            }

            UpdateEquipmentNotice(item.CharacterRequirement[0]);
            Singleton<AchievementManager>.instance.AchievementAdd((int)AchievementManager.EAchievementType.IN_THE_BAG);
        }

        public bool IsHeroHasNewItem(int heroId)
        {
            // Returns true on the first unviewed item belonging to this hero, skipping any item in
            // this list whose owner id differs.
            foreach (EquipmentData item in mHeroEquipments[heroId])
            {
                if (item.CharacterRequirement[0] != heroId)
                {
                    continue;
                }
                if (!item.IsViewed)
                {
                    return true;
                }
            }
            return false;
        }


        // Discard item
        public void DiscardItem(EquipmentData item)
        {
            HeroLogic model = Singleton<HeroesManager>.instance.GetHero(item.CharacterRequirement[0]);
            var stat = model.CharacterStat as HeroStat;
            // An equipped item is unequipped from its hero before it is removed from both the
            // per-hero list and the dictionary.
            if (stat.IsEquiped(item.ItemId))
            {
                stat.UnEquip(item.ItemId);
            }

            mHeroEquipments[stat.HeroID].Remove(item);
            mData.Equipments.Remove(item.ItemId);
            SingletonMono<GameDataManager>.instance.TriggerSave();

            if (EventOnEquipmentUpdated != null)
            {
                EventOnEquipmentUpdated();
            }
        }

        public void EquipItem(EquipmentData item)
        {
            HeroLogic model = Singleton<HeroesManager>.instance.GetHero(item.CharacterRequirement[0]);
            var stat = model.CharacterStat as HeroStat;
            // Equipping toggles, so calling this on an item that is already equipped takes it off.
            if (stat.IsEquiped(item.ItemId))
            {
                stat.UnEquip(item.ItemId);
            }
            else
            {
                stat.Equip(item.ItemId);
            }

            SingletonMono<GameDataManager>.instance.TriggerSave();

            if (EventOnEquipmentUpdated != null)
            {
                EventOnEquipmentUpdated();
            }
        }
        // Create by random
        public EquipmentData GenerateEquipment(int itemRarity = -1, int forceHeroId = -1)
        {
            // Find template by index
            if (itemRarity < 0)
            {
                // A negative rarity means none was requested, so one is rolled here from 0 to 999.
                int rarityRoll = UnityEngine.Random.Range(0, 1000);
                if (rarityRoll < 600)
                {
                    itemRarity = 0;
                }
                else if (rarityRoll < 1000)
                {
                    itemRarity = 1;
                }
                else if (rarityRoll < 999)
                {
                    itemRarity = 2;
                }
                else
                {
                    itemRarity = 3;
                }
            }
            // While the CS hero owns no equipment, every generated item goes to that hero,
            // overriding any forced hero id.
            if (mHeroEquipments[(int)Common.HERO_TYPE.CS].Count <= 0)
            {
                forceHeroId = (int)Common.HERO_TYPE.CS;
            }

            List<EquipmentTemplate> templates = Singleton<ConfigManager>.instance.mConfigEquipmentTemplate.GetConfigByType(itemRarity);
            List<HeroLogic> heroModels = new List<HeroLogic>(Singleton<HeroesManager>.instance.Heroes.Values);
            // The owner is a random hero from the heroes manager unless a hero id was forced.
            int heroId = (((HeroStat)heroModels[UnityEngine.Random.Range(0, heroModels.Count)].CharacterStat).HeroID);
            if (forceHeroId >= 0)
            {
                heroId = forceHeroId;
            }
            List<EquipmentTemplate> targetTemplate = new List<EquipmentTemplate>();
            foreach (var i in templates)
            {
                if (i.HeroRequire == heroId)
                {
                    targetTemplate.Add(i);
                }
            }

            // At least one template of this rarity must require the chosen hero; with none,
            // Random.Range(0, 0) returns 0 and indexing the empty list fails.
            EquipmentTemplate template = targetTemplate[UnityEngine.Random.Range(0, targetTemplate.Count)];
            EquipmentData itemData = new EquipmentData();
            // Basic Info
            itemData.Effects = new List<ItemEffectData>();
            itemData.TemplateId = template.id;
            itemData.CharacterRequirement = new int[] { heroId };


            // Generate Effect
            List<EquipmentEffectTemplate> avalibleEffects = new List<EquipmentEffectTemplate>();
            foreach (var c in template.Effects)
            {
                avalibleEffects.Add(c);
            }
            // Picks up to Type + 1 distinct effects by weight, removing each pick from the
            // candidates and stopping once only one candidate is left.
            for (int i = template.Type + 1; i > 0 && avalibleEffects.Count > 1; --i)
            {
                int totalDropRate = 0;
                for (int j = 0; j < avalibleEffects.Count; j++)
                {
                    totalDropRate += avalibleEffects[j].DropRate;
                }
                // The roll runs from 1 to the total weight, and walking the list subtracts each
                // weight until the roll exceeds what remains: with weights 50, 30 and 20, rolls 51
                // to 100 choose the first, 21 to 50 the second, and 1 to 20 the third.
                int effectRoll = UnityEngine.Random.Range(0, totalDropRate) + 1;
                for (int j = 0; j < avalibleEffects.Count; j++)
                {
                    totalDropRate -= avalibleEffects[j].DropRate;
                    if (effectRoll > totalDropRate)
                    {
                        ItemEffectData e = new ItemEffectData();
                        EquipmentEffectTemplate templateEffect = avalibleEffects[j];
                        e.Name = templateEffect.Name;


                        // Give random value from 1 to 10000
                        // And convert to the design template later
                        if (templateEffect.Amount != null)
                        {
                            e.Amount = UnityEngine.Random.Range(0, GameDefaultConfig.EquipmentRandomRange) + 1;
                        }
                        if (templateEffect.Percentage != null)
                        {
                            e.Percentage = UnityEngine.Random.Range(0, GameDefaultConfig.EquipmentRandomRange) + 1;
                        }
                        if (templateEffect.Duration != null)
                        {
                            e.Duration = UnityEngine.Random.Range(0, GameDefaultConfig.EquipmentRandomRange) + 1;
                        }
                        itemData.Effects.Add(e);

                        avalibleEffects.RemoveAt(j);
                        break;
                    }
                }
            }

            // Refresh turns the stored rolls into real values from the template, so EffectsValue
            // is ready before the item is returned.
            itemData.Refresh();
            return itemData;
        }

        public object GetData()
        {
            return mData;
        }

        public void SetData(string data)
        {
            // An empty save string starts a fresh inventory; otherwise the JSON is parsed, and a
            // save without equipment still gets an empty dictionary.
            if (data == string.Empty)
            {
                mData = new InventoryData();
            }
            else
            {
                mData = JsonUtility.FromJson<InventoryData>(data);
            }

            if (mData.Equipments == null)
            {
                mData.Equipments = new InventoryData.EquipmentsDictionary();
            }
            {
                if (mHeroEquipments == null)
                {
                    mHeroEquipments = new List<List<EquipmentData>>();
                }
                // A second load starts the per-hero lists afresh instead of adding to them.
                mHeroEquipments.Clear();

                // There is one list per configured hero, so valid owner ids run from 0 to
                // heroCount - 1, and an item with an owner outside that range cannot be filed.
                int heroCount = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHeroes().Count;
                for (int i = 0; i < heroCount; ++i)
                {
                    mHeroEquipments.Add(new List<EquipmentData>());
                }

                foreach (EquipmentData item in mData.Equipments.Values)
                {
                    mHeroEquipments[item.CharacterRequirement[0]].Add(item);
                    // Each loaded item has its effect values computed here, because that cache is
                    // not part of the save.
                    item.Refresh();
                }

                for (int i = 0; i < heroCount; ++i)
                {
                    SortEquipmentList(i);
                }

                for (int i = 0; i < heroCount; ++i)
                {
                    UpdateEquipmentNotice(i);
                }
            }
        }

        public void RegisterSaveData()
        {
            // Registers this object under the key InventoryData as mandatory save data.
            SaveGameManager.instance.RegisterMandatoryData("InventoryData", this);
        }

        public void UpdateEquipmentNotice(int heroId)
        {
            // Each hero's notice sits five enum steps after the previous one, so hero 0 uses
            // EQUIPMENT_1 and hero 2 uses EQUIPMENT_1 + 10. The notice is on while the hero has
            // any unviewed item.
            NoticeManager.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.EQUIPMENT_1 + 5 * heroId)).Value = IsHeroHasNewItem(heroId);
        }
    }
}
