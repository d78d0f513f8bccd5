/*
 * Holds equipment templates. Each one carries a type, an image path, a required hero and effect
 * templates whose value arrays and drop rate come from data. The table is indexed by id for single
 * lookups and by Type, so GetConfigByType returns every template that shares a type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stickman.Config
{
	[Serializable]
	public class EquipmentEffectTemplate
	{
		public string Name;
		public int[] Percentage;
		public int[] Amount;
		public float[] Duration;
		public int DropRate;
        /// <summary>
        /// Starts at 1 in a newly constructed instance.
        /// </summary>
        public int Beauty = 1;

    }

	[Serializable]
	public class EquipmentTemplate
	{
		public int id;
		public int Type;
		public string Description;
		public string ImagePath;
		public EquipmentEffectTemplate[] Effects;
		public int HeroRequire;
	}

	//0: weapon, 1: armor, 2: helmet, 3: boot, 4: ring, 5: necklace
	public class ConfigEquipmentTemplate : AFramework.GConfigDataTable<EquipmentTemplate>
	{
        public ConfigEquipmentTemplate() : base("ConfigEquipmentTemplate")
        {
        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("id");
            RebuildIndexField<int>("Type");
        }

		public List<EquipmentTemplate> GetConfigList()
		{
			return records;
		}

		public EquipmentTemplate GetConfig(int id)
		{
			return FindRecordByIndex<int>("id", id);
		}

		public List<EquipmentTemplate> GetConfigByType(int type)
		{
			return FindRecordsByIndex<int>("Type", type);
		}
    }
}
