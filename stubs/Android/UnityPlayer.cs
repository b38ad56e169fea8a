// Stand-in for the Unity player's Java side (com.unity3d.player.UnityPlayer) and the Android activity it
// hands to plugins: UnitySendMessage delivers a plugin's answer to the named scene object on the next
// frame, as on a device.
using SceneLoom;
using UnityEngine;

namespace AndroidPlugins
{
	/// <summary>Stands for android.app.Activity: plugins receive it and ignore it here.</summary>
	public class Activity { }

	public class UnityPlayer
	{
		public static readonly Activity currentActivity = new Activity();

		public static void UnitySendMessage(string gameObject, string method, string message)
		{
			Loom.QueueNextFrame(() =>
			{
				GameObject target = GameObject.Find(gameObject);
				if (target == null) Debug.LogWarning("[UnityPlayer] SendMessage " + method + ": no object named " + gameObject);
				else target.SendMessage(method, message);
			});
		}
	}
}
