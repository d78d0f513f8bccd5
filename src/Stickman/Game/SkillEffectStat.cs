/*
 * Serializable settings for one skill effect. Effects read Damage as their magnitude and a
 * positive Duration, in seconds, as their lifetime.
 */
using System;

namespace Stickman.Game {
    [Serializable]
    public class SkillEffectStat{
		
		public string ClassName = null;
		public int Damage = 0;
		public float Duration = 0;
		public string GraphicEffect = null;
		public System.Collections.Hashtable Extra = null;

	}
}
