/*
 * Counts app use in whole minutes. A System.Timers.Timer fires every 60 seconds and adds one to
 * timeTaken, and the total is stored in PlayerPrefs so it carries over between launches.
 */
using UnityEngine;
using System.Timers;
using SceneLoom;

// Add up Play Time
public class Referral : MonoBehaviour {

	public static Referral instance;
	public const string APP_CUMULATIVE_TIME = "APP_CUMULATIVE_TIME";
	Timer myTimer;
	public int timeTaken;

	private void MakeSingleton()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(this);
		}
	}

	void Awake()
	{
		MakeSingleton ();

		TimerToUpdateAppUsageTime ();
		timeTaken = PlayerPrefs.GetInt (APP_CUMULATIVE_TIME, 0);
	}

	void TimerToUpdateAppUsageTime()
	{
		myTimer = new Timer ();
		myTimer.Elapsed += new ElapsedEventHandler (MyTimeEvent);

		myTimer.Interval = 60000; // 1 minutes 
		myTimer.AutoReset = true;

		myTimer.Start ();
	}

	void OnDestroy()
	{
		myTimer.Dispose ();
	}

	public void MyTimeEvent (System.Object source, ElapsedEventArgs eea) {
		timeTaken++;
		// The timer fires on a thread-pool thread and PlayerPrefs needs the main thread, so the
		// write is queued through Loom.
		Loom.QueueOnMainThread(() => {
			PlayerPrefs.SetInt (APP_CUMULATIVE_TIME, timeTaken);
		});
	}
}
