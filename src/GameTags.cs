using UnityEngine;

public class GameTags {

	// The name of the game object holding the running word object
	public static string TAG_RUNNING_WORD = "RunningWord";

	// The name of the game object holding the flying star object
	public static string TAG_FLYING_STAR = "FlyingStar";

	// The name of the game object holding the sentence box text view
	public static string TAG_SENTENCE_BOX_TEXT_VIEW = "SentenceBoxTextView";

}
