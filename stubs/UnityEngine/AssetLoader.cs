// Stand-in for Unity's asset database: loads assets by path from the repo's Assets/ folder (case-insensitive), with Resources, TextAsset, ScriptableObject and AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	/// <summary>
	/// Load turns an asset path into an object. A '#name' suffix asks for one clip of a controller,
	/// and Resolve finds the file segment by segment. A path with no extension tries each listed
	/// extension in turn. LoadMain then picks a kind from the extension and the asked type, and it
	/// caches what Create builds under the lower-cased path and kind. Images, sounds and materials
	/// become empty objects, and their file contents are never read.
	/// </summary>
	public static class AssetLoader
	{
		static readonly string[] sExtensions = { ".prefab", ".asset", ".json", ".txt", ".bytes", ".controller", ".png", ".jpg", ".psd", ".wav", ".mp3", ".ogg", ".mat" };
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		static readonly Dictionary<string, string[]> sListings = new Dictionary<string, string[]>();
		static string sRoot;

		internal static readonly JsonDocumentOptions JsonOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		// The folder holding Assets/: GAME_ASSETS, else the first parent of the working folder, then of the app folder, that has one.
		public static string Root
		{
			get
			{
				if (sRoot == null) sRoot = FindRoot();
				return sRoot;
			}
		}

		static string FindRoot()
		{
			string env = Environment.GetEnvironmentVariable("GAME_ASSETS");
			if (!string.IsNullOrEmpty(env))
			{
				env = Path.GetFullPath(env);
				return Directory.Exists(Path.Combine(env, "Assets")) || !string.Equals(Path.GetFileName(env.TrimEnd('/', '\\')), "Assets", StringComparison.OrdinalIgnoreCase) ? env : Path.GetDirectoryName(env.TrimEnd('/', '\\'));
			}
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return d.FullName;
			return Directory.GetCurrentDirectory();
		}

		internal static void ClearCache()
		{
			sCache.Clear();
			sListings.Clear();
			sRoot = null;
		}

		// Full path of an asset path ("Assets/App/..."), matching each segment case-insensitively; null when absent.
		internal static string Resolve(string assetPath)
		{
			string cur = Root;
			foreach (string seg in assetPath.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				if (seg == ".") continue;
				string exact = Path.Combine(cur, seg);
				if (File.Exists(exact) || Directory.Exists(exact))
				{
					cur = exact;
					continue;
				}
				if (!Directory.Exists(cur)) return null;
				if (!sListings.TryGetValue(cur, out string[] entries))
				{
					entries = Directory.GetFileSystemEntries(cur);
					sListings[cur] = entries;
				}
				string match = Array.Find(entries, e => string.Equals(Path.GetFileName(e), seg, StringComparison.OrdinalIgnoreCase));
				if (match == null) return null;
				cur = match;
			}
			return cur;
		}

		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			if (type == null) type = typeof(Object);
			string clip = null;
			int hash = path.IndexOf('#');
			if (hash >= 0)
			{
				clip = path.Substring(hash + 1);
				path = path.Substring(0, hash);
			}
			string ext = Path.GetExtension(path).ToLowerInvariant();
			string file = Resolve(path);
			if (file != null && !File.Exists(file)) file = null;
			if (file == null && ext == "")
			{
				foreach (string e in sExtensions)
				{
					string f = Resolve(path + e);
					if (f != null && File.Exists(f))
					{
						file = f;
						ext = e;
						break;
					}
				}
			}
			if (clip != null) type = typeof(RuntimeAnimatorController);
			Object main = LoadMain(file, path, ext, type);
			if (clip != null) return FindClip(main as RuntimeAnimatorController, clip, path);
			return Adapt(main, type);
		}

		static Object Adapt(Object obj, Type type)
		{
			if (obj == null) return null;
			if (type.IsInstanceOfType(obj)) return obj;
			if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static string Kind(string ext, Type type)
		{
			switch (ext)
			{
				case ".png":
				case ".jpg":
				case ".jpeg":
				case ".psd":
				case ".tga":
					return typeof(Texture).IsAssignableFrom(type) ? "texture" : "sprite";
				case ".wav":
				case ".mp3":
				case ".ogg":
					return "audio";
				case ".mat":
					return "material";
				case ".controller":
					return "controller";
				case ".prefab":
					return "view";
				case ".asset":
					return "asset";
				default:
					return "";
			}
		}

		static Object LoadMain(string file, string path, string ext, Type type)
		{
			string kind = Kind(ext, type);
			if (kind == "" && file == null)
			{
				// A path without a file: the asked type still gets its blank placeholder.
				if (typeof(Sprite).IsAssignableFrom(type)) kind = "sprite";
				else if (typeof(Texture).IsAssignableFrom(type)) kind = "texture";
				else if (typeof(AudioClip).IsAssignableFrom(type)) kind = "audio";
				else if (typeof(Material).IsAssignableFrom(type)) kind = "material";
				else if (typeof(RuntimeAnimatorController).IsAssignableFrom(type)) kind = "controller";
				else return null;
			}
			string key = (file ?? path).Replace('\\', '/').ToLowerInvariant() + "|" + kind;
			if (sCache.TryGetValue(key, out Object cached) && cached != null)
			{
				if (kind != "asset" || type.IsInstanceOfType(cached)) return cached;
			}
			Object obj;
			try
			{
				obj = Create(file, path, kind, type);
			}
			catch (Exception e)
			{
				EngineLoop.Report("Failed to load asset " + path + ": " + e.Message);
				return null;
			}
			if (obj == null) return null;
			if (!(obj is GameObject)) obj.mName = Path.GetFileNameWithoutExtension(path.TrimEnd('/'));
			sCache[key] = obj;
			return obj;
		}

		static Object Create(string file, string path, string kind, Type type)
		{
			switch (kind)
			{
				case "sprite":
					return new Sprite();
				case "texture":
					return new Texture2D();
				case "audio":
					return new AudioClip();
				case "material":
					return new Material();
				case "controller":
					return file == null ? new RuntimeAnimatorController() : ParseController(File.ReadAllText(file));
			}
			if (file == null) return null;
			switch (kind)
			{
				case "view":
					return ViewLoader.Build(File.ReadAllText(file), path);
				case "asset":
					return LoadScriptable(File.ReadAllText(file), type, path);
				default:
					return new TextAsset(File.ReadAllBytes(file));
			}
		}

		static Object LoadScriptable(string json, Type type, string path)
		{
			if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract || type == typeof(ScriptableObject))
			{
				JsonNode node = JsonNode.Parse(json, null, JsonOptions);
				string typeName = (string)node?["$type"];
				type = typeName == null ? null : ViewLoader.FindType(typeName);
				if (type == null) return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			JsonUtility.FromJsonOverwrite(json, so);
			Messages.Send(so, "OnEnable");
			return so;
		}

		static RuntimeAnimatorController ParseController(string json)
		{
			List<AnimationClip> clips = new List<AnimationClip>();
			JsonNode root = JsonNode.Parse(json, null, JsonOptions);
			if (root?["clips"] is JsonArray arr)
			{
				foreach (JsonNode c in arr)
				{
					List<AnimationEvent> events = new List<AnimationEvent>();
					if (c["events"] is JsonArray evs)
					{
						foreach (JsonNode e in evs)
						{
							events.Add(new AnimationEvent
							{
								time = e["time"] == null ? 0f : e["time"].GetValue<float>(),
								functionName = (string)e["functionName"] ?? "",
								stringParameter = (string)e["stringParameter"] ?? "",
								intParameter = e["intParameter"] == null ? 0 : e["intParameter"].GetValue<int>(),
								floatParameter = e["floatParameter"] == null ? 0f : e["floatParameter"].GetValue<float>()
							});
						}
					}
					bool loop = c["loop"] != null && c["loop"].GetValue<bool>();
					float length = c["length"] == null ? 0f : c["length"].GetValue<float>();
					clips.Add(new AnimationClip((string)c["name"] ?? "", length, loop, events));
				}
			}
			return new RuntimeAnimatorController(clips.ToArray());
		}

		static AnimationClip FindClip(RuntimeAnimatorController controller, string clipName, string path)
		{
			if (controller == null) return null;
			foreach (AnimationClip c in controller.animationClips)
				if (c.name == clipName) return c;
			string key = path.ToLowerInvariant() + "#" + clipName;
			if (sCache.TryGetValue(key, out Object blank)) return (AnimationClip)blank;
			if (controller.animationClips.Length > 0) EngineLoop.Report("Controller " + path + " has no clip " + clipName);
			AnimationClip clip = new AnimationClip(clipName, 0f, false, null);
			sCache[key] = clip;
			return clip;
		}

		// Every asset file under a folder (for AssetBundle), skipping .meta files.
		internal static List<string> AssetsUnder(string assetFolder)
		{
			List<string> list = new List<string>();
			string dir = Resolve(assetFolder);
			if (dir == null || !Directory.Exists(dir)) return list;
			string root = Root;
			foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
			{
				if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				list.Add(Path.GetRelativePath(root, f).Replace('\\', '/'));
			}
			list.Sort(StringComparer.Ordinal);
			return list;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		string mText;

		public TextAsset() : this(new byte[0])
		{
		}

		internal TextAsset(byte[] bytes)
		{
			mBytes = bytes;
		}

		public string text
		{
			get
			{
				if (mText == null)
				{
					mText = Encoding.UTF8.GetString(mBytes);
					if (mText.Length > 0 && mText[0] == '\uFEFF') mText = mText.Substring(1);
				}
				return mText;
			}
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class ScriptableObject : Object
	{
	}

	public static class Resources
	{
		/// <summary>
		/// A path with no file still gives a blank Sprite, Texture, AudioClip, Material or
		/// RuntimeAnimatorController when that type is asked for, unless the path ends in .prefab
		/// or .asset. Unity gives null for a missing asset.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			return (T)AssetLoader.Load("Assets/Resources/" + path, typeof(T));
		}
	}

	// An asset bundle here is a folder under Assets/ (the bundle's name is its path): its assets are the files inside.
	public class AssetBundle : Object
	{
		readonly string mFolder;

		AssetBundle(string folder)
		{
			mFolder = folder.Replace('\\', '/').TrimEnd('/');
		}

		public static AssetBundle LoadFromFile(string path)
		{
			string dir = AssetLoader.Resolve(path);
			if (dir == null || !Directory.Exists(dir))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			return new AssetBundle(path) { mName = Path.GetFileName(path.TrimEnd('/')) };
		}

		/// <summary>
		/// The request is completed before it is returned, where Unity finishes it over later
		/// frames. A bundle that has been unloaded gives no assets.
		/// </summary>
		public AssetBundleRequest LoadAllAssetsAsync()
		{
			List<Object> all = new List<Object>();
			if (!mDestroyed)
			{
				foreach (string p in AssetLoader.AssetsUnder(mFolder))
				{
					Object o = AssetLoader.Load(p, typeof(Object));
					if (o != null) all.Add(o);
				}
			}
			AssetBundleRequest r = new AssetBundleRequest { mAll = all.ToArray() };
			r.Complete();
			return r;
		}

		/// <summary>
		/// The argument is ignored and the bundle is only marked destroyed. Unity, given true, also
		/// destroys the objects loaded from the bundle.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			mDestroyed = true;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object[] mAll = new Object[0];

		public Object[] allAssets
		{
			get { return mAll; }
		}
	}
}
