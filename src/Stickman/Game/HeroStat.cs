/*
 * Holds a hero's saved progression and derives its numbers from formula strings in CharacterInfo,
 * using an expression parser whose named constants are set before each evaluation. Init and
 * LevelUp compute current damage and HP, the next level's values and the gold price of the next
 * upgrade. Skill and evolution changes recompute the active skill's damage, which is written back
 * into the CharacterInfo. Equipment is tracked twice: as saved item ids in EquipedItems and as
 * Equipment objects in mEquipment, which InitEquipedItems, Equip and UnEquip keep in step.
 */
using AFramework;
using B83.ExpressionParserBigInteger;
using System.Collections.Generic;
using UnityEngine;
using Stickman.Item;
using Stickman.Manager;
using Stickman.Ads;
using System;

namespace Stickman.Game
{
    [System.Serializable]
    public class HeroStat : CharacterStat
    {
        public int HeroID;
        public bool IsLeader;
        public List<int> SkillLevel = null;
        public BigInteger NextLevelHp = 0;
        public BigInteger NextLevelDamage = 0;
        public BigInteger DamageUpgradePrice = 0;

        public List<int> EquipedItems = null;
        public int EquipSlot = 1;
        /// <summary>
        /// Runtime objects for the ids in EquipedItems, rebuilt from those ids by InitEquipedItems.
        /// </summary>
        private List<Equipment> mEquipment = null;

        public int __EvolutionPieceCollected = 0;
        /// <summary>
        /// Heroes with an unlock price keep their own piece count. Others report the global
        /// ads-viewed total and ignore writes, so Evolution's subtraction has no effect for them.
        /// </summary>
        public int EvolutionPieceCollected
        {
            get
            {
                return (mHeroInfo.UnlockPrice > 0) ? __EvolutionPieceCollected : AdsManager.instance.TotalAdsViewed;
            }
            set
            {
                if (mHeroInfo.UnlockPrice > 0)
                {
                    __EvolutionPieceCollected = value;
                }
            }
        }

        public float DeadTime = 0;
        public List<float> SkillTime = null;

        public int SlotAdsViewed;
        private CharacterInfo mHeroInfo;

        public void Init(CharacterInfo heroInfor, int targetLevel)
        {
            mHeroInfo = heroInfor;

            // A level of 0 or below is treated as level 1.
            if (targetLevel <= 0)
            {
                targetLevel = 1;
            }

            AttackSpeed = heroInfor.AttackSpeed;
            Level = targetLevel;

            // UPDATE DMG.
            var _Expression = new ExpressionParser();
            _Expression.AddConst("Base_DMG", () => heroInfor.Damage);
            _Expression.AddConst("Base_HP", () => heroInfor.Hp);
            // Current_Level is first bound to Level + 1 to get the next level's values, then
            // rebound to Level for the current ones.
            _Expression.AddConst("Current_Level", () => Level + 1);
            NextLevelDamage = _Expression.EvaluateExpression(heroInfor.DamageFormular).Value;
            NextLevelHp = _Expression.EvaluateExpression(heroInfor.HPFormular).Value;
            // At level 1 the base stats are used directly rather than the formulas, while
            // NextLevel values still come from the formulas evaluated at level 2.
            if (Level > 1)
            {
                _Expression.AddConst("Current_Level", () => Level);
                Damage = _Expression.EvaluateExpression(heroInfor.DamageFormular).Value;
                Hp = _Expression.EvaluateExpression(heroInfor.HPFormular).Value;
            }
            else
            {
                Hp = heroInfor.Hp;
                Damage = heroInfor.Damage;
            }
            // Purchase_Cost and Base_Speed are fed to the upgrade formula with Current_Level
            // equal to Level, as in LevelUp, so the price is for the level after this one.
            _Expression.AddConst("Current_Level", () => Level);
            _Expression.AddConst("Purchase_Cost", () => 25);
            _Expression.AddConst("Base_Speed", () => heroInfor.AttackSpeed);
            DamageUpgradePrice = _Expression.EvaluateExpression(heroInfor.UpgradeFormular).Value;

            // UPDATE SKILL DMG.
            if (SkillLevel == null || SkillLevel.Count <= 0)
            {
                // Saved skill lists that are missing or empty start with one skill at level 1 and
                // a timer of 0.
                SkillLevel = new List<int>();
                SkillLevel.Add(1);
            }
            if (SkillTime == null || SkillTime.Count <= 0)
            {
                SkillTime = new List<float>();
                SkillTime.Add(0);
            }

            UpdateActiveSkillDamage(heroInfor);
        }

