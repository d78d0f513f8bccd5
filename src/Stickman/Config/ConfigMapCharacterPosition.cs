/*
 * A ScriptableObject holds serializable position lists for heroes, enemies and bosses. MapData
 * entries name a map's bundle, its data paths and its character name lists.
 */
using System;
using UnityEngine;

namespace Stickman.Config
{
	[Serializable]
	public class ConfigMapCharacterPosition : ScriptableObject
	{
		public Vector3[] Hero;
		public Vector3[] Enemy;
		public Vector3[] Boss;
    }

    [Serializable]
    public class MapData
    {
        public string Name;
        public string BundleName;
        public string GraphicDataPath;
        public string PositionDataPath;
        public string[] EnemyList;
        public string[] BossList;
        public string[] MiniBossList;
    }
}
