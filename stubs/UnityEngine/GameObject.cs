// Stand-in for UnityEngine.GameObject: a named node of the scene tree holding components.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Each object gets a Transform as its first component; non-asset objects join the current
	/// scene and EngineLoop's object list, and their components are registered as they attach.
	/// SetActive informs EngineLoop only when activeInHierarchy actually changes.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mActiveSelf = true;
		internal bool mIsAsset;
		internal SceneManager.SceneData mScene;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			mName = name;
			mIsAsset = asset;
			mTransform = new Transform();
			Attach(mTransform);
			if (!asset)
			{
				mScene = SceneManager.SceneForNewObject();
				EngineLoop.sObjects.Add(this);
			}
		}

		internal void Attach(Component c)
		{
			c.mGameObject = this;
			c.mName = null;
			mComponents.Add(c);
			if (mIsAsset) return;
			if (c is MonoBehaviour mb) EngineLoop.Register(mb);
			EngineLoop.RegisterTicker(c);
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws for a tag not defined
		/// in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (mDestroyed || !mActiveSelf) return false;
				Transform p = mTransform.mParent;
				return p == null || p.mGameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value || mDestroyed) return;
			bool was = activeInHierarchy;
			mActiveSelf = value;
			bool now = activeInHierarchy;
			if (!mIsAsset && was != now)
			{
				if (now) EngineLoop.Activate(this);
				else EngineLoop.Deactivate(this);
			}
		}

		internal void SetScene(SceneManager.SceneData scene)
		{
			mScene = scene;
		}

		internal SceneManager.SceneData RootScene
		{
			get { return mTransform.root.mGameObject.mScene; }
		}

		// Components
		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < mComponents.Count; i++)
			{
				Component c = mComponents[i];
				if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
				if (!c.mDestroyed && c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in mTransform.mChildren)
			{
				if (!includeInactive && !child.mGameObject.mActiveSelf) continue;
				c = child.mGameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		internal void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			foreach (Component c in mComponents)
				if (!c.mDestroyed && c is T t) list.Add(t);
			foreach (Transform child in mTransform.mChildren)
				if (includeInactive || child.mGameObject.mActiveSelf)
					child.mGameObject.CollectInChildren(list, includeInactive);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || mDestroyed) return null;
			foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the first type of each RequireComponent is added here; Unity also adds the
				// second and third types it names.
				Type req = ((RequireComponent)a).m_Type0;
				if (GetComponent(req) == null) AddComponent(req);
			}
			Component c = AddComponentInternal(componentType);
			if (!mIsAsset && activeInHierarchy)
				EngineLoop.Awaken(c);
			return c;
		}

		// Adds a component without messages (views and clones call Awake afterwards).
		internal Component AddComponentInternal(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(mTransform is RectTransform))
					mTransform.ReplaceWith(new RectTransform());
				return mTransform;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			return c;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineLoop.sObjects)
			{
				if (go.mDestroyed || !go.activeInHierarchy) continue;
				if (name.IndexOf('/') < 0 ? go.mName == name : go.mTransform.PathEndsWith(name)) return go;
			}
			return null;
		}
	}
}
