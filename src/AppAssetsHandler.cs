/*
 * Keeps installed asset bundles in step with remote settings, spread over two sessions. A Parse
 * query, resumed on the main thread, picks at most one record per feature whose installed key
 * differs from the remote key. Each pick is downloaded in turn into a temp folder, where a
 * per-feature JSON file holds its metadata and a state that moves from DOWNLOAD_STARTED to
 * CONTENT_TO_BE_UPDATED once the checksum passes and the zip is extracted. The next Initialize
 * call copies the extracted bundles into the appassets folder, raises AppAssetUpdated and empties
 * the temp folder.
 */
using UnityEngine;
using Parse;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class AppAssetsHandler : MonoBehaviour {
	/// <summary>
	/// Set by the first instance to wake. Any later instance removes its own component instead.
	/// </summary>
	public static AppAssetsHandler instance;
	
	/// <summary>
	/// Assigned only when this instance becomes the singleton. Every temp path below is built by
	/// appending to it, which is why it ends with a slash.
	/// </summary>
	private string tempRootDir;

	/// <summary>
	/// Name of the progress template and suffix of each per-feature progress file, so feature
	/// Phonemes keeps its state in Phonemes_ABDownloadProgress.json.
	/// </summary>
	private string downloadJson = "ABDownloadProgress.json";

	/// <summary>
	/// Last filtered query result, reused by UpdateAppFeaturesDataIfExist; an empty list there
	/// makes it query again.
	/// </summary>
	private List<AppAssets> supportedAppAssets = new List<AppAssets>();

	
	private void MakeSingleton()
	{
		if(instance == null)
		{
			instance = this;
			tempRootDir = Application.persistentDataPath + "/temp_appassets/";
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			// Destroy(this) removes only this component, so the duplicate's game object stays in
			// the scene.
			Destroy(this);
		}
	}

	private void Awake()
	{
		MakeSingleton();

	}

	public void Initialize()
	{
		// Installs whatever an earlier session finished downloading. Because this ends by wiping
		// the whole temp folder, running it during DownloadAppAssetsResources would delete files
		// that download still needs.
		ProcessDownloadedAssetsIfAny();

	}

	public void StartAppAssetDownloaderIfNeeded()
	{
		QueryAppAssets( (appassets, error) => {
			// The cached list is replaced even when the query failed; the list is then empty and
			// the coroutine has nothing to download.
			supportedAppAssets = appassets;
			StartCoroutine(DownloadAppAssetsResources(supportedAppAssets));
		});

	}
	
	public void QueryAppAssets(Action<List<AppAssets>,string> onComplete)
	{
		ParseQuery<AppAssets> query = new ParseQuery<AppAssets>();
		// At most 1000 records are fetched. The continuation runs off the main thread, so the
		// filtering and the callback are queued back onto it.
		query.Limit(1000).FindAsync().ContinueWith(t => {
			SceneLoom.Loom.QueueOnMainThread(() => {
				List<AppAssets> appAssets = new List<AppAssets>();
				string error = null;
				// On failure the callback gets an empty list plus the exception text, never a null
				// list.
				if(t.IsCompleted && t.Exception == null)
				{
					IEnumerable<AppAssets> result = t.Result;
					List<AppAssets> resultList = result.ToList();
					appAssets = GetSupportedAppAssets(resultList);
				}
				else{
					Debug.Log("StartAppAssetsDownloader :" + t.Exception);
					error = t.Exception.ToString();
				}
				onComplete(appAssets,error);
			});
		});
		
	}
	

	//There can be 1 asset bundle for every feature.
	//Select appropriate asset bundle for the feature - based on remote settings keyname.
	public List<AppAssets> GetSupportedAppAssets(List<AppAssets> all)
	{

		List<AppAssets> supportedAppAssets = new List<AppAssets>();

		// A feature is looked up only when its installed key differs from the remote one, and it
		// adds at most one record. The result therefore holds zero to four entries, in the order
		// Features, Phonemes, Subscription, Redpacket.
		if(HasFeaturesAssetUpdate())
		{
			AppAssets featureAsset = GetAppAsset(GameState.Internal.AppAssetFeature.Features.ToString(),RemoteSettingsHelper.instance.FeaturesKeyName,all);
			if(featureAsset != null ){
				supportedAppAssets.Add(featureAsset);
			}
		}
	
		if(HasPhonemesAssetUpdate())
		{
			AppAssets phonemesAsset =  GetAppAsset(GameState.Internal.AppAssetFeature.Phonemes.ToString(),RemoteSettingsHelper.instance.PhonemesKeyName,all);
			if(phonemesAsset != null){
				supportedAppAssets.Add(phonemesAsset);
			} 
		}

		if(HasSubscriptionAssetUpdate())
		{
			AppAssets subscriptionAsset =  GetAppAsset(GameState.Internal.AppAssetFeature.Subscription.ToString(),RemoteSettingsHelper.instance.GetSubscriptionKeyName(),all);
			if(subscriptionAsset != null){
				supportedAppAssets.Add(subscriptionAsset);
			} 
		}

		if(HasRedpacketAssetUpdate())
		{
			AppAssets redPacketAsset =  GetAppAsset(GameState.Internal.AppAssetFeature.Redpacket.ToString(),RemoteSettingsHelper.instance.RedpacketKeyName,all);
			if(redPacketAsset != null){
				supportedAppAssets.Add(redPacketAsset);
			} 
		}



		return supportedAppAssets;
		
	}



	public AppAssets GetAppAsset(string featureName, string keyName,List<AppAssets> all)
	{
		foreach (var appasset in all) {
			// Returns the first record matching feature name, key name and version support, so
			// query order decides between several matches; no match gives null.
			if(appasset.FeatureName.Equals(featureName) && appasset.KeyName.Equals(keyName) && appasset.IsSupportedAsset()){
				return appasset;
			}
		}
		return null;
	}

	public bool HasPhonemesAssetUpdate()
	{
		string currentKeyName = GameInitManager.instance.stateManager.appStateController.GetAppAssetsKeyName(GameState.Internal.AppAssetFeature.Phonemes.ToString());
		string remoteKeyName = RemoteSettingsHelper.instance.PhonemesKeyName;

		// Case-sensitive equality, so any difference counts as an update, including a switch back
		// to an older key.
		if(!currentKeyName.Equals(remoteKeyName)){
			return true;
		}
		return false;
	}

	public bool HasFeaturesAssetUpdate()
	{
		string currentKeyName = GameInitManager.instance.stateManager.appStateController.GetAppAssetsKeyName(GameState.Internal.AppAssetFeature.Features.ToString());
		string remoteKeyName = RemoteSettingsHelper.instance.FeaturesKeyName;
		
		if(!currentKeyName.Equals(remoteKeyName)){
			return true;
		}
		return false;
	}

	public bool HasSubscriptionAssetUpdate()
	{
		string currentKeyName = GameInitManager.instance.stateManager.appStateController.GetAppAssetsKeyName(GameState.Internal.AppAssetFeature.Subscription.ToString());
		string remoteKeyName = RemoteSettingsHelper.instance.GetSubscriptionKeyName();
		
		if(!currentKeyName.Equals(remoteKeyName)){
			return true;
		}
		return false;
	}

	public bool HasRedpacketAssetUpdate()
	{
		string currentKeyName = GameInitManager.instance.stateManager.appStateController.GetAppAssetsKeyName(GameState.Internal.AppAssetFeature.Redpacket.ToString());
		string remoteKeyName = RemoteSettingsHelper.instance.RedpacketKeyName;
		
		if(!currentKeyName.Equals(remoteKeyName)){
			return true;
		}
		return false;
	}

	
	public IEnumerator DownloadAppAssetsResources(List<AppAssets> appAssets)
	{
		// Created first because File.Create in SaveZipToPath needs the folder to exist.
		if(!Directory.Exists(tempRootDir)){
			Directory.CreateDirectory(tempRootDir);
		}
		for (int i = 0; i < appAssets.Count; i++) {
			
			AppAssets appAsset = appAssets[i];
			SetDownloadState(appAsset.FeatureName,AADownloadState.DOWNLOAD_STARTED);
			// The checksum that ValidateContent compares against is written into the progress file
			// before the download begins.
			SetDownloadProgressValues(appAsset);
			
			// Waiting on each nested coroutine keeps the downloads one at a time, in list order.
			yield return StartCoroutine(appAsset.DownloadContent(OnContentDownload,OnContentDownloading));
		}
		yield return null; 
	}

	public void OnContentDownloading(string featureName, float progress)
	{
	}

	public void OnContentDownload(AppAssets appAsset, WWW www, string error)
	{
		// A failed request leaves the progress file at DOWNLOAD_STARTED, and the next Initialize
		// call then discards it.
		if(error == null)
		{
			//Save bundle data to temp location.
			string tempZipPath = tempRootDir + appAsset.FeatureName + ".zip";
			// SaveZipToPath disposes the request, so www must not be read after this call.
			SaveZipToPath(www,tempZipPath);
			SetDownloadState(appAsset.FeatureName,AADownloadState.CONTENT_DOWNLOADED);
			//Validate content.
			ValidateContent(appAsset.FeatureName);
			
		}
	}
	
	public void SaveZipToPath(WWW www, string zipPath)
	{
		FileStream  stream = File.Create(zipPath);
		stream.Write(www.bytes , 0, www.bytes .Length);
		stream.Flush();
		stream.Close();
		stream = null;
		www.Dispose();
		www = null;
	}

	public void ValidateContent(string featureName)
	{
		string zipPath = tempRootDir + featureName + ".zip";
		// The progress file is read without being created. If it is missing or unreadable, the zip
		// stays in place and the state stays CONTENT_DOWNLOADED.
		AADownloadProgress progress = GetDownloadProgress(featureName);
		

		//Don't check for bundle verification.
		if(progress != null)
		{
			// The checksum of the zip must equal the record's Checksum string exactly. On a match
			// the zip is extracted into the temp root, where ProcessDownloadedAssets later looks
			// for a file named BundleName, and is then deleted.
			if(FileUtils.checkMD5(zipPath).Equals(progress.Checksum))
			{
				SetDownloadState(featureName,AADownloadState.CONTENT_VERIFIED);
				ZipUtil.Unzip(zipPath, tempRootDir);
				File.Delete(zipPath);
				SetDownloadState(featureName,AADownloadState.CONTENT_TO_BE_UPDATED);

			}
			else{
				Cleartemp(featureName);
				DebugExtension.LogError("Checksum not matched:");
			}
		}
	
	}

	//Clear all temp asset bundles, zip and progress file.
	public void Cleartemp(string featureName){

		// For feature Phonemes this removes Phonemes.zip, a file named Phonemes and
		// Phonemes_ABDownloadProgress.json; files that are missing are skipped.
		string zipPath = tempRootDir + featureName + ".zip";
		if(File.Exists(zipPath))
		{
			File.Delete(zipPath);
		}

		zipPath = tempRootDir + featureName;
		if(File.Exists(zipPath))
		{
			File.Delete(zipPath);
		}

		zipPath = tempRootDir + featureName + "_" + downloadJson;
		if(File.Exists(zipPath))
		{
			File.Delete(zipPath);
		}
	}

	//Clear directory
	public void ClearAppAssetTempDir()
	{
		if(!Directory.Exists(tempRootDir)){
			return;
		}
		DirectoryInfo directoryInfo = new DirectoryInfo(tempRootDir);
		// Files and subfolders are deleted, but the temp root itself is kept.
		foreach(FileInfo file in directoryInfo.GetFiles()) 
		{
			File.Delete(file.FullName);
		}
		foreach(DirectoryInfo subDirectory in directoryInfo.GetDirectories()) 
		{
			Directory.Delete(subDirectory.FullName, true);
		}
	}


	public void SetDownloadState(string featureName, AADownloadState state) 
	{
		// Creates the file from the template if needed, then rewrites it with only State changed.
		// Any read, parse or write error is swallowed.
		string filePath = CreateDownloadProgressFile(featureName);
		try 
		{
			// Read Json file:
			string	text = File.ReadAllText(filePath);
			AADownloadProgress progress = JsonConvert.DeserializeObject<AADownloadProgress>(text);
			// Stored as the enum name and read back through EnumEx.GetValueFromDescription.
			progress.State = state.ToString();
			
			// Save back Json file:
			string json = JsonConvert.SerializeObject(progress,Formatting.Indented);
			File.WriteAllText(filePath, json);
		}
		catch(Exception) 
		{
		}
	}

	
	public void SetDownloadProgressValues(AppAssets appAsset)
	{
		string filePath = CreateDownloadProgressFile(appAsset.FeatureName);
		try 
		{
			// Read Json file:
			string	text = File.ReadAllText(filePath);
			AADownloadProgress progress = JsonConvert.DeserializeObject<AADownloadProgress>(text);
			// Copies the record fields that validation and installation read back later, and
			// leaves State as it was.
			progress.Checksum = appAsset.Checksum;
			progress.KeyName = appAsset.KeyName;
			progress.FeatureName = appAsset.FeatureName;
			progress.BundleName = appAsset.BundleName;
			// Save back Json file:
			string json = JsonConvert.SerializeObject(progress,Formatting.Indented);
			File.WriteAllText(filePath, json);
		}
		catch(Exception) 
		{
		}
	}

	
	public AADownloadProgress GetDownloadProgress(string featureName) 
	{
		// Unlike the setters, this never creates the file, so a missing file yields null.
		string filePath = tempRootDir + featureName + "_" + downloadJson;
		try 
		{
			// Read Json file:
			string	text = File.ReadAllText(filePath);
			return JsonConvert.DeserializeObject<AADownloadProgress>(text);
		}
		catch(Exception) 
		{
		}
		return null;
	}

	
	public string CreateDownloadProgressFile(string featureName)
	{
		string filePath = tempRootDir + featureName + "_" + downloadJson;
		
		if(!File.Exists(filePath)) 
		{
			AndroidUtils.copyFSResource(downloadJson, filePath);
		}
		return filePath;
	}

	
	public DownloadState GetDownloadState(string assetName)
	{
		// Reads the same per-feature file into the DownloadProgress and DownloadState types,
		// creating it if it is absent; any failure reports DOWNLOAD_STARTED.
		string filePath = CreateDownloadProgressFile(assetName);
		
		try 
		{
			// Read Json file:
			string	text = File.ReadAllText(filePath);
			
			DownloadProgress globalProgress = JsonConvert.DeserializeObject<DownloadProgress>(text);
			
			return EnumEx.GetValueFromDescription<DownloadState>(globalProgress.State);
			
		}
		catch(Exception) 
		{
		}
		return DownloadState.DOWNLOAD_STARTED;		
	}	

	public List<string> GetDownloadedAssetFeatureNames()
	{
		List<string>featureNames = new List<string>();

		if(Directory.Exists(tempRootDir)){
			DirectoryInfo directoryInfo = new DirectoryInfo(tempRootDir);
			foreach(FileInfo file in directoryInfo.GetFiles()) 
			{
				string filename = file.Name;
				if(filename.EndsWith(downloadJson))
				{
					// Redpacket_ABDownloadProgress.json yields Redpacket. A file named exactly
					// ABDownloadProgress.json comes back unchanged, since it has no underscore
					// prefix.
					featureNames.Add(filename.Replace("_"+downloadJson,string.Empty));
				}
			}
		}
		return featureNames;
	}

	public void ProcessDownloadedAssetsIfAny()
	{
		List<string> pendingFeatureNames = GetDownloadedAssetFeatureNames();
		foreach(string featureName in pendingFeatureNames)
		{
			ProcessDownloadedAssets(featureName);
		}
		ClearAppAssetTempDir();
	}

	public void ProcessDownloadedAssets(string featureName)
	{
		AADownloadProgress progress = GetDownloadProgress(featureName);
		if(progress != null  )
		{
			AADownloadState downloadState = EnumEx.GetValueFromDescription<AADownloadState>(progress.State);
			// Only a download that passed the checksum and was extracted gets installed. Any other
			// state is just cleaned up, so an interrupted download is dropped rather than resumed.
			if(downloadState == AADownloadState.CONTENT_TO_BE_UPDATED)
			{
				string oldBundlePath = Path.Combine(Application.persistentDataPath,"appassets");
				string oldAssetPath = Path.Combine(oldBundlePath,progress.BundleName);

				string tempAssetPath = Path.Combine(tempRootDir,progress.BundleName);
				
				if(File.Exists(tempAssetPath))
				{
					// Copies the bundle into persistentDataPath/appassets under the same
					// BundleName, then sends feature, bundle and key, in that order, with
					// AppAssetUpdated.
					FileUtils.CopyFile(tempAssetPath,oldAssetPath,true);
					GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.AppAssetUpdated,new List<object>(){progress.FeatureName,progress.BundleName,progress.KeyName});
					SetDownloadState(featureName,AADownloadState.CONTENT_UPDATED);
				}
				
			}
			Cleartemp(featureName);
		}

	}

	public void UpdateAppFeaturesDataIfExist(GameState.Internal.AppAssetFeature feature, string keyName)
	{
		// Uses the cached list when it has entries; otherwise it queries Parse and applies the
		// result once that arrives on the main thread.
		if(supportedAppAssets.Count > 0)
		{
			UpdateAppFeaturesData(feature,keyName,supportedAppAssets);
		}
		else
		{
			QueryAppAssets( (appassets, error) => {
				supportedAppAssets = appassets;
				UpdateAppFeaturesData(feature,keyName,supportedAppAssets);
			});
		}

	}

	private void UpdateAppFeaturesData(GameState.Internal.AppAssetFeature feature, string keyName,List<AppAssets> appassets)
	{
		string featureName = feature.ToString();
		foreach (var appasset in appassets) {
			// Only the first record with this feature and key counts, and the event fires only if
			// its bundle already sits in the appassets folder.
			if(appasset.FeatureName.Equals(featureName) && appasset.KeyName.Equals(keyName) )
			{
				string bundleName = appasset.BundleName;
				string bundlePath = Application.persistentDataPath + "/appassets/" + bundleName;
				if(File.Exists(bundlePath))
				{
					GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.AppAssetUpdated,new List<object>(){appasset.FeatureName,appasset.BundleName,appasset.KeyName});
				}
				break;
			}
		}
	}


}
