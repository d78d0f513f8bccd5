/*
 * Runs loading passes in a persistent singleton. StartLoadingState stores three lists: bundles to
 * unload, bundles to load whole and custom asset lists. The LoadResource coroutine then shows the
 * loading canvas and camera and unloads, downloads and caches the bundles. It also adds the
 * build-index-1 scene if that scene is absent, caches the custom assets, warms two popups on the
 * first pass and hides the screen again. IsLoading holds for the whole pass. Update raises the
 * displayed percentage by one per frame up to a cap that LoadResource lifts stage by stage.
 */
using System.Collections;
using System.Collections.Generic;
using AFramework;
using AssetBundles;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace Stickman
{
    public class LoadingState : SingletonMono<LoadingState>
    {
		public GameObject	Canvas;
		public GameObject	LoadingCamera;

        public LocalizedText LoadingText;

		public bool IsLoading
		{
			get { return mIsLoading; }
		}

		private bool mIsLoading;
		
		private int mMaxPercent = 100;
		private int mCurrentPercent;
		/// <summary>
		/// One instance is reused for every end-of-frame wait.
		/// </summary>
		WaitForEndOfFrame waitTime = new WaitForEndOfFrame();
		/// <summary>
		/// The popup warm-up happens only on the first pass.
		/// </summary>
		private bool mWarmUpPopups = true;
		/// <summary>
		/// Start time of the current pass. It chooses the loading text and sets the minimum
		/// one-second duration.
		/// </summary>
		private float mLoadingTime;

		private string[] mLoadFull;
		private string[] mUnloadFull;
		private Dictionary<string, string[]> mLoadCustom;

		/// <summary>
		/// Holds loaded assets under their bundle or key name so the assets stay referenced. An
		/// entry is dropped when its bundle is unloaded.
		/// </summary>
		private Dictionary<string, object> mCache = new Dictionary<string, object>();

		void Awake()
		{
			// Keeps the loader alive across scene loads so the same instance serves every later
			// pass.
			DontDestroyOnLoad(this);

            LocalizationManager.instance.LoadDefaultText("EN");
		}

		void Start()
		{
			//cache bundles
			UnityEngine.Debug.logger.logEnabled = false;
			// The first pass unloads nothing, loads these bundles whole and has no custom list.
			StartLoadingState(null, new string[]
				{
					Config.GameDefaultConfig.AssetBundles_Heroes(0),
					Config.GameDefaultConfig.AssetBundles_Heroes(1),
					Config.GameDefaultConfig.AssetBundles_Heroes(2),
					Config.GameDefaultConfig.AssetBundles_Heroes(5),
					Config.GameDefaultConfig.AssetBundles_Common,
				},
				null);
			mLoadingTime = Time.realtimeSinceStartup;
			TrackingManager.instance.TrackEvent(TrackType.FIRST_PLAY.ToString(), "StepID", "Start");

			GooglePlayServiceManager.instance.Init();
			GooglePlayServiceManager.instance.SignIn((bool success) => { });
		}

		void Update()
		{
			if (mIsLoading == false)
				return;

			// At 60 fps, the display reaches the first cap of 30 in half a second. The text shows
			// the character stage under 1.5 s, the menu stage under 3 s and the effect stage after
			// that.
			if (mCurrentPercent < mMaxPercent)
			{
				mCurrentPercent++;
				float duration = Time.realtimeSinceStartup - mLoadingTime;
				if (duration < 1.5f)
				{
					LoadingText.ChangeText("TXT_LOADING_CHARACTER", mCurrentPercent);
				}
				else if (duration < 3f)
				{
					LoadingText.ChangeText("TXT_LOADING_MENU", mCurrentPercent);
				}
				else
				{
					LoadingText.ChangeText("TXT_LOADING_EFFECT", mCurrentPercent);
				}
			}
		}

		public void StartLoadingState(string[] unloadFull, string[] loadFull, Dictionary<string, string[]> loadCustom)
		{
			mUnloadFull = unloadFull;
			mLoadFull = loadFull;
			mLoadCustom = loadCustom;
			StartCoroutine(LoadResource());
		}

		IEnumerator LoadResource()
		{
			LoadingCamera.SetActive(true);
			mIsLoading = true;
			Canvas.SetActive(true);
			mCurrentPercent = 0;
			// The display cap is 30 while bundles download, 70 once one is cached, 99 before the
			// scene step and 100 at the end.
			mMaxPercent = 30;
			mLoadingTime = Time.realtimeSinceStartup;

			//wait while download assetbundles
			yield return new WaitUntil(() => { return AssetBundleManager.AssetBundleManifestObject != null; });

			//unload assetbundle first
			if (mUnloadFull != null)
			{
				for (int i = 0; i < mUnloadFull.Length; i++)
				{
					// The cache entry is removed first so no cached reference remains when the
					// bundle unloads.
					mCache.Remove(mUnloadFull[i]);
					AssetBundleManager.UnloadAssetBundle(mUnloadFull[i]);
				}
			}
			System.GC.Collect();
			yield return waitTime;
			//download full bundle first
			if (mLoadFull != null)
			{
				for (int i = 0; i < mLoadFull.Length; i++)
				{
					// Bundles that are already downloaded are not requested again.
					if (AssetBundleManager.IsAssetBundleDownloaded(mLoadFull[i]))
						continue;
					AssetBundleManager.LoadAssetBundle(mLoadFull[i]);
				}
			}
			yield return new WaitUntil(() => { return !AssetBundleManager.IsDownloading(); });
			//preload resource in asset bundle full
			if (mLoadFull != null)
			{
				for (int i = 0; i < mLoadFull.Length; i++)
				{
					// A duplicate is only logged; the new assets overwrite the existing cache
					// entry.
					if (mCache.ContainsKey(mLoadFull[i]))
					{
						Debug.LogError("Loading data is duplicate for " + mLoadFull[i] + " package");
					}
					AssetBundleRequest request = AssetBundleManager.LoadFullAssetAync(mLoadFull[i]);
					// A null request leaves that bundle out of the cache without stopping the
					// pass.
					if (request == null)
					{
						continue;
					}
					yield return new WaitUntil(() => { return request.isDone; });
					mCache[mLoadFull[i]] = request.allAssets;
					mMaxPercent = 70;
				}
			}
			mMaxPercent = 99;

			// The scene is added only when it is not already loaded, so later passes do not add a
			// second copy.
			if (!SceneManager.GetSceneByBuildIndex(1).isLoaded)
			{
				AsyncOperation sceneLoad = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
				sceneLoad.allowSceneActivation = true;

				while (!sceneLoad.isDone)
				{
					yield return waitTime;
				}
			}
			yield return waitTime;
			yield return waitTime;

			//preload custom assets
			if (mLoadCustom != null)
			{
				foreach (var item in mLoadCustom.Keys)
				{
					if (AssetBundleManager.IsAssetBundleDownloaded(item))
						continue;
					AssetBundleManager.LoadAssetBundle(item);
				}
			}

			yield return new WaitUntil(() => { return !AssetBundleManager.IsDownloading(); });

			if (mLoadCustom != null)
			{
				foreach (var item in mLoadCustom.Keys)
				{
					string[] list = mLoadCustom[item];
					// Keys with null or empty lists are downloaded above but get no cache entry.
					if (list == null || list.Length == 0)
						continue;
					if (mCache.ContainsKey(item))
					{
						Debug.LogError("Loading data is duplicate for " + item + " package");
					}
					object[] cacheData = new object[mLoadCustom[item].Length];
					for (int i = 0; i < list.Length; i++)
					{
						cacheData[i] = ResourceManager.Load<Object>(list[i]);
					}
					mCache[item] = cacheData;
				}
			}

			if(mWarmUpPopups)
			{
				mWarmUpPopups = false;
				// Each popup is pushed, left for one frame and popped, so its first real opening
				// is not its first creation.
				GameObject temp = PopUpManager.instance.PushPopup("PopupHeroInfo", null).gameObject;
				yield return waitTime;
				PopUpManager.instance.PopPopup(false);
				temp = PopUpManager.instance.PushPopup("PopupAllShop", null).gameObject;
				yield return waitTime;
				PopUpManager.instance.PopPopup(false);
				SoundManager.instance.PreloadSound();
			}

			mMaxPercent = 100;
			// The pass lasts at least one second from its start, and until the display has counted
			// up to 100.
			yield return new WaitUntil(() => Time.realtimeSinceStartup - mLoadingTime > 1f && mCurrentPercent == 100);
			mIsLoading = false;
			LoadingCamera.SetActive(false);
			Canvas.SetActive(false);
		}

		/// <summary>
		/// Merges entries into the custom list, replacing any that share a key, and ignores null. A
		/// pass that has not yet reached its custom step uses the merged list. The next
		/// StartLoadingState call replaces the whole list.
		/// </summary>
		public void ForceUpdateCustomList(Dictionary<string, string[]> loadCustom)
		{
			if (loadCustom == null)
				return;
			if (mLoadCustom == null)
			{
				mLoadCustom = new Dictionary<string, string[]>();
			}
			foreach (string key in loadCustom.Keys)
			{
				mLoadCustom[key] = loadCustom[key];
			}
		}
    }
}
