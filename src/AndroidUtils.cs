/*
 * Static bridges from C# to a Java helper class through Unity's JNI wrappers. They copy and read
 * packaged files, share text with images or links, and read the app version and build number.
 * Every method repeats one pattern: fetch the current activity from UnityPlayer, create a new
 * helper object, and call a Java method by name. Each call therefore builds a fresh object and
 * works only in an Android player.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AndroidUtils
{
	/// <summary>
	/// Java method names and argument order must match the helper exactly, and a mismatch fails at
	/// run time, not at compile time.
	/// </summary>
	public static void copyFSResource(string resName, string destPath){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject au = new AndroidJavaObject("com.elvavio.fs.androidutils.AndroidUtils", new object[0]);
			// The string result of copyFileOrDir is discarded.
			au.Call<string> ("copyFileOrDir", ojc, resName, destPath);
		}
	}

	public static string readFromAssetsFile(string resName){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject au = new AndroidJavaObject("com.elvavio.fs.androidutils.AndroidUtils", new object[0]);
			// The argument order differs here: the resource name comes before the activity, unlike
			// in the other calls.
			return au.Call<string> ("readFromAssetsFile", resName, ojc);
		}
	}

	public static void shareSimpleText(string text){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject au = new AndroidJavaObject("com.elvavio.fs.androidutils.AndroidUtils", new object[0]);
			// Call without a type argument invokes the Java method and takes no return value back.
			au.Call("shareSimpleText" , ojc , text);
		}
	}

	public static void shareTextWithImage(string text, string imagepath){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject au = new AndroidJavaObject("com.elvavio.fs.androidutils.AndroidUtils", new object[0]);
			au.Call("shareTextWithImage" , ojc , text, imagepath);
		}
	}

	public static void shareTextWithLink(string text, string url){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject au = new AndroidJavaObject("com.elvavio.fs.androidutils.AndroidUtils", new object[0]);
			au.Call("shareTextWithLink" , ojc , text, url);
		}
	}

	public static void shareTextImageWithLink(string text, string imagepath, string url){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject au = new AndroidJavaObject("com.elvavio.fs.androidutils.AndroidUtils", new object[0]);
			au.Call("shareTextImageWithLink" , ojc , text, imagepath, url);
		}
	}

	public static string getAppVersion(){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject au = new AndroidJavaObject("com.elvavio.fs.androidutils.AndroidUtils", new object[0]);
			return au.Call<string>("getAppVersion" , ojc);
		}
	}

	public static string getBuildNumber(){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject au = new AndroidJavaObject("com.elvavio.fs.androidutils.AndroidUtils", new object[0]);
			return au.Call<string>("getBuildNumber" , ojc);
		}
	}

	public static List<string> getAllDirs(string resName){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject au = new AndroidJavaObject("com.elvavio.fs.androidutils.AndroidUtils", new object[0]);
			Debug.Log ("getAllDirs c#");
			// The helper returns a Java string array as a raw object, which AndroidJNIHelper
			// converts into a C# array before it becomes a list. A null Java result makes
			// GetRawObject throw.
			AndroidJavaObject odir = au.Call<AndroidJavaObject> ("getAllDirs", ojc , resName);
			string[] dirs = AndroidJNIHelper.ConvertFromJNIArray<string[]> (odir.GetRawObject ());
			return dirs.ToList();
		}
	}

}
