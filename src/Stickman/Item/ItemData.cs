using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stickman.Item
{
    // Base item class, even this classes is not abstract, but it shouldn't be use by this way
    [Serializable]
    public class ItemData
    {
        public int ItemId;
        public int TemplateId;
        public int ItemType;

        /// <summary>
        /// For equipment these hold the raw rolls of 1 to 10000, not final values.
        /// </summary>
        public List<ItemEffectData> Effects;
    }

    [Serializable]
    public class ItemEffectData
    {
        public string Name;
        public int Percentage;
        public int Amount;
        public float Duration;
    }
}
