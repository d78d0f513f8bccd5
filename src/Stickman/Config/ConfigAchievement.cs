/*
 * Loads achievement rows, indexes them by Id, and works out per-level requirements and rewards.
 * Each getter clamps the level to MaxLevel − 1. It reads the arrays while the level is in range
 * and extrapolates linearly past their end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stickman.Config
{
[Serializable]
	public class AchievementInfo
	{
		public int Id;
		public string Name;
		public string Description;
		public long[] Requirements;
		public AchievementReward[] Rewards;
		public int MaxLevel;
		public long RequirementPerLevel;
		public AchievementReward RewardPerLevel;
		public string GPSID;
		public string GPSID_Premium;
		/// <summary>
		/// Past the table, the result is the last Num plus RewardPerLevel.Num for each extra level.
		/// With three rewards ending at 100, a step of 20 and level 5, this gives 100 + 20 × 3 =
		/// 160. Rewards must not be empty.
		/// </summary>
		public long GetRewardNum(int claimLevel)
		{
			if (claimLevel >= MaxLevel)
				claimLevel = MaxLevel - 1;
			if (claimLevel < Rewards.Length)
				return Rewards[claimLevel].Num;
			else
				return Rewards[Rewards.Length - 1].Num + RewardPerLevel.Num * (claimLevel - Rewards.Length + 1);
		}
		public eAchievementRewardType GetRewardType(int claimLevel)
		{
			if (claimLevel >= MaxLevel)
				claimLevel = MaxLevel - 1;
			if (claimLevel < Rewards.Length)
				return Rewards[claimLevel].Type;
			else
				return RewardPerLevel.Type;
		}
		/// <summary>
		/// Thresholds follow the same scheme. With Requirements {10, 50, 100}, a step of 50 and
		/// level 4, the result is 100 + 50 × 2 = 200.
		/// </summary>
		public long GetRequirement(int claimLevel)
		{
			claimLevel = claimLevel > MaxLevel - 1 ? MaxLevel - 1 : claimLevel;
			if (claimLevel < Requirements.Length)
                return Requirements[claimLevel];
			else
				return Requirements[Requirements.Length - 1] + RequirementPerLevel * (claimLevel - Requirements.Length + 1);
		}
	}
    [Serializable]
    public class AchievementReward
    {
        public eAchievementRewardType Type;
        public long Num;
    }
    public class ConfigAchievement : AFramework.GConfigDataTable<AchievementInfo>
    {
        public ConfigAchievement()
		: base("ConfigAchievement")
        {
        }
        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("Id");
        }
        public List<AchievementInfo> GetConfigList()
        {
            return records;
        }

        public AchievementInfo GetConfig(int id)
        {
            return FindRecordByIndex<int>("Id", id);
        }
    }
}
