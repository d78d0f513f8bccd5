/*
 * Tracks progress points and claimed levels for each achievement, saved through SaveGameManager as
 * a dictionary keyed by achievement id. Progress arrives through AchievementAdd or AchievementSet,
 * by id or by config name, and is forwarded to GooglePlayServiceManager under the config's GPSID.
 * ClaimAchievementReward grants the reward for the next level and advances ClaimedLevel; damage
 * and crit-damage rewards become passive skills attached to hero 0. UpdateNotice keeps the battle
 * HUD achievement badge lit while any reached level is still unclaimed. SetData must run before
 * progress calls, and Init before names can be looked up.
 */
using System;
using System.Collections.Generic;
using com.spacepuppy.Collections;
using UnityEngine;
using Stickman.Config;
using Stickman.Game;

namespace Stickman.Manager
{
    public class AchievementManager : AFramework.Singleton<AchievementManager>, AFramework.ISaveData
    {
        public enum EAchievementType { IN_THE_BAG = 8, PLUCK_CAT_BUTT = 9 }
        ////////////////////////////////////////////////////////////////////////////
        // Savedata -> Container for the player's specific data that is saved
        private AchievementDictionary mData;
        /// <summary>
        /// Named, Serializable subclass of the generic SerializableDictionaryBase; it is the type
        /// SetData parses with JsonUtility and GetData hands back for saving.
        /// </summary>
        [Serializable]
        public class AchievementDictionary : SerializableDictionaryBase<int, AchievementData> { }

        ////////////////////////////////////////////////////////////////////////////
		// Configdata -> Default data sheet in JSON
        private List<AchievementInfo> mInfos;

        ////////////////////////////////////////////////////////////////////////////
        // Variables
        protected Dictionary<int, PassiveSkill> mPassiveSkills = null;

        ////////////////////////////////////////////////////////////////////////////
        // Main functions
        public void Init()
        {
            ////////////////////////////////////////////////////////////////////////////
            // Init configdata
            mInfos = AFramework.Singleton<ConfigManager>.instance.mConfigAchievement.GetConfigList();

            // UpdateNotice returns at once while mInfos is null, so this call is the first that
            // can light the badge when SetData ran before Init.
            UpdateNotice();
        }
        /// <summary>
        /// Ids below 0 are ignored; the name overload relies on this to drop names that
        /// FindAchievementIdByName did not find.
        /// </summary>
        public void AchievementAdd(int id, long num = 1)
        {
            if (id < 0)
            {
                return;
            }

            if (!mData.ContainsKey(id))
                mData[id] = new AchievementData();

            var data = mData[id];
            var config = AFramework.Singleton<ConfigManager>.instance.mConfigAchievement.GetConfig(id);

            // currentState records whether the next level was already claimable before adding, and
            // UpdateNotice runs only on the change from not claimable to claimable. Example:
            // ClaimedLevel 0, requirement 10, CurrentPoint 8; adding 3 gives 11 ≥ 10 and refreshes
            // the badge, while further additions do not. data is the same object as mData[id],
            // since the compound assignment on the indexer result compiles only for a reference
            // type.
            long nextreq = config.GetRequirement(data.ClaimedLevel);
            bool currentState = mData[id].ClaimedLevel < config.MaxLevel && ( !(data.CurrentPoint < nextreq) );
            mData[id].CurrentPoint += num;
            if (!currentState)
            {
                if ( (data.ClaimedLevel < config.MaxLevel) && (data.CurrentPoint >= nextreq) )
                {
                    // AchievementReached!
                    UpdateNotice();
                }
            }

            // Check if it has a gps code. If yes, update gpgs data.
            if (!string.IsNullOrEmpty(config.GPSID))
            {
                // The external achievement is incremented by the same amount, cast to int, whether
                // or not a level was reached.
                AFramework.Singleton<AFramework.GooglePlayServiceManager>.instance.IncrAchievement(config.GPSID, (int)num);
            }
            
        }
        public void AchievementAdd(string name, long num)
        {
            int id = FindAchievementIdByName(name);
            if (id >= 0)
                AchievementAdd(id, num);
        }
        public void AchievementSet(int id, long num)
        {
            if (id < 0)
            {
                return;
            }

            if (!mData.ContainsKey(id))
                mData[id] = new AchievementData();

            var data = mData[id];
            var config = AFramework.Singleton<ConfigManager>.instance.mConfigAchievement.GetConfig(id);

            // Only a higher value is stored, so points never go down: CurrentPoint 50 with num 30
            // stays 50, yet the SetAchievement call below still receives 30.
            if (num > data.CurrentPoint)
            {
                long nextreq = config.GetRequirement(data.ClaimedLevel);
                bool currentState = data.ClaimedLevel < config.MaxLevel && ( !(data.CurrentPoint < nextreq) );
                data.CurrentPoint = num;
                if (!currentState)
                {
                    if ( (data.ClaimedLevel < config.MaxLevel) && (data.CurrentPoint >= nextreq) )
                    {
                        // AchievementReached!
                        UpdateNotice();
                    }
                }
            }

            // Check if it has a gps code. If yes, update gpgs data.
            if (!string.IsNullOrEmpty(config.GPSID))
            {
                AFramework.Singleton<AFramework.GooglePlayServiceManager>.instance.SetAchievement(config.GPSID, (int)num);
            }
        }
        public void AchievementSet(string name, long num)
        {
            int id = FindAchievementIdByName(name);
            if (id >= 0)
                AchievementSet(id, num);
        }

