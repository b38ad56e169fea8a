/*
 * Maps a Parse record that describes one downloadable asset bundle onto typed properties, each
 * read and written through GetProperty and SetProperty under its Parse field name. Feature, key
 * and version support decide which record is picked. Its attached file is then fetched by a Unity
 * WWW coroutine that reports progress every frame and passes the finished request to a caller
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Parse;

[ParseClassName("AppAssetsAndroid")]
public class AppAssets: ParseObject
{
	public AppAssets ()
	{
	}
	
	[ParseFieldName("BundleName")]
	public string BundleName {
		get{
			return GetProperty<string>("BundleName");
		}
		set{
			SetProperty<string>(value,"BundleName");
		}
		
	}
	
	[ParseFieldName("FeatureName")]
	public string FeatureName {
		get{
			return GetProperty<string>("FeatureName");
		}
		set{
			SetProperty<string>(value,"FeatureName");
		}
		
	}
	
	[ParseFieldName("KeyName")]
	public string KeyName {
		get{
			return GetProperty<string>("KeyName");
		}
		set{
			SetProperty<string>(value,"KeyName");
		}
		
	}

	[ParseFieldName("SupportedVersions")]
	public List<object> SupportedVersions {
		get{
			return GetProperty<List<object>>("SupportedVersions");
		}
		set{
			SetProperty<List<object>>(value,"SupportedVersions");
		}
		
	}
	
	[ParseFieldName("Checksum")]
	public string Checksum {
		get{
			return GetProperty<string>("Checksum");
		}
		set{
			SetProperty<string>(value,"Checksum");
		}
		
	}
	
	[ParseFieldName("AppAsset")]
	public ParseFile AppAsset{
		get{
			return GetProperty<ParseFile>("AppAsset");
		}
		set{
			SetProperty<ParseFile>(value,"AppAsset");
		}
		
	}

	
	public List<string> GetSupportedVersions()
	{
		// SupportedVersions is stored as a list of objects, and entries that are not strings are
		// dropped, so ["1.0", 2, "all"] yields ["1.0", "all"].
		return SupportedVersions.OfType<string>().ToList();
	}
	
	public IEnumerator DownloadContent(Action<AppAssets,WWW,string> action,Action<string, float>onProgress = null)
	{
		yield return DownloadResource(AppAsset.Url.AbsoluteUri,action,onProgress);
	}
	
	public IEnumerator DownloadResource(string uri, Action<AppAssets,WWW,string> action, Action<string, float> onProgress = null)
	{
		// Polls until the request is done, passing FeatureName and the 0 to 1 progress once per
		// frame. It then calls action with the request and its error text, and the callback is
		// left to dispose the request.
		WWW www = new WWW(uri);
		while(!(www.isDone))
		{
			float progress = www.progress;
			if(onProgress != null)
			{
				onProgress(this.FeatureName,progress);
			}
			
			yield return new WaitForEndOfFrame();
		}
		yield return www;
		
		action(this,www,www.error);
		yield return null;
		
	}
	
	//Returns true if any of the "versions" match the current application version
	public bool IsSupportedAsset()
	{
		// A list of ["1.4", "1.5"] matches only those exact Application.version strings, while any
		// list holding "all" matches every build.
		if(( SupportedVersions.Contains("all") || GetSupportedVersions().Contains(Application.version)))
		{
			return true;
		}
		return false;
	}
}
