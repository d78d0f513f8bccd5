// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, EventTrigger and event data.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; private set; }

		public int pixelDragThreshold = 10;

		protected override void OnEnable()
		{
			base.OnEnable();
			current = this;
		}

		protected override void OnDisable()
		{
			if (current == this) current = null;
			base.OnDisable();
		}

		// Nothing is drawn, so no UI element lies under the pointer: injected taps always reach the
		// world. Buttons are pressed by the host through onClick instead.
		public bool IsPointerOverGameObject()
		{
			return false;
		}
	}

	public class BaseEventData
	{
	}

	public enum EventTriggerType
	{
		PointerExit = 1,
		PointerDown = 2,
		PointerUp = 3
	}

	// Holds its entries; the host sends no pointer events, so their callbacks are not raised.
	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();
	}
}
