/*
 * Plain data holders for one puzzle attempt: PuzzleResult keeps accuracy, timing and word details,
 * and HSPuzzleResult keeps timing and attempt counts.
 */
namespace GameState.Internal
{
	public class PuzzleResult{
		public int accuracy = 0;
		public float time = 0.0f;
		public float startTime = 0.0f;
		public float duration = 0.0f;
		public bool isSentence = false;
		public string wordName = string.Empty;
		public string audioUrl = string.Empty;
	}

	public class HSPuzzleResult{
		public float time = 0;
		public int correctAttempts = 0;
		public int wrongAttempts = 0;
		public string wordName = string.Empty;
	}
}
