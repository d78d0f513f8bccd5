// Stand-in for UnityEngine.Canvas: marks the root of a UI; nothing is drawn.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
	}
}
