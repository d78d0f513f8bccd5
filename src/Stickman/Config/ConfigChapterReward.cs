/*
 * Holds the chapter table, indexed by Chapter. After loading, it gives each chapter the first
 * stage number it covers. Stage lookups and the main-boss check rely on that number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AFramework;
using Stickman.Game;

namespace Stickman.Config
{
    [Serializable]
    public class ChapterRewardData
    {
        public short Chapter;
        public short NumberStage;
        public string RewardType;
        public int RewardValue;
        public int RequireStage
        {
            get;
            set;
        }
        public string ChapterLand;
        public string MainBossName;
        public eCharacterElement MainBossElement;
        public eCharacterElement[] MiniBossElement;

        /// <summary>
        /// True for a chapter's last stage. A chapter with RequireStage 11 and 15 stages has its
        /// boss on stage 25.
        /// </summary>
        public bool IsMainBossStage(int stageNum)
        {
            return stageNum == NumberStage + RequireStage - 1;
        }
    }

    public class ConfigChapterReward : GConfigDataTable<ChapterRewardData>
    {
        public ConfigChapterReward() : base("ConfigChapterReward")
        {

        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<short>("Chapter");
            int stageCount = 1;//bat dau tu stage 1
            // Keeps a running total in record order. NumberStage values of 10 and then 15 give
            // RequireStage 1, 11 and 26.
            for (int i = 0; i < records.Count; i++)
            {
                records[i].RequireStage = stageCount;
                stageCount += records[i].NumberStage;
            }
        }

        public ChapterRewardData GetConfig(int id)
        {
            return FindRecordByIndex<short>("Chapter", (short)id);
        }

        /// <summary>
        /// Returns the chapter just before the first one that starts past stageNum. With starts at
        /// 1 and 11, stage 10 picks chapter one. Stages beyond every start get the last record, and
        /// an empty table throws.
        /// </summary>
        public ChapterRewardData GetConfigByStage(int stageNum)
        {
            for (int i = 1; i < records.Count; i++)
            {
                if (records[i].RequireStage > stageNum)
                    return records[i - 1];
            }
            return records[records.Count - 1];
        }

        public List<ChapterRewardData> GetConfigList()
        {
            return records;
        }
    }
}
