/// <summary>
/// Hinting prompt: Initialize does nothing, and CheckToShowPrompt only logs an error.
/// </summary>
public class Hint : TimedPrompt {
	
	public void Initialize()
	{
	}

	public override void CheckToShowPrompt()
	{
		DebugExtension.LogError ("Hint.CheckToShowPrompt () is commented out");
	}
}
