// Stand-in for UnityEngine.Object: names, identity, null-on-destroy, Instantiate, Destroy and object search.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A destroyed object compares equal to null and converts to false. Instance IDs come from a
	/// counter on first request. Instantiate forwards to Cloner and Destroy to EngineLoop.
	/// </summary>
	public class Object
	{
		static int sNextId;

		internal bool mDestroyed;
		internal string mName = "";
		int mId;

		public string name
		{
			get { return this is Component c && (object)c.mGameObject != null ? c.mGameObject.mName : mName; }
			set
			{
				if (this is Component c && (object)c.mGameObject != null) c.mGameObject.mName = value;
				else mName = value;
			}
		}

		public int GetInstanceID()
		{
			if (mId == 0) mId = ++sNextId;
			return mId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : (other == null && mDestroyed);
		}

		public override int GetHashCode()
		{
			return GetInstanceID();
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.mDestroyed;
			bool bNull = (object)b == null || b.mDestroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		// Instantiate
		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, false, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, false, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, position, rotation);
		}

		// Destroy
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		[Obsolete("use Object.Destroy instead.")]
		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>
		/// Marked obsolete here, unlike Unity, where DestroyImmediate is not obsolete; it destroys
		/// at once through EngineLoop.DestroyNow.
		/// </summary>
		[Obsolete("use Object.Destroy instead.")]
		public static void DestroyImmediate(Object obj)
		{
			if (obj == null) return;
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.mGameObject;
			if (go == null) return;
			Transform root = go.transform.root;
			root.mGameObject.SetScene(SceneManagement.SceneManager.sDontDestroyScene);
		}

		// Search
		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindAll(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineLoop.FindAll(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}
	}
}
