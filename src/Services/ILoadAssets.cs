/*
 * Loads assets out of asset bundles by path: the part before the last '/' is the bundle, the last
 * part the asset's name. A bundle stays loaded, and is reused, until it is unloaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ILoadAssets
{
	private static readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

	/// <summary>The asset, or null when the bundle or the asset is missing.</summary>
	public static T LoadBundle<T>(string path) where T : Object
	{
		int cut = path.LastIndexOf('/');
		if (cut <= 0)
			return null;
		string bundleKey = Key(path.Substring(0, cut));
		AssetBundle bundle;
		if (!loadedBundles.TryGetValue(bundleKey, out bundle))
		{
			bundle = AssetBundle.LoadFromFile(bundleKey);
			if (bundle == null)
				return null;
			loadedBundles[bundleKey] = bundle;
		}
		return bundle.LoadAsset<T>(path.Substring(cut + 1));
	}

	public static void Unload(string bundlePath, bool unloadAllLoadedObjects)
	{
		string bundleKey = Key(bundlePath);
		AssetBundle bundle;
		if (loadedBundles.TryGetValue(bundleKey, out bundle))
		{
			bundle.Unload(unloadAllLoadedObjects);
			loadedBundles.Remove(bundleKey);
		}
	}

	/// <summary>Unloads every bundle of the book (those under Books/bookcode).</summary>
	public static void RemoveBookAssets(string bookcode)
	{
		string bookFolder = Key(Application.persistentDataPath + "/Books/" + bookcode) + Path.DirectorySeparatorChar;
		foreach (string bundleKey in loadedBundles.Keys.Where(k => k.StartsWith(bookFolder)).ToList())
		{
			Unload(bundleKey, true);
		}
	}

	/// <summary>One key per bundle however its path is spelt (e.g. with "//").</summary>
	private static string Key(string bundlePath)
	{
		return Path.GetFullPath(bundlePath).TrimEnd(Path.DirectorySeparatorChar);
	}
}
