// Stand-in for the UnityEngine.Rendering namespace: the game only imports it (LoadingState), so this declares it.
namespace UnityEngine.Rendering
{
	internal static class Placeholder
	{
	}
}
