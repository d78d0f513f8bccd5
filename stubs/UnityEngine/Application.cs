// Stand-in for UnityEngine.Application, Screen, SleepTimeout, QualitySettings and SystemInfo; paths from GAME_DATA/GAME_ASSETS, reachability from GAME_INTERNET.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Returns fixed values where Unity reads the device: screen size, dpi, identifier and
	/// SystemInfo. OpenURL only logs, where Unity opens the link, and Quit sets a flag rather than
	/// ending the player.
	/// </summary>
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		static string sDataPath;

		public static string persistentDataPath
		{
			get
			{
				if (sDataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA");
					sDataPath = string.IsNullOrEmpty(env) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".stickman-data") : Path.GetFullPath(env);
					Directory.CreateDirectory(sDataPath);
				}
				return sDataPath;
			}
		}

		internal static void ResetPaths()
		{
			sDataPath = null;
		}

		public static NetworkReachability internetReachability
		{
			get
			{
				switch ((Environment.GetEnvironmentVariable("GAME_INTERNET") ?? "wifi").Trim().ToLowerInvariant())
				{
					case "none": return NetworkReachability.NotReachable;
					case "carrier": return NetworkReachability.ReachableViaCarrierDataNetwork;
					default: return NetworkReachability.ReachableViaLocalAreaNetwork;
				}
			}
		}

		public static string identifier
		{
			get { return "com.stickman.idle"; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url)
		{
			EngineLoop.Log.WriteLine("OpenURL " + url);
		}

		// Sends OnApplicationQuit to every live script and raises EngineLoop.QuitRequested.
		public static void Quit()
		{
			EngineLoop.Log.WriteLine("Application.Quit");
			EngineLoop.SendToAll("OnApplicationQuit");
			EngineLoop.QuitRequested = true;
		}
	}

	public static class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout { get; set; } = -2;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return "Stand-in device"; }
		}

		public static string deviceUniqueIdentifier
		{
			get { return "standin-device-0001"; }
		}
	}
}
