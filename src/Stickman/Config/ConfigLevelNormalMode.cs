/*
 * Holds per-level values for normal mode, one row per LEVEL, indexed on that column for GetConfig.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Stickman.Config
{
    [Serializable]
    public class ConfigLevelNormalModeData
    {
        /// <summary>
        /// The DMG, HP, REWARD, WAVE_EN and OFFLINE_GOLD columns are kept as strings, while the
        /// speeds and ELEMENT_FACTOR are floats. Nothing in this file converts the strings.
        /// </summary>
        public int LEVEL;
        public string BOSS_DMG;
        public float BOSS_SPD;
        public string BOSS_HP;
        public string BOSS_REWARD;
        public string WAVE_EN;
        public string EN_DMG;
        public float EN_SPD;
        public string EN_HP;
        public string EN_REWARD;
        public float ELEMENT_FACTOR;
        public string OFFLINE_GOLD;
    }
    public class ConfigLevelNormalMode : AFramework.GConfigDataTable<ConfigLevelNormalModeData>
    {
        public ConfigLevelNormalMode()
            : base("ConfigLevelNormalMode")
        {
        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("LEVEL");
        }

        public List<ConfigLevelNormalModeData> GetConfigList()
        {
            return records;
        }

        public ConfigLevelNormalModeData GetConfig(int id)
        {
            return FindRecordByIndex<int>("LEVEL", id);
        }
    }
}
