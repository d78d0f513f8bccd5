/*
 * An asset of map entries. FindMap returns the first entry whose name matches exactly, or null if
 * none does.
 */
using UnityEngine;
using System;

namespace Stickman.Config
{
    [Serializable]
    public class ConfigMapData : ScriptableObject
    {
        public MapData[] Data;

        public MapData FindMap(string mapName)
        {
            return Array.Find(Data, x => x.Name == mapName);
        }
    }
}
