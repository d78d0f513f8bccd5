// Stands in for the SickDev LitJson extras plug-in: the game only imports its namespace, so this declares it.
namespace SickDev.LitJsonExtra
{
	internal static class Placeholder
	{
	}
}
