/*
 * Adds a System.Timers.Timer to Prompt so that a prompt check runs after a delay. SetTimer must
 * run first, because StartTimer and ResetTimer do nothing while the timer is null. When the timer
 * fires, Loom runs CheckToShowPrompt and StopTimer on the main thread, so each start fires once
 * despite AutoReset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Timers;
using SceneLoom;

public class TimedPrompt : Prompt {

	Timer myTimer;

	public void Initialize(float waitTime)
	{
		SetTimer (waitTime);
	}

	public override void StopPrompting()
	{
		base.StopPrompting ();
		StopTimer ();
	}

	// https://msdn.microsoft.com/en-us/library/system.timers.timer(v=vs.110).aspx
	public void SetTimer(float waitTime)
	{
		myTimer = new Timer ();
		myTimer.Elapsed += new ElapsedEventHandler (MyTimeEvent);

		myTimer.AutoReset = true;

		SetTimerInterval (waitTime);
	}

	public void SetTimerInterval(float interval)
	{
		// Converts seconds to milliseconds: 0.1 gives 100 ms.
		myTimer.Interval = interval * 1000;
	}

	public void StartTimer()
	{
		if (myTimer != null) {
			myTimer.Start ();
		}
	}

	public void ResetTimer()
	{
		StopHandCoroutine ();
		if (myTimer != null) {
			myTimer.Stop ();
			myTimer.Start ();
		}
	}

	public void StopTimer()
	{
		if (myTimer != null) {
			myTimer.Stop ();
		}
	}

	void MyTimeEvent (System.Object source, ElapsedEventArgs eea) {
		Loom.QueueOnMainThread(() => {
			CheckToShowPrompt();
			StopTimer();
		});
	}
}
