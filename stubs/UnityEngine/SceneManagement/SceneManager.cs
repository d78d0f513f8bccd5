// Stand-in for UnityEngine.SceneManagement: scenes are built by builders the host registers per build index.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		internal SceneManager.SceneData mData;

		public bool isLoaded
		{
			get { return mData != null && mData.Loaded; }
		}
	}

	public static class SceneManager
	{
		internal class SceneData
		{
			public int BuildIndex;
			public bool Loaded;
		}

		class Pending
		{
			public AsyncOperation Op;
			public int Index;
			public LoadSceneMode Mode;
			public int Frame;
		}

		internal static readonly Dictionary<int, Action> sBuilders = new Dictionary<int, Action>();
		internal static readonly SceneData sDontDestroyScene = new SceneData { BuildIndex = -1, Loaded = true };
		static readonly List<SceneData> sLoaded = new List<SceneData>();
		static readonly List<Pending> sPending = new List<Pending>();
		static SceneData sActive;
		static SceneData sBuilding;

		internal static SceneData SceneForNewObject()
		{
			if (sBuilding != null) return sBuilding;
			if (sActive == null)
			{
				sActive = new SceneData { BuildIndex = -1, Loaded = true };
				sLoaded.Add(sActive);
			}
			return sActive;
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (scene.mData == null || !scene.mData.Loaded || !sLoaded.Contains(scene.mData)) return false;
			sActive = scene.mData;
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= sLoaded.Count) throw new ArgumentException("Invalid scene index " + index);
			return new Scene { mData = sLoaded[index] };
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			foreach (SceneData d in sLoaded)
				if (d.BuildIndex == buildIndex) return new Scene { mData = d };
			return new Scene();
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadSceneAsync(sceneBuildIndex, mode);
		}

		// The load happens at the start of the next frame (progress stops at 0.9 while allowSceneActivation is false).
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!sBuilders.ContainsKey(sceneBuildIndex))
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			sPending.Add(new Pending { Op = op, Index = sceneBuildIndex, Mode = mode, Frame = Time.frameCount });
			return op;
		}

		internal static void ProcessPending()
		{
			// Each pending load is handled on its own, so a load held back by allowSceneActivation
			// being false does not hold back the loads queued after it. In Unity, later scene
			// loads wait until the held one is allowed to activate.
			foreach (Pending p in sPending.ToArray())
			{
				if (p.Frame >= Time.frameCount) continue;
				p.Op.mProgress = 0.9f;
				if (!p.Op.allowSceneActivation) continue;
				sPending.Remove(p);
				Load(p.Index, p.Mode);
				p.Op.Complete();
			}
		}

		static void Load(int index, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in EngineLoop.sObjects.ToArray())
					if (!go.mDestroyed && go.mTransform.mParent == null && go.mScene != sDontDestroyScene)
						EngineLoop.DestroyNow(go);
				sLoaded.Clear();
				sActive = null;
			}
			SceneData data = new SceneData { BuildIndex = index };
			sLoaded.Add(data);
			if (sActive == null) sActive = data;
			if (mode == LoadSceneMode.Single) Time.LevelLoaded();
			sBuilding = data;
			try
			{
				sBuilders[index]();
			}
			catch (Exception e)
			{
				EngineLoop.LogException(e);
			}
			finally
			{
				sBuilding = null;
				data.Loaded = true;
			}
		}

		internal static void ResetScenes()
		{
			sLoaded.Clear();
			sPending.Clear();
			sActive = null;
			sBuilding = null;
		}
	}
}
