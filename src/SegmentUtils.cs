/*
 * Static wrappers that forward analytics calls to a Java helper on Android. Each call looks up the
 * current Unity activity, creates a new helper object and calls the Java method of the same name,
 * passing the activity first and then the strings. The using blocks dispose of the Java
 * references, and nothing is cached between calls. AndroidJavaClass works only in an Android
 * player.
 */
using UnityEngine;

public class SegmentUtils {
	
	public static void analyticsSetToken(string token) {
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity"))
			using (AndroidJavaObject su = new AndroidJavaObject ("com.elvavio.fs.segmentutils.SegmentUtils"))
				su.Call ("analyticsSetToken", currentActivity, token);
		}
	}
	
	public static void analyticsTrack(string eventName) {
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity"))
			using (AndroidJavaObject su = new AndroidJavaObject ("com.elvavio.fs.segmentutils.SegmentUtils"))
				su.Call ("analyticsTrack", currentActivity, eventName);
		}
	}
	
	/// <summary>
	/// Property keys and values are passed as two separate strings; the Java side decides how they
	/// are split and paired.
	/// </summary>
	public static void analyticsTrackWithProps(string eventName, string propsKeys, string propsValues) {
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity"))
			using (AndroidJavaObject su = new AndroidJavaObject ("com.elvavio.fs.segmentutils.SegmentUtils"))
				su.Call ("analyticsTrackWithProps", currentActivity, eventName, propsKeys, propsValues);
		}
	}
	
	public static void analyticsUpdateProfile(string distinct_id, string propsKeys,string propsValues) {
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity"))
			using (AndroidJavaObject su = new AndroidJavaObject ("com.elvavio.fs.segmentutils.SegmentUtils"))
				su.Call ("analyticsUpdateProfile", currentActivity, distinct_id, propsKeys, propsValues);
		}
	} 
}