        public void Evolution(CharacterInfo heroInfor, int cost)
        {
            // Spends pieces and raises the evolution level, then recomputes skill damage for the
            // new level.
            EvolutionPieceCollected -= cost;
            EvolutionLevel++;

            // UPDATE SKILL DMG.
            UpdateActiveSkillDamage(heroInfor);
        }

        public HeroStat()
        {
            NextLevelHp = 0;
            NextLevelDamage = 0;
            EquipedItems = new List<int>();
            mEquipment = new List<Equipment>();
            DeadTime = 0;
        }

        public void InitEquipedItems()
        {
            // At least one slot always exists. Surplus ids are removed from the front, e.g. 3
            // saved items with 2 slots drops the first.
            if (EquipSlot < 1)
            {
                EquipSlot = 1;
            }
            //Remove unavaiable item
            while (EquipSlot < EquipedItems.Count)
            {
                EquipedItems.RemoveAt(0);
            }

            //Init equipment
            var inventory = InventoryManager.instance.GetHeroEquipments(HeroID);
            // Ids with no matching inventory item stay in EquipedItems but get no Equipment
            // object.
            foreach (var id in EquipedItems)
            {
                var equipmentReference = inventory.Find(x => x.ItemId == id);
                if (equipmentReference == null)
                    continue;
                var equipment = new Equipment(id, equipmentReference, this);
                mEquipment.Add(equipment);
            }
        }

        /// <summary>
        /// Does nothing when gold is below the price. The price is captured before Level changes
        /// because the recalculation below overwrites DamageUpgradePrice with the next upgrade's
        /// price, and the old price is charged at the end.
        /// </summary>
        public void LevelUp(CharacterInfo heroInfo)
        {
            if (GameDataManager.instance.GetCurrentGold() < DamageUpgradePrice)
            {
                return;
            }

            var usedCoin = DamageUpgradePrice;
            Level++;

            //update stat
            var _Expression = new ExpressionParser();
            _Expression.AddConst("Base_DMG", () => heroInfo.Damage);
            _Expression.AddConst("Base_HP", () => heroInfo.Hp);
            _Expression.AddConst("Current_Level", () => Level + 1);
            NextLevelDamage = _Expression.EvaluateExpression(heroInfo.DamageFormular).Value;
            NextLevelHp = _Expression.EvaluateExpression(heroInfo.HPFormular).Value;
            // Unlike Init, the current stats always come from the formulas here, since Level is at
            // least 2 after Init and the increment.
            _Expression.AddConst("Current_Level", () => Level);
            Damage = _Expression.EvaluateExpression(heroInfo.DamageFormular).Value;
            Hp = _Expression.EvaluateExpression(heroInfo.HPFormular).Value;
            _Expression.AddConst("Purchase_Cost", () => 25);
            _Expression.AddConst("Base_Speed", () => heroInfo.AttackSpeed);
            DamageUpgradePrice = _Expression.EvaluateExpression(heroInfo.UpgradeFormular).Value;

            GameDataManager.instance.UseGold(usedCoin);
        }

