// Stand-in for UnityEngine's immediate-mode GUI (GUI.Label, GUIStyle): nothing is drawn.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}
}
