/*
 * GamesManager, GameSupportManagers and GamePageData import the namespace Extensions. What they use
 * of it, the in-place Shuffle, is global (ListExtensions), where HideAndSeekManager, which does not
 * import this namespace, finds it too; so the namespace holds nothing that is called.
 */
namespace Extensions
{
	internal static class ExtensionsNamespace
	{
	}
}
