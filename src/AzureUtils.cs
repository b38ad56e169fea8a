/*
 * Holds one shared Java speech recognizer and forwards start and stop calls to it. The recognizer
 * is created lazily with the first language passed, and later calls reuse it whatever language
 * they give.
 */
using UnityEngine;
using System.IO;
using System;
public class AzureUtils
{
	public static AndroidJavaObject azureRecognition=null;

	public static void InitAzure(string language)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			azureRecognition = new AndroidJavaObject("com.elvavio.fs.ms.speechutils.AzureDataRecognitionListener", activity, language);
		}
	}


	public static void startRecognition(string language, string filePath){

		if (azureRecognition == null) {
			InitAzure(language);
		}

		azureRecognition.Call ("startRecognition", filePath);
	}

	public static void stopRecognition(string language){

		if (azureRecognition == null) {
			InitAzure(language);
		}

		azureRecognition.Call ("stopRecognition");
	}

	public static string ConvertToWav(string pcmPath){

		string wavPath = pcmPath;
		if (pcmPath.EndsWith (".pcm")) {
			string tmpPath = pcmPath.Replace (".pcm", ".wav");

			if (pcmPath.StartsWith ("file://")) {
				pcmPath = pcmPath.Replace ("file://", string.Empty);
				tmpPath = tmpPath.Replace ("file://", string.Empty);
			}

			if (azureRecognition != null) {
				wavPath = azureRecognition.Call<string> ("ConvertToWave", pcmPath, tmpPath);
				wavPath = "file://" + wavPath;
				if( !pcmPath.Equals( wavPath.Replace("file://", string.Empty))){
					File.Delete(pcmPath.Replace("file://", string.Empty));
				}
			}
		}
		return wavPath;
	}
}
