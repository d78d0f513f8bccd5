/*
 * Holds map progress rows, each with a title, a background, a level span and a reward. GetConfig
 * looks a row up by id, and GetConfigList returns the loaded list itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AFramework;

namespace Stickman.Config
{
    [Serializable]
    public class MapProgressData
    {
        public int id;

        public string RewardTitle;

        public string Background;

        /// <summary>
        /// StartLevel and EndLevel bound the row's level span. Nothing in this file checks how
        /// spans line up across rows.
        /// </summary>
        public int StartLevel;
        public int EndLevel;
        public string RewardType;
        public int RewardValue;

    }

    public class ConfigMapProgress : GConfigDataTable<MapProgressData>
    {
        public ConfigMapProgress() : base("ConfigMapProgress")
        {
        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("id");
        }

        public MapProgressData GetConfig(int id)
        {
            return FindRecordByIndex<int>("id", id);
        }

        public List<MapProgressData> GetConfigList()
        {
            return records;
        }
    }
}
