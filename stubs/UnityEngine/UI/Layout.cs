// Stand-in for UnityEngine.UI ScrollRect, layout groups and LayoutRebuilder, plus RectOffset and TextAnchor: data holders, no layout is computed.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleLeft = 3,
		MiddleCenter = 4
	}

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public bool vertical = true;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// The body is empty here, while Unity marks the rect's layout to be rebuilt.
		/// </summary>
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}
}
