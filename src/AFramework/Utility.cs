using System;
using UnityEngine;

namespace AFramework
{
    public static class Utility
    {
        public static bool HasInternet()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static string GetUDID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>
        /// The folder saves and downloaded data live in.
        /// </summary>
        public static string GetSavePath()
        {
            return Application.persistentDataPath;
        }

        /// <summary>
        /// Rounds to the given number of decimals, e.g. 12.3456 with 1 gives 12.3.
        /// </summary>
        public static float NormalizeFloat(float value, int decimals)
        {
            return (float)Math.Round(value, decimals);
        }

        /// <summary>
        /// The first descendant with this name at any depth, inactive ones included; null if none.
        /// Nearer levels are searched first.
        /// </summary>
        public static Transform FindDeepChild(this Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                    return child;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform found = parent.GetChild(i).FindDeepChild(name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
