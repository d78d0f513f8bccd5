// Stand-in for UnityEngine.Time: simulated, advanced by EngineLoop.Step each frame.
namespace UnityEngine
{
	public static class Time
	{
		static double sTime, sUnscaledTime, sLevelLoadTime;
		static float sDeltaTime, sUnscaledDeltaTime, sTimeScale = 1f;
		static int sFrameCount;

		public static float time { get { return (float)sTime; } }
		/// <summary>
		/// Here this is the sum of the simulated unscaled steps and changes only when a frame
		/// advances. In Unity it reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)sUnscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)(sTime - sLevelLoadTime); } }
		public static float deltaTime { get { return sDeltaTime; } }
		public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
		public static int frameCount { get { return sFrameCount; } }

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float step)
		{
			sFrameCount++;
			sUnscaledDeltaTime = step;
			sDeltaTime = step * sTimeScale;
			sUnscaledTime += step;
			sTime += sDeltaTime;
		}

		internal static void LevelLoaded()
		{
			sLevelLoadTime = sTime;
		}

		internal static void Reset()
		{
			sTime = sUnscaledTime = sLevelLoadTime = 0;
			sDeltaTime = sUnscaledDeltaTime = 0f;
			sTimeScale = 1f;
			sFrameCount = 0;
		}
	}
}
