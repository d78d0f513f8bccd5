using System;

namespace AFramework
{
    public class JsonHelper
    {
        /// <summary>
        /// A position written in config JSON as {"X":..,"Y":..,"Z":..}.
        /// </summary>
        [Serializable]
        public class Vector3
        {
            public float X;
            public float Y;
            public float Z;
        }
    }
}
