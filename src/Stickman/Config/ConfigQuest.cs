/*
 * Holds the quest table, indexed by id and by type. Right after loading, each quest's %key%
 * placeholders are filled from its quest dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using AFramework;
using System;
using com.spacepuppy.Collections;

namespace Stickman.Config
{
    [System.Serializable]
    public class QuestInfo
    {
        [Serializable]
        public class QuestDictionary : SerializableDictionaryBase<string, long>
        {
        }
        [Serializable]
        public class RewardDictionary : SerializableDictionaryBase<string, float>
        {
        }


        public int id;
        public QuestType type;
        public int difficulty;
        public string text;
        public string icon;
        public int next_quest;
        public QuestDictionary quest;
        public RewardDictionary reward;

        /// <summary>
        /// Replaces each %key% with its value. The text "Kill %count% foes" with count 50 becomes
        /// "Kill 50 foes". The text is overwritten, so a second call finds nothing to replace.
        /// </summary>
        public void UpdateDescriptionText()
        {
            foreach (var item in quest)
            {
                this.text = this.text.Replace('%' + item.Key + '%', item.Value.ToString());
            }
        }
    }

    public class ConfigQuest : GConfigDataTable<QuestInfo>
    {
        public ConfigQuest():base("ConfigQuest")
        {

        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("id");
            RebuildIndexField<QuestType>("type");
            foreach (var item in records)
            {
                item.UpdateDescriptionText();
            }
        }


        public List<QuestInfo> GetConfigList()
        {
            return this.records;
        }

        public QuestInfo GetConfig(int id)
        {
            return FindRecordByIndex<int>("id", id);
        }

        /// <summary>
        /// Returns every quest of the given type through the type index.
        /// </summary>
        public List<QuestInfo> GetConfig(QuestType type)
        {
            return FindRecordsByIndex<QuestType>("type", type);
        }
    }
}
