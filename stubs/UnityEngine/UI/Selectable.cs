// Stand-in for UnityEngine.UI Selectable, Button, InputField and Scrollbar: data holders; the host presses a Button through onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		Graphic mTargetGraphic;

		// Unset, it is the Graphic on the same object, or a new Image there: a Unity button is made with its Image.
		public Graphic targetGraphic
		{
			get
			{
				if (mTargetGraphic == null && gameObject != null)
					mTargetGraphic = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>();
				return mTargetGraphic;
			}
		}

		public Image image
		{
			get { return targetGraphic as Image; }
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class InputField : Selectable
	{
		public string text = "";
	}

	public class Scrollbar : Selectable
	{
		public float value;
	}
}
