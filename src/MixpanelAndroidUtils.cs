/*
 * Static bridges that forward analytics calls (token, events, event properties, super properties,
 * profile updates, push token) to a Java helper class. Each call looks up the current activity
 * through UnityPlayer, creates a new helper object and passes the activity as the first argument.
 * Both Java references are disposed when the call returns, and nothing is cached, so every call
 * repeats the lookup and construction.
 */
using UnityEngine;
using Parse;
public class MixpanelAndroidUtils
{
	public static void mixpanelSetToken(string mixToken){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// The nested using statements release the helper and activity references once the call
			// finishes.
			using (AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject mu = new AndroidJavaObject("com.elvavio.fs.mixpanelutils.MixpanelUtils", new object[0]))
				mu.Call("mixpanelSetToken" , ojc , mixToken);
		}
	}

	public static void mixpanelTrack(string eventName){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject mu = new AndroidJavaObject("com.elvavio.fs.mixpanelutils.MixpanelUtils", new object[0]))
				mu.Call("mixpanelTrack" , ojc , eventName);
		}
	}

	/// <summary>
	/// Keys and values cross as two separate strings passed through unchanged; this side neither
	/// splits nor checks them.
	/// </summary>
	public static void mixpanelTrackWithProps(string eventName, string propsKeys, string propsValues){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject mu = new AndroidJavaObject("com.elvavio.fs.mixpanelutils.MixpanelUtils", new object[0]))
				mu.Call("mixpanelTrackWithProps" , ojc , eventName, propsKeys, propsValues);
		}
	}

	public static void mixpanelSetSuperProperties(string propsKeys, string propsValues){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject mu = new AndroidJavaObject("com.elvavio.fs.mixpanelutils.MixpanelUtils", new object[0]))
				mu.Call("mixpanelSetSuperProperties" , ojc , propsKeys, propsValues);
		}
	}

	/// <summary>
	/// distinct_id comes before the property strings in the Java argument list.
	/// </summary>
	public static void mixpanelUpdateProfile(string distinct_id, string propsKeys, string propsValues){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject mu = new AndroidJavaObject("com.elvavio.fs.mixpanelutils.MixpanelUtils", new object[0]))
				mu.Call("mixpanelUpdateProfile" , ojc , distinct_id, propsKeys, propsValues);
		}
	}

	public static void mixpanelSetPushToken(string pushToken) {
        // The two log lines bracket the Java call, so seeing only the first means that call threw.
        Debug.Log("mixpanelSetPushToken unity0");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject mu = new AndroidJavaObject("com.elvavio.fs.mixpanelutils.MixpanelUtils", new object[0]))
                mu.Call("mixpanelSetPushToken", ojc, pushToken);
            Debug.Log("mixpanelSetPushToken unity1");
        }
    }
	
}