        public void SkillUp(CharacterInfo heroInfo, int skillId = 0)
        {
            // The cap is checked against skill 0's level; at
            // EvolMaxActiveSkill(MaxEvolutionLevel), nothing is bought.
            if (SkillLevel[0] >= HeroLogic.EvolMaxActiveSkill(HeroLogic.MaxEvolutionLevel))
            {
                return;
            }

            // The price is read before the level rises, so the player pays the current level's
            // price.
            var usedCoin = GetCurrentSkillPrice();

            SkillLevel[skillId]++;

            // UPDATE SKILL DMG.
            UpdateActiveSkillDamage(heroInfo);

            GameDataManager.instance.UseGold(usedCoin);
        }

        public BigInteger GetCurrentSkillPrice()
        {
            // Returns 0 when the manager has no such hero. The price uses evolution entry 0's
            // skill cost and formula.
            var heroLogic = HeroesManager.instance.GetHero(HeroID);
            if (heroLogic == null)
            {
                return 0;
            }

            var _ExpSkill = new ExpressionParser();
            _ExpSkill.AddConst("BASE_SKILL_COST", () => heroLogic.CharacterInfo.EvolutionLevelInfos[0].ActiveSkill.Price);
            _ExpSkill.AddConst("Current_Level", () => SkillLevel[0]);
            return _ExpSkill.EvaluateExpression(heroLogic.CharacterInfo.EvolutionLevelInfos[0].ActiveSkill.PriceFormular).Value;
        }

        private void UpdateActiveSkillDamage(CharacterInfo heroInfo)
        {
            // Clamps skill 0 to the maximum before evaluating; a negative EvolutionLevel reads
            // entry 0.
            if (SkillLevel[0] > HeroLogic.EvolMaxActiveSkill(HeroLogic.MaxEvolutionLevel))
            {
                SkillLevel[0] = HeroLogic.EvolMaxActiveSkill(HeroLogic.MaxEvolutionLevel);
            }
            var evolutionLvl = (EvolutionLevel >= 0) ? EvolutionLevel : 0;
            var _ExpSkill = new ExpressionParser();
            _ExpSkill.AddConst("BASE_SKILL", () => heroInfo.EvolutionLevelInfos[evolutionLvl].ActiveSkill.BaseDamage);
            _ExpSkill.AddConst("Current_Level", () => SkillLevel[0]);
            // The result is stored on the CharacterInfo entry for the current evolution level, not
            // on this stat.
            heroInfo.EvolutionLevelInfos[evolutionLvl].ActiveSkill.Damage = _ExpSkill.EvaluateExpression(heroInfo.EvolutionLevelInfos[evolutionLvl].ActiveSkill.DamageFormular).Value;
        }

        public bool IsEquiped(int id)
        {
            return EquipedItems.Contains(id);
        }

        public void Equip(int id)
        {
            // Returns when all slots are used; an id missing from this hero's inventory is also
            // ignored.
            if (EquipSlot <= EquipedItems.Count)
            {
                return;
            }
            var inventory = InventoryManager.instance.GetHeroEquipments(HeroID);
            var equipmentReference = inventory.Find(x => x.ItemId == id);
            if (equipmentReference == null)
            {
                return;
            }
            var equipment = new Equipment(id, equipmentReference, this);
            mEquipment.Add(equipment);
            EquipedItems.Add(id);
        }

        public void UnEquip(int id)
        {
            if (!EquipedItems.Contains(id))
                return;

            // Only the first Equipment with the id is unequipped; if none exists, the id stays in
            // EquipedItems.
            Equipment uneqipedEquipment = null;
            foreach (var equipment in mEquipment)
            {
                if (equipment.GetId() == id)
                {
                    equipment.Unequip();
                    uneqipedEquipment = equipment;
                    break;
                }
            }
            if (uneqipedEquipment != null)
            {
                EquipedItems.Remove(uneqipedEquipment.GetId());
                mEquipment.Remove(uneqipedEquipment);
            }
        }

        public bool CanEquipMore()
        {
            return EquipedItems.Count < EquipSlot;
        }
    }
}