        public void ClaimAchievementReward(int id)
        {
            AchievementData data = GetAchievementData(id);
            var config = AFramework.Singleton<ConfigManager>.instance.mConfigAchievement.GetConfig(id);

            // Nothing is granted once every level up to MaxLevel is claimed.
            if (data.ClaimedLevel >= config.MaxLevel)
            {
                return;
            }

            // Perform the rewarding
            eAchievementRewardType rewardtype = config.GetRewardType(data.ClaimedLevel);
            long rewardamount = config.GetRewardNum(data.ClaimedLevel);
            // Type and amount are read for the level being claimed before ClaimedLevel advances.
            // ActiveAchievementBuff then reads GetRewardNum(ClaimedLevel − 1), the same level, so
            // this increment must stay before the switch.
            data.ClaimedLevel++;
            switch (rewardtype)
            {
                case eAchievementRewardType.Diamond:
                    AFramework.SingletonMono<GameDataManager>.instance.AddDiamond((int)rewardamount);	// We are sure that the gem won't be more than 4 bytes
                    break;
                case eAchievementRewardType.WoodenChest:
                    AFramework.SingletonMono<GameDataManager>.instance.AddFreeChest((int)ChestId.Wooden, (int)rewardamount);
                    break;
                case eAchievementRewardType.RareChest:
                    AFramework.SingletonMono<GameDataManager>.instance.AddFreeChest((int)ChestId.Golden, (int)rewardamount);
                    break;
                case eAchievementRewardType.CritDmgBuff:
                case eAchievementRewardType.DamageBuff:
                    // Buff rewards add no currency; they re-apply every achievement buff skill
                    // from the claimed levels.
                    ActiveAchievementBuff();
                    break;
            }
            
            UpdateNotice();
        }

        // Getter functions
        public AchievementData GetAchievementData(int id)
        {
            // Looking up an unknown id adds an empty entry, so even reads grow the saved
            // dictionary.
            if (!mData.ContainsKey(id))
                mData[id] = new AchievementData();

            return mData[id];
        }
        private int FindAchievementIdByName(string name)
        {
            // Linear search over the config list by Name; returns -1 when no entry matches.
            AchievementInfo item = mInfos.Find(x => x.Name == name);
            if (item != null)
                return item.Id;
            return -1;
        }

