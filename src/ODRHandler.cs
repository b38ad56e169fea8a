/*
 * Shared base for on-demand bundle handlers. Subclasses supply bundle lookup, loading and
 * unloading, and this class turns a loaded bundle into assets or prefab instances. It also maps
 * game types to bundle file names and holds the hsBundleExist flag that subclasses set.
 */
using System.Collections;
using UnityEngine;

public abstract class ODRHandler
{
	public const string HSBUNDLENAME = "hideandseek";
	public bool hsBundleExist = false;
	protected MonoBehaviour mono;
	protected string resourceRootPath = string.Empty;

	protected ODRHandler()
	{

	}

	public T LoadAsset<T>(MiniGameType gameType, string resourceName) where T: UnityEngine.Object
	{
		T asset = default(T);
		AssetBundle bundle = GetAssetBundle(gameType);
		if (bundle == null)
		{
			Debug.LogWarning("Failed to load AssetBundle!");
			return asset;
		}
		// Yields null when the bundle has no asset of that name and type.
		asset = bundle.LoadAsset<T>(resourceName);
		return asset;
	}
	
	public GameObject LoadPrefabAsset(MiniGameType gameType, string resourceName)
	{
		GameObject prefab =null;
		var gameObject = LoadAsset<GameObject>(gameType, resourceName);
		
		if (gameObject != null)
		{
			// Instantiate makes a new scene copy on each call, and the caller must destroy it.
			prefab = GameObject.Instantiate(gameObject);
		}
		return prefab;
	}

	/// <summary>
	/// Gets the name of the bundle.
	/// </summary>
	/// <returns>The bundle name.</returns>
	/// <param name="gameType">Game type.</param>
	public string GetBundleName(MiniGameType gameType){
		
		if (gameType == MiniGameType.HideAndSeek) {
			return HSBUNDLENAME;
		} 

		// Other game types map to an empty name, so paths built from it end at the root folder.
		return string.Empty;
	}
		
	public abstract UnityEngine.AssetBundle GetAssetBundle(MiniGameType gameType);
		
	public abstract void UnloadODRBundle(MiniGameType gameType);
		
	public abstract IEnumerator LoadODRBundle(MiniGameType gameType);
		
	public  bool HasHSAssetBundles(){
		return this.hsBundleExist;
	}
}
