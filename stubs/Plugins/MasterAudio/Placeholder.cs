// Stands in for the Master Audio plug-in (DarkTonic.MasterAudio): the game only imports its namespace, so this declares it.
namespace DarkTonic.MasterAudio
{
	internal static class Placeholder
	{
	}
}
