/*
 * Detects shakes on iOS and Android by keeping a slow low-pass average of Input.acceleration and
 * comparing how far each new sample is from that average. When the squared difference reaches the
 * threshold and enableShake is on, it calls the callback registered through
 * SetOnDeviceShakenAction. It calls that callback on every frame the difference stays above the
 * threshold, not once per shake.
 */
using System;
using UnityEngine;

public class MeasureShaking : MonoBehaviour
{
	public static MeasureShaking instance;

	public bool enableShake;
	public DeviceShakeValues shakeValues;

	private Action onDeviceShaken, onDeviceNotShaking;

	private float accelerometerUpdateInterval = 1.0f / 60.0f;
	private float lowPassKernelWidthInSeconds = 1.0f;
	private float shakeDetectionThreshold = 1.0f;
	private float lowPassFilterFactor;
	private Vector3 lowPassValue;

	void Awake ()
	{
		instance = this;
	}

	public void SetOnDeviceShakenAction(Action action) {
		onDeviceShaken = action;
	}

	public void SetOnDeviceNotShakingAction(Action action) {
		onDeviceNotShaking = action;
	}

	void Start () {
		// With the defaults the factor is (1/60)/1 ≈ 0.0167, so each frame the average moves about
		// 1.7% of the way toward the new sample.
		lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
		// The threshold is squared here so Update can compare it with sqrMagnitude without a
		// square root. A value set later through Set_ShakeDetectionThreshold is compared as given.
		shakeDetectionThreshold *= shakeDetectionThreshold;
		lowPassValue = Input.acceleration;
	}

	//--------------------------------------------------------------------------------------------//
	// SHAKE
	//--------------------------------------------------------------------------------------------//

	void Update () {
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			Vector3 acceleration = Input.acceleration;
			lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
			// This difference is the sudden part of the motion. A steady tilt or gravity shows up
			// in both the sample and the average and cancels out.
			Vector3 deltaAcceleration = acceleration - lowPassValue;
			if (deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold) {
				if (onDeviceShaken != null && enableShake) { 
					onDeviceShaken();
				}
			}
		}
	}

	public void Set_ShakeDetectionThreshold(float _value) {
		shakeDetectionThreshold = _value;
	}
}
