/*
 * Holds enemy CharacterInfo rows, indexed after loading by both id and Name, so GetConfig and
 * GetConfigByName can look one up by either key.
 */
using System.Collections.Generic;
using AFramework.DLC;
using AFramework;
using Stickman.Game;

namespace Stickman.Config
{
	public class ConfigEnemies : GConfigDataTable<CharacterInfo>
    {
        public ConfigEnemies() : base("ConfigEnemies")
        {
        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("id");
            RebuildIndexField<string>("Name");
        }

        public List<CharacterInfo> GetConfigList()
        {
            return records;
        }

        public CharacterInfo GetConfig(int id)
        {
            return FindRecordByIndex<int>("id", id);
        }

        public CharacterInfo GetConfigByName(string name)
        {
            return FindRecordByIndex<string>("Name", name);
        }
    }
}
