/*
 * Android version of the on-demand bundle handler. Bundles ship in streaming assets, are copied
 * into a folder under persistent data, and are loaded from there. The constructor starts a copy of
 * the hide-and-seek bundle that only sets the shared presence flag. LoadODRBundle repeats the copy
 * check and then loads the bundle into the per-game dictionary, which GetAssetBundle reads and
 * UnloadODRBundle clears. All coroutines run on the MonoBehaviour passed to the constructor.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class AndroidODRHandler : ODRHandler
{
	private class ODRAssetBundle
	{
		public MiniGameType gameType;
		public AssetBundle assetBundle;

		public ODRAssetBundle(MiniGameType gameType)
		{
			this.gameType = gameType;
		}
	}
		
	/// <summary>
	/// An entry exists only after UpdateODRAsset has run, and its bundle is null if loading from
	/// file failed.
	/// </summary>
	private System.Collections.Generic.Dictionary<MiniGameType, AndroidODRHandler.ODRAssetBundle> dictAssetBundleRefs;

	public AndroidODRHandler(MonoBehaviour mono)
	{
		this.mono = mono;
		// The trailing slash matters because bundle paths append the bundle name directly, giving
		// for example .../AndroidODR/hideandseek.
		this.resourceRootPath = Application.persistentDataPath + "/AndroidODR/";
		dictAssetBundleRefs = new System.Collections.Generic.Dictionary<MiniGameType, AndroidODRHandler.ODRAssetBundle>();
		this.DownloadAllGameAssets();
	}

	/// <summary>
	/// Download all of the android odr game assets
	/// </summary>
	private void DownloadAllGameAssets()
	{
		this.DownloadHSBundle();
	}

	/// <summary>
	/// Download the hide and seek bundle.
	/// </summary>
	private void DownloadHSBundle()
	{
		// No callback is passed, so this only sets hsBundleExist and loads nothing into the
		// dictionary.
		mono.StartCoroutine (this.DownloadODRBundle(MiniGameType.HideAndSeek));
	}

	/// <summary>
	/// Copies the bundle from streaming assets when it is not yet on disk, then reports success and
	/// invokes onComplete before its single yield. Callers waiting on it therefore resume one frame
	/// later.
	/// </summary>
	public IEnumerator DownloadODRBundle(MiniGameType gameType, System.Action<MiniGameType, bool> onComplete = null)
	{
		string tagName = GetBundleName (gameType);
		string bundlePath = resourceRootPath + tagName;
		
		bool bundleExist = File.Exists (bundlePath);
		
		if (!bundleExist) {
			FileUtils.CopyDirFromStreamingAssetsIfNotExist ("AndroidODR/" + tagName, bundlePath);
		}
		
		// if the bundle exsit just set the status to true
		this.SetBundleStatus (gameType, true);
			
		if (onComplete!= null) {
			onComplete (gameType, true);
		}
		yield return null;
	}
		
	/// <summary>
	/// Sets the bundle status.
	/// </summary>
	/// <param name="gameType">Game type.</param>
	/// <param name="status">If set to <c>true</c> status.</param>
	public void SetBundleStatus(MiniGameType gameType, bool status){
		switch (gameType) {
		case MiniGameType.HideAndSeek:
			hsBundleExist = status;
			break;
		case MiniGameType.ARGame:
			
			break;
		}
	}

	/// <summary>
	/// Updates the odr asset.
	/// </summary>
	/// <param name="gameType">Game type.</param>
	/// <param name="status">If set to <c>true</c> status.</param>
	public void UpdateODRAsset(MiniGameType gameType, bool status){
		
		AndroidODRHandler.ODRAssetBundle assetBundleObj;
		
		// A bundle already held for this game is unloaded first because Unity will not load an
		// asset bundle that is still loaded. Unload(true) also destroys the objects loaded from
		// that bundle.
		if (dictAssetBundleRefs.ContainsKey (gameType)) {
			assetBundleObj = dictAssetBundleRefs [gameType];
			if (assetBundleObj.assetBundle != null) {
				assetBundleObj.assetBundle.Unload (true);
			}
		} else {
			assetBundleObj = new AndroidODRHandler.ODRAssetBundle (gameType);
		}
		
		string bundlePath = resourceRootPath + GetBundleName (gameType);
		
		// LoadFromFile returns null when the file is missing or unreadable, and that null is
		// stored and later shows up as a warning in LoadAsset.
		assetBundleObj.assetBundle = AssetBundle.LoadFromFile (bundlePath);
		
		dictAssetBundleRefs [gameType] = assetBundleObj;
	}
		
	public override AssetBundle GetAssetBundle (MiniGameType gameType)
	{
		if (dictAssetBundleRefs.ContainsKey (gameType)) {
			AndroidODRHandler.ODRAssetBundle odrBundle = dictAssetBundleRefs [gameType];
			return odrBundle.assetBundle;
		}
		return null;
	}
		
	/// <summary>
	/// Unload the specified odr 
	/// </summary>
	/// <param name="gameType">Game type.</param>
	public override void UnloadODRBundle (MiniGameType gameType)
	{
		if (dictAssetBundleRefs.ContainsKey (gameType)) {
			AndroidODRHandler.ODRAssetBundle odrBundle = dictAssetBundleRefs [gameType];
			if (odrBundle.assetBundle != null) {
				// Unload(true) also destroys assets already loaded from the bundle, so anything
				// still using them loses them.
				odrBundle.assetBundle.Unload (true);
			}
			this.dictAssetBundleRefs.Remove (gameType);
		}
	}
		
	public override IEnumerator LoadODRBundle (MiniGameType gameType)
	{
		// The callback loads the bundle only when status is true, and this method finishes one
		// frame after the download routine does.
		yield return mono.StartCoroutine (DownloadODRBundle (gameType, delegate (MiniGameType gtype, bool status) {
			this.SetBundleStatus (gtype, status);
			if (status) {
				this.UpdateODRAsset (gtype, status);
			}
		}));

		yield return null;
	}
		
}
