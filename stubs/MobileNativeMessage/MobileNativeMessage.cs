// Stand-in for the native alert of the mobile native popups plugin: logs "[Alert] title: message" and
// shows nothing.
using UnityEngine;

public class MobileNativeMessage
{
	public MobileNativeMessage(string title, string message, string ok) { Debug.Log("[Alert] " + title + ": " + message); }
}