        public void ActiveAchievementBuff()
        {
            // Skills are built once, on the first call: one for each config whose first reward is
            // DamageBuff or CritDmgBuff, with a zero Duration, attached to hero 0. Later calls
            // reuse them.
            if (mPassiveSkills == null)
            {
                mPassiveSkills = new Dictionary<int, PassiveSkill>();
                for (int idx = 0; idx < mInfos.Count; ++idx)
                {
                    AchievementInfo curInfo = mInfos[idx];
                    if (curInfo.Rewards[0].Type == eAchievementRewardType.DamageBuff || curInfo.Rewards[0].Type == eAchievementRewardType.CritDmgBuff)
                    {
                        SkillEffectStat skillStat = new SkillEffectStat();

                        if (curInfo.Rewards[0].Type == eAchievementRewardType.DamageBuff)
                            skillStat.ClassName = "DamageBuffAll";
                        else if (curInfo.Rewards[0].Type == eAchievementRewardType.CritDmgBuff)
                            skillStat.ClassName = "CritDamBuffAll";
                        else
                            Debug.LogError("Unknow bonus effect");

                        skillStat.Duration = 0;

                        SkillStat appliedSkill = new SkillStat();
                        appliedSkill.SkillEffects = new List<SkillEffectStat>();
                        appliedSkill.SkillEffects.Add(skillStat);

                        PassiveSkill skillObject = new PassiveSkill();
                        // Keyed by achievement id so the loop below can match each skill to its
                        // saved progress.
                        mPassiveSkills[curInfo.Id] = skillObject;

                        // Hacky way but fast
                        skillObject.Init(appliedSkill, AFramework.Singleton<HeroesManager>.instance.GetHero(0), false);
                    }
                }
            }

            // Skills whose achievement has no saved entry or no claimed level are left alone. For
            // the others the skill is deactivated, its effect Damage set to the reward of the
            // highest claimed level, and activated again, so each call sets the value from the
            // latest claim; ClaimedLevel 3 uses GetRewardNum(2).
            foreach (var item in mPassiveSkills)
            {
                int k = item.Key;
                if (!mData.ContainsKey(k))
                    continue;

                // Make sure it's achieved
                AchievementData curAchievement = mData[k];
                if (curAchievement.ClaimedLevel <= 0)
                    continue;

                // Add the difference
                AchievementInfo refInfo = AFramework.Singleton<ConfigManager>.instance.mConfigAchievement.GetConfig(k);
                PassiveSkill refSkill = item.Value;
                long reward = refInfo.GetRewardNum(curAchievement.ClaimedLevel - 1);

                refSkill.DeActiveSkill();
                refSkill.Stat.SkillEffects[0].Damage = (int)reward;
                refSkill.ActiveSkill();

            }
        }

        ////////////////////////////////////////////////////////////////////////////
        // Datarecords management

        // SaveData should return the decorator object of container
        // On player loading in, set the data (if this is a new save, this holds an empty string)
        public object GetData()
        {
            return mData;
        }
        public void SetData(string data)
        {
            if (data == string.Empty)
            {
                mData = new AchievementDictionary();
            }
            else
            {
                mData = JsonUtility.FromJson<AchievementDictionary>(data);
            }
            // Refreshing the badge here covers a save loaded after Init has already run.
            UpdateNotice();
        }

        // Register the SaveData into SaveDataManager
        public void RegisterSaveData()
        {
            AFramework.Singleton<AFramework.SaveGameManager>.instance.RegisterMandatoryData("AchievemeData", this);
        }

        void UpdateNotice()
        {
            // Achievement Notice
            if (mInfos == null)
                return;

            bool canshow = false;
            // Uses the loop index as both the achievement id and the config id, so it covers ids 0
            // through Count − 1 and creates empty entries for any that are missing. canshow ends
            // true if at least one achievement has CurrentPoint at or above its next requirement
            // and is below MaxLevel.
            for (int i = 0; i < mInfos.Count; ++i)
            {
                // Check for everything in the config
                AchievementData data = AFramework.Singleton<AchievementManager>.instance.GetAchievementData(i);
                AchievementInfo info = AFramework.Singleton<ConfigManager>.instance.mConfigAchievement.GetConfig(i);

                long nextreq = info.GetRequirement(data.ClaimedLevel);

                canshow |= data.CurrentPoint >= nextreq && data.ClaimedLevel < info.MaxLevel;
            }

            AFramework.Singleton<AFramework.NoticeManager>.instance.GetNotice(AFramework.eNoticeLocation.BattleHud_Achievement).Value = canshow;
        }
    }

}
