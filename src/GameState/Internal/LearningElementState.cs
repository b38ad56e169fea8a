namespace GameState.Internal
{
	/// <summary>
	/// The state identifier for a learning element's state. These are the different types of
	/// data which can be stored under the element.
	/// </summary>
	public enum LearningElementState { Status, Attempts, BestScore, AudioPath, StartTime, Duration }
}
