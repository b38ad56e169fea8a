using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	/// <summary>A fresh player on a fresh data folder, as the Player starts it.</summary>
	public static PlayerHost Start(string data = null)
	{
		return new PlayerHost(data ?? Directory.CreateTempSubdirectory("test-").FullName);
	}

	[Fact]
	public void TheBootSceneLoadsTheFirstSceneAfterFourFrames()
	{
		Start();
		Assert.Equal("Boot", SceneManager.GetActiveScene().name);
		Engine.Run(3 * Engine.FrameStep);
		Assert.Equal("Boot", SceneManager.GetActiveScene().name);
		Engine.Frame();
		Assert.Equal("FirstScene", SceneManager.GetActiveScene().name);
		Assert.NotNull(GameObject.FindGameObjectWithTag("FirstSceneCanvas"));
		Assert.NotNull(GameSceneManager.instance);
	}
}
