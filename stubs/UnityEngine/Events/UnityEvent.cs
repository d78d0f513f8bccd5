// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		// A call set in a view (Unity's persistent listener): the parameterless method of that name on
		// the target, or on the first component of a target object that has it.
		internal sealed class PersistentCall
		{
			public Object target = null;
			public string method = "";
		}

		// Persistent calls run before the added listeners, and RemoveAllListeners keeps them, as in Unity.
		internal PersistentCall[] calls = new PersistentCall[0];
		internal readonly List<Delegate> mListeners = new List<Delegate>();

		public void RemoveAllListeners()
		{
			mListeners.Clear();
		}

		internal void InvokePersistent()
		{
			foreach (PersistentCall c in calls)
			{
				if (c == null || c.target == null || string.IsNullOrEmpty(c.method)) continue;
				Object receiver = c.target;
				if (c.target is GameObject go)
				{
					receiver = null;
					foreach (Component comp in go.mComponents)
					{
						if (!comp.mDestroyed && Messages.Find(comp.GetType(), c.method, 0) != null)
						{
							receiver = comp;
							break;
						}
					}
				}
				if (receiver == null || !Messages.Send(receiver, c.method))
					Debug.LogError("Persistent call " + c.method + " has no receiver on " + c.target.name);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			mListeners.Add(call);
		}

		// Listeners added or removed while the event runs take effect on the next Invoke, as in Unity.
		public void Invoke()
		{
			InvokePersistent();
			foreach (Delegate d in mListeners.ToArray())
				((UnityAction)d)();
		}
	}

	// Only EventTrigger's entries use it; nothing dispatches pointer events here, so it holds listeners only.
	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			mListeners.Add(call);
		}
	}
}
