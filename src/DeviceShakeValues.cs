/*
 * A plain holder for a shake count, a direction and an acceleration, printable for logging.
 */
using UnityEngine;

public class DeviceShakeValues {

	public int shakeDir;
	public int shakeCount;

	public Vector3 acceleration;

	public override string ToString() {
		return "Shake Count :" + shakeCount + "\nShake Direction :" + shakeDir + "\nShake Acceleration :" + acceleration;
	}
}
