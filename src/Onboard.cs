/*
 * Onboarding prompt that arms a 0.1-second timer and logs each check before running the base
 * prompt logic.
 */
using UnityEngine;

public class Onboard : TimedPrompt {

	public void Initialize()
	{
		Initialize (0.1f);
	}

	public override void CheckToShowPrompt ()
	{
		Debug.Log ("Onboard.CheckToShowPrompt ()");
		base.CheckToShowPrompt ();
	}
}
