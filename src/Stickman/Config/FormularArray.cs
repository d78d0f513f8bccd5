/*
 * Holds named float arrays indexed by name, so GetConfig fetches the record for an array by its
 * exact name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Stickman.Config
{
    [Serializable]
    public class FormularArrayData
    {
        public string name;
        public float[] data;
    }

    public class FormularArray : AFramework.GConfigDataTable<FormularArrayData>
    {
        public FormularArray()
            : base("FormularArray")
        {
        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<string>("name");
        }

        public List<FormularArrayData> GetConfigList()
        {
            return records;
        }

        public FormularArrayData GetConfig(string name)
        {
            return FindRecordByIndex<string>("name", name);
        }
    }
}
