// Stands in for the AssetBundles manager plug-in (AssetBundles.AssetBundleManager): bundles are "downloaded" at once
// by opening them through the engine stand-in's AssetBundle from the repo's folder Assets/App/Dlc/HD/<bundle name>
// (e.g. common -> Assets/App/Dlc/HD/Common). A bundle with no such folder counts as downloaded with nothing to preload.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
	public static class AssetBundleManager
	{
		private const string BundleFolder = "Assets/App/Dlc/HD/";
		private static readonly object sManifest = new object();
		private static readonly Dictionary<string, AssetBundle> sLoaded = new Dictionary<string, AssetBundle>();

		// Nothing to fetch first: the manifest is there from the start.
		public static object AssetBundleManifestObject
		{
			get { return sManifest; }
		}

		public static void LoadAssetBundle(string assetBundleName)
		{
			if (!sLoaded.ContainsKey(assetBundleName))
			{
				sLoaded[assetBundleName] = FolderExists(BundleFolder + assetBundleName) ? AssetBundle.LoadFromFile(BundleFolder + assetBundleName) : null;
			}
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			AssetBundle bundle;
			if (sLoaded.TryGetValue(assetBundleName, out bundle))
			{
				sLoaded.Remove(assetBundleName);
				if (bundle != null)
				{
					bundle.Unload(false);
				}
			}
		}

		public static bool IsAssetBundleDownloaded(string assetBundleName)
		{
			return sLoaded.ContainsKey(assetBundleName);
		}

		public static bool IsDownloading()
		{
			return false;
		}

		// Null when the bundle was never downloaded or could not be opened.
		public static AssetBundleRequest LoadFullAssetAync(string assetBundleName)
		{
			AssetBundle bundle;
			if (!sLoaded.TryGetValue(assetBundleName, out bundle) || bundle == null)
			{
				return null;
			}
			return bundle.LoadAllAssetsAsync();
		}

		// Each segment matched case-insensitively under the assets root, as the engine stand-in resolves paths.
		private static bool FolderExists(string assetPath)
		{
			string dir = AssetLoader.Root;
			foreach (string segment in assetPath.Split('/'))
			{
				dir = Array.Find(Directory.GetDirectories(dir), d => string.Equals(Path.GetFileName(d), segment, StringComparison.OrdinalIgnoreCase));
				if (dir == null)
				{
					return false;
				}
			}
			return true;
		}
	}
}
