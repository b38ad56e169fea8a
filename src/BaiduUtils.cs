/*
 * Keeps one shared Java speech recognizer, built on first use with that call's language. Later
 * start or stop calls reuse it, so a different language passed afterwards has no effect.
 */
using UnityEngine;
public class BaiduUtils
{
	public static AndroidJavaObject baiduRecognition=null;

	public static void InitBaidu(string langugage)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject ojc = jc.GetStatic<AndroidJavaObject>("currentActivity");
			baiduRecognition = new AndroidJavaObject("com.elvavio.fs.speechutils.SpeechUtils", ojc, langugage);
		}
	}


	public static void startRecognition(string langugage, string filePath){

		if (baiduRecognition == null) {
			InitBaidu(langugage);
		}

		baiduRecognition.Call ("startRecognition", filePath);
	}

	public static void stopRecognition(string langugage){

		if (baiduRecognition == null) {
			InitBaidu(langugage);
		}

		baiduRecognition.Call ("stopRecognition");
	}


}
