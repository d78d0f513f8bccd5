/*
 * Runs a daily login reward track. The reward list comes from ConfigDailyReward.json; the saved
 * state is the number of claimed days and the UTC time after which the next claim opens.
 * ClaimReward grants the entry at ClaimedDay modulo the list length and pushes the next opening to
 * the following UTC midnight, allowing one claim per UTC day. SetData must run before Init,
 * because Init calls HaveRewardToClaim to decide whether to push the daily reward popup.
 */
using System.Collections.Generic;
using System;
using AFramework;
using System.Globalization;

namespace Stickman.Manager
{
    public class DailyRewardManager : Singleton<DailyRewardManager>, ISaveData
    {

        public enum eDailyRewardType
        {
            Diamond = 0,
            Gold = 1,
            WoodenChest = 2,
            RareChest = 3,
            LegendChest = 4,
            RainGold = 5,
            InstantKill = 6
        }

        [Serializable]
        public class DailyReward
        {
            public eDailyRewardType Type;
            public long Num;
        }

        ////////////////////////////////////////////////////////////////////////////
        // GLB config
        [Serializable]
        public class DailyRewardConfig : GConfigDataTable<DailyReward>
        {
            public DailyRewardConfig() : base("DailyRewardConfig")
            {

            }
            public List<DailyReward> GetConfigList()
            {
                return records;
            }
        }

        private DailyRewardConfig mDailyRewardConfig;
        private bool mIsInited = false;

        public void Init()
        {
            if (mIsInited)
            {
                return;
            }

            ConfigLoader.LoadDataConfig(ref mDailyRewardConfig, "Assets/App/Dlc/HD/Common/Config/ConfigDailyReward.json");

            mIsInited = true;

            // The popup is pushed only once the first tutorial is complete; otherwise nothing is
            // shown here.
            if (HaveRewardToClaim() && AFramework.SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)TutorialName.First))
                AFramework.SingletonMono<PopUpManager>.instance.PushPopup("PopupDailyReward", null);
        }

        private class DailyRewardSaveData
        {
            public string NextTime;
            public int ClaimedDay;

            /// <summary>
            /// A new save opens at today's UTC midnight, which has already passed, so the first
            /// claim is available at once. Times are stored as invariant-culture strings and parsed
            /// back the same way.
            /// </summary>
            public DailyRewardSaveData()
            {
                NextTime = DateTime.UtcNow.Date.ToString(CultureInfo.InvariantCulture);
                ClaimedDay = 0;
            }
        }

        private DailyRewardSaveData mData;

        public bool HaveRewardToClaim()
        {
            // True once the current UTC time is past NextTime; GetRemainTime gives the same gap
            // with the sign flipped, negative while a claim is open.
            return ((DateTime.UtcNow - DateTime.Parse(mData.NextTime, CultureInfo.InvariantCulture)).TotalSeconds > 0);
        }

        public double GetRemainTime()
        {
            return (DateTime.Parse(mData.NextTime, CultureInfo.InvariantCulture) - DateTime.UtcNow).TotalSeconds;
        }

        public int GetClaimedDay()
        {
            return mData.ClaimedDay;
        }

        public List<DailyReward> GetDailyRewardList()
        {
            // Returns the 30-day page holding the current day. Example: 60 entries and ClaimedDay
            // 45 give position 45, page 1, entries 30 to 59. The list length must be a multiple of
            // 30 and at least 30, or GetRange cannot take 30 entries.
            int curmodday = mData.ClaimedDay % mDailyRewardConfig.GetConfigList().Count;
            int index = curmodday / 30;
            return mDailyRewardConfig.GetConfigList().GetRange(index * 30, 30);
        }

        public void ClaimReward(int xReward = 1)
        {
            if (!HaveRewardToClaim())
            {
                return;
            }

            int curmodday = mData.ClaimedDay % mDailyRewardConfig.GetConfigList().Count;
            var reward = mDailyRewardConfig.GetConfigList()[curmodday];

            // NextTime moves to the next UTC midnight rather than 24 hours ahead, so a claim at
            // 23:00 opens the next one an hour later.
            mData.NextTime = DateTime.UtcNow.Date.AddDays(1).ToString(CultureInfo.InvariantCulture);
            mData.ClaimedDay++;

            // xReward multiplies the configured amount, so 2 doubles it; every type but Gold is
            // cast to int after multiplying.
            switch (reward.Type)
            {
                case eDailyRewardType.Diamond:
                    SingletonMono<GameDataManager>.instance.AddDiamond((int) (reward.Num * xReward));
                    break;
                case eDailyRewardType.Gold:
                    SingletonMono<GameDataManager>.instance.AddGold(reward.Num * xReward);
                    break;
                case eDailyRewardType.RareChest:
                    SingletonMono<GameDataManager>.instance.AddFreeChest((int)ChestId.Golden, (int)(reward.Num * xReward));
                    break;
                case eDailyRewardType.WoodenChest:
                    SingletonMono<GameDataManager>.instance.AddFreeChest((int)ChestId.Wooden, (int)(reward.Num * xReward));
                    break;
                case eDailyRewardType.LegendChest:
                    SingletonMono<GameDataManager>.instance.AddFreeChest((int)ChestId.Legendary, (int)(reward.Num * xReward));
                    break;
                case eDailyRewardType.RainGold:
                    SingletonMono<GameDataManager>.instance.AddDiamondSkill_GoldRain((int)(reward.Num * xReward));
                    break;
                case eDailyRewardType.InstantKill:
                    SingletonMono<GameDataManager>.instance.AddDiamondSkill_InstantKill((int)(reward.Num * xReward));
                    break;
            }

        }

        // Return the object to save to the datasave
        public object GetData()
        {
            return mData;
        }
        public void SetData(string data)
        {
            // Null or empty data starts a new track at day 0.
            if (string.IsNullOrEmpty(data))
            {
                mData = new DailyRewardSaveData();
            }
            else
            {
                mData = UnityEngine.JsonUtility.FromJson<DailyRewardSaveData>(data);
            }
        }

        // Register the data to gamedata.
        public void RegisterSaveData()
        {
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("DailyRewardData", this);
        }
    }
}
