/*
 * Holds hero CharacterInfo rows indexed by id. GetConfigHeroes returns the loaded list itself, not
 * a copy.
 */
using System.Collections.Generic;
using AFramework.DLC;
using AFramework;
using Stickman.Game;

namespace Stickman.Config{
	public class ConfigHeroes : GConfigDataTable<CharacterInfo>
    {
        public ConfigHeroes() : base("ConfigHeroes")
        {
        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("id");
        }

        public List<CharacterInfo> GetConfigHeroes()
        {
            return records;
        }

        public CharacterInfo GetConfigHero(int id)
        {
            return FindRecordByIndex<int>("id", id);
        }
    }
}
