// Stands in for the condition-based notifications plug-in: the game only imports its namespace, so this declares it.
namespace AdvancedConditionBasedNotifications
{
	internal static class Placeholder
	{
	}
}
