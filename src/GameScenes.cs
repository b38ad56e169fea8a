/*
 * The names of the game's scenes: FirstScene follows the boot scene; Scene lists the others.
 */
public static class GameScenes
{
	public const string FirstScene = "FirstScene";

	public enum Scene
	{
		BookSelection
	}
}
