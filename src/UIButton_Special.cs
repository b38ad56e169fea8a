/*
 * Runs a caller-supplied action after either a fast run of taps or a long press on a UI element.
 * OnPointerClick counts taps while a repeating System.Timers.Timer, built in Start with
 * tapResetTime seconds between ticks, checks on each tick whether a tap arrived since the last
 * one. If none did, the count is cleared. Update sums press-and-hold time between OnPointerDown
 * and OnPointerUp. SetSuccessAction sets the action, and both paths skip it when it is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Timers;
using SceneLoom;

[System.Serializable]
public class UIButton_Special : MonoBehaviour,IPointerClickHandler,IPointerDownHandler, IPointerUpHandler{
	/// <summary>
	/// Seconds, compared against the Time.deltaTime total summed in Update.
	/// </summary>
	public int requiredHoldTime = 8;
	public bool usePressAndHoldTimer;
	private float pressAndHoldTimer;
	private bool canRunPressAndHoldTimer;

	public bool useTaps = true;
	public int numberOfTapsNeeded = 5;
	public float tapResetTime = 0.5f;
	private bool startCountingTaps;
	private int numOfTaps;
	private int prevNumerOfTaps;

	private Action onSuccessAction;
	private Timer myTimer;

	// Use this for initialization
	void Start () {
		SetTimer (tapResetTime);
	}

	//For press and Hold/click 
	public void OnPointerClick ( PointerEventData eventData ){
		if (useTaps) {
			if (startCountingTaps) {
				numOfTaps += 1;
				// The first click only starts the count, so success always takes at least two
				// clicks, even with numberOfTapsNeeded set to 1.
				if (numOfTaps >= numberOfTapsNeeded) {
					if(onSuccessAction != null){ onSuccessAction (); }
					ResetTapVariables ();
				}
			} else {
				ResetTapVariables ();
				numOfTaps = 1;
				prevNumerOfTaps = 1;
				startCountingTaps = true;
				//comment this out to count the entire tap sequence. if left on, the shorter sequences reset the timer
				ResetTimer ();
			}
		}
	}

	public void OnPointerDown( PointerEventData eventData ){
		Debug.Log ("OnPointerDown");
		if (usePressAndHoldTimer) {
			pressAndHoldTimer = 0.0f;
			canRunPressAndHoldTimer = true;
		}
	}

	public void OnPointerUp( PointerEventData eventData ){
		Debug.Log ("OnPointerUp");
		pressAndHoldTimer = 0.0f;
		canRunPressAndHoldTimer = false;
	}

	// Update is called once per frame
	void Update () {
		if (Application.isPlaying) {

			if (usePressAndHoldTimer && canRunPressAndHoldTimer) {
				pressAndHoldTimer += Time.deltaTime;
			
				if (pressAndHoldTimer > requiredHoldTime) {
					if(onSuccessAction != null){ onSuccessAction (); }
					pressAndHoldTimer = 0.0f;
					canRunPressAndHoldTimer = false;
				}
			}
		}
	}

	private void ExecuteTapCheck(){
		Debug.Log ("ExecuteTapCheck");
		// A tick with no new tap since the previous tick ends the sequence. With tapResetTime 0.5,
		// every tick, spaced 0.5 s apart from the first tap, must see at least one new tap until
		// the needed count is reached.
		if (prevNumerOfTaps == numOfTaps) {
			ResetTapVariables ();
		}

		prevNumerOfTaps = numOfTaps;
	}

	private void ResetTapVariables(){
		numOfTaps = 0;
		prevNumerOfTaps = 0;
		startCountingTaps = false;
		StopTimer ();
	}

	public void SetSuccessAction( Action action ){
		onSuccessAction = action;
	}

	//Timer functions
	private void SetTimer (float waitTime) {
		myTimer = new System.Timers.Timer();
		myTimer.Elapsed+=new ElapsedEventHandler(MyTimeEvent);
		myTimer.AutoReset = true;
		SetTimerInterval (waitTime);
	}

	private void SetTimerInterval(float interval){
		myTimer.Interval = interval * 1000;
	}

	private void ResetTimer(){
		Debug.Log ("Reset Timer");
		myTimer.Stop();
		myTimer.Start ();
	}

	private void StopTimer(){
		Debug.Log ("Stop Timer");
		myTimer.Stop ();
	}

	private void MyTimeEvent(System.Object source, ElapsedEventArgs eea)
	{
		// Elapsed fires on a thread-pool thread, so the check is handed to Loom.QueueOnMainThread
		// instead of running on that thread.
		Loom.QueueOnMainThread (() => {
			ExecuteTapCheck ();
		});
	}

}
