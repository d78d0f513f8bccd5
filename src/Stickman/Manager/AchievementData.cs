/*
 * Serializable achievement progress: accumulated points and the claimed level.
 */
using Stickman;

namespace Stickman.Manager
{
    [System.Serializable]
	public class AchievementData
	{
        public long CurrentPoint;
        public int ClaimedLevel;
    }
}
