// Stand-in for the Unity player loop: fixed-step frames, message dispatch, activation, destruction and reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>
		/// Every frame advances time by this fixed step, unlike Unity, whose frame time follows the
		/// real clock.
		/// </summary>
		public static float Step = 1f / 30f;
		public static TextWriter Log = Console.Out;
		public static bool QuitRequested;

		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> sTickers = new List<Component>();
		internal static event Action OnReset;

		struct PendingDestroy
		{
			public Object Target;
			public float Due;
		}

		static readonly List<PendingDestroy> sPending = new List<PendingDestroy>();
		static readonly Dictionary<Type, bool> sTicks = new Dictionary<Type, bool>();

		public static void RegisterScene(int buildIndex, Action build)
		{
			SceneManager.sBuilders[buildIndex] = build;
		}

		public static void RunFor(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / Step - 1e-4);
			for (int i = 0; i < frames; i++)
				RunFrame();
		}

		public static void RunFrame()
		{
			Time.Advance(Step);
			Input.BeginFrame();
			SceneManager.ProcessPending();

			for (int pass = 0; pass < 8; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in sBehaviours.ToArray())
				{
					if (mb.mStarted || !mb.mAwoken || mb.mDestroyed || !mb.isActiveAndEnabled) continue;
					mb.mStarted = true;
					any = true;
					Messages.Send(mb, "Start");
				}
				if (!any) break;
			}

			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (mb.mStarted && !mb.mDestroyed && mb.isActiveAndEnabled) Messages.Send(mb, "Update");

			Coroutines.RunPhase(false);

			float dt = Time.deltaTime;
			foreach (Component c in sTickers.ToArray())
			{
				if (c.mDestroyed || !c.mGameObject.activeInHierarchy) continue;
				if (c is Behaviour b && !b.mEnabled) continue;
				try
				{
					c.EngineUpdate(dt);
				}
				catch (Exception e)
				{
					LogException(e);
				}
			}

			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (mb.mStarted && !mb.mDestroyed && mb.isActiveAndEnabled) Messages.Send(mb, "LateUpdate");

			Coroutines.RunPhase(true);
			ProcessDestroys();
		}

		public static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (mb.mAwoken && !mb.mDestroyed && mb.mGameObject.activeInHierarchy) Messages.Send(mb, message, args);
		}

		public static void Reset()
		{
			// OnDestroy handlers may create objects (lazy singletons); those go too, and any left over are marked destroyed.
			for (int pass = 0; pass < 4 && sObjects.Count > 0; pass++)
			{
				foreach (GameObject go in sObjects.ToArray())
				{
					if (go.mDestroyed || go.mTransform.mParent != null) continue;
					try
					{
						DestroyNow(go);
					}
					catch (Exception e)
					{
						LogException(e);
					}
				}
			}
			foreach (GameObject go in sObjects)
			{
				go.mDestroyed = true;
				foreach (Component c in go.mComponents) c.mDestroyed = true;
			}
			sObjects.Clear();
			sBehaviours.Clear();
			sTickers.Clear();
			sPending.Clear();
			Coroutines.Clear();
			SceneManager.ResetScenes();
			Time.Reset();
			QuitRequested = false;
			Application.ResetPaths();
			AssetLoader.ClearCache();
			PlayerPrefs.Reload();
			OnReset?.Invoke();
		}

		// Exceptions thrown by game code are always printed (Unity prints them), trimmed of reflection frames.
		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			List<string> lines = new List<string>();
			foreach (string line in e.ToString().Split('\n'))
				if (!line.TrimStart().StartsWith("at System.Reflection.") && !line.Contains("at InvokeStub_")) lines.Add(line.TrimEnd('\r'));
			Log.WriteLine("exception: " + string.Join("\n", lines));
		}

		// Problems of the stand-in's own loading (views, assets), printed even when Debug logging is off.
		internal static void Report(string message)
		{
			Log.WriteLine("log: error: " + message);
		}

		// Registration and activation
		internal static void Register(MonoBehaviour mb)
		{
			sBehaviours.Add(mb);
		}

		internal static void RegisterTicker(Component c)
		{
			Type t = c.GetType();
			if (!sTicks.TryGetValue(t, out bool ticks))
			{
				MethodInfo m = t.GetMethod("EngineUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
				ticks = m != null && m.DeclaringType != typeof(Component);
				sTicks[t] = ticks;
			}
			if (ticks) sTickers.Add(c);
		}

		// Awake then OnEnable for one component on an active object.
		internal static void Awaken(Component c)
		{
			if (c.mDestroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (!mb.mAwoken)
				{
					mb.mAwoken = true;
					Messages.Send(mb, "Awake");
				}
				if (mb.mEnabled && !mb.mDestroyed && mb.mGameObject.activeInHierarchy) Enable(mb);
			}
			else if (c is Behaviour b && b.mEnabled)
			{
				Enable(b);
			}
		}

		internal static void Enable(Behaviour b)
		{
			if (b.mLive) return;
			if (b is MonoBehaviour mb)
			{
				if (!mb.mAwoken)
				{
					Awaken(mb);
					return;
				}
				b.mLive = true;
				Messages.Send(mb, "OnEnable");
			}
			else
			{
				b.mLive = true;
				try
				{
					b.EngineOnEnable();
				}
				catch (Exception e)
				{
					LogException(e);
				}
			}
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.mLive) return;
			b.mLive = false;
			if (b is MonoBehaviour mb) Messages.Send(mb, "OnDisable");
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.mComponents.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (c is Behaviour) Awaken(c);
			}
			foreach (Transform child in go.mTransform.mChildren.ToArray())
				if (child.mGameObject.mActiveSelf) Activate(child.mGameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
			{
				if (c is Behaviour b) Disable(b);
				if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			}
			foreach (Transform child in go.mTransform.mChildren.ToArray())
				if (child.mGameObject.mActiveSelf) Deactivate(child.mGameObject);
		}

		// Destruction
		internal static void ScheduleDestroy(Object obj, float t)
		{
			sPending.Add(new PendingDestroy { Target = obj, Due = Time.time + Math.Max(0f, t) });
		}

		static void ProcessDestroys()
		{
			if (sPending.Count == 0) return;
			float now = Time.time;
			List<PendingDestroy> due = sPending.FindAll(p => p.Due <= now);
			sPending.RemoveAll(p => p.Due <= now);
			foreach (PendingDestroy p in due)
				if (p.Target != null) DestroyNow(p.Target);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy && !go.mIsAsset) Deactivate(go);
				DestroyTree(go);
				Transform p = go.mTransform.mParent;
				if (p != null) p.mChildren.Remove(go.mTransform);
				go.mTransform.mParent = null;
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.mGameObject?.mComponents.Remove(c);
			}
			else
			{
				obj.mDestroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				DestroyComponent(c);
			foreach (Transform child in go.mTransform.mChildren.ToArray())
				DestroyTree(child.mGameObject);
			go.mDestroyed = true;
			if (!go.mIsAsset) sObjects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.mDestroyed) return;
			if (c is Behaviour b) Disable(b);
			if (c is MonoBehaviour mb)
			{
				Coroutines.StopAll(mb);
				if (mb.mAwoken) Messages.Send(mb, "OnDestroy");
				sBehaviours.Remove(mb);
			}
			sTickers.Remove(c);
			c.mDestroyed = true;
		}

		// Search for live objects of a type on active objects.
		internal static IEnumerable<Object> FindAll(Type type)
		{
			bool wantGo = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in sObjects.ToArray())
			{
				if (go.mDestroyed || !go.activeInHierarchy) continue;
				if (wantGo)
				{
					yield return go;
					continue;
				}
				foreach (Component c in go.mComponents)
					if (!c.mDestroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
	}

	// Finds and calls Unity messages (public or private, up the class chain), cached per type.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> sCache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (sCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			sCache[key] = found;
			return found;
		}

		internal static bool Send(Object target, string name, params object[] args)
		{
			if (args == null) args = new object[0];
			MethodInfo m = Find(target.GetType(), name, args.Length);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(target, args);
				// Any message that returns an enumerator is run as a coroutine here; Unity allows
				// this for Start and some event messages, and logs an error for ones such as
				// Update.
				if (r is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				EngineLoop.LogException(e);
			}
			return true;
		}
	}
}
