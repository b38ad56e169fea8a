using UnityEngine;
using System;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
using UserStateManagement;

/// <summary>
/// Upgrade Handler class handles version change of app.
/// Managing the changes, so that old version of gamestate.json and appstateengine.json are updated.
/// </summary>
public class UpgradeHandler : MonoBehaviour
{
	public static UpgradeHandler instance;
	
	private Action onUpgrade;
	public bool isUpgrade = false;
	private List<string> inappBookCodes;
	
	/// <summary>
	/// Initilizes an instance of the upgrade handler.
	/// </summary>
	void Awake()
	{
		instance = this;
		inappBookCodes = new List<string>()
		{
			"daddy_and_me","mommy_and_i","at_the_store","on_the_farm","fat_king_thin_dog"
		};
	}
	
	/// <summary>
	/// Checks whether need to upgrade the app or not.
	/// </summary>
	/// <returns><c>true</c>, if app upgrade is needed, <c>false</c> otherwise.</returns>
	public bool NeedAppUpgrade()
	{
		string appVersion = Settings.GetAppVersion (Application.version);
		string buildVersion = Application.version;
		Debug.Log("NeedAppUpgrade:"+buildVersion+":"+appVersion);
		return StringUtil.CompareVersion (buildVersion, appVersion)>0;
	}
	
	/// <summary>
	/// Upgrades the app, if needed.
	/// </summary>
	/// <param name="onComplete">Action callback.</param>
	public void UpgradeAppIfNeed(Action onComplete)
	{
		onUpgrade = onComplete;
		//Check whether need to upgrade
		if (NeedAppUpgrade ()) 
		{
			Debug.Log("UpgradeAppIfNeed:"+true);
			isUpgrade = true;
			//Upgrade the app
			UpgradeFromVersion (Settings.GetAppVersion (Application.version));
		} 
		else
		{
			Debug.Log("UpgradeAppIfNeed:"+false);
			isUpgrade = false;
			SaveAppVersion();
			if (onUpgrade != null) 
				onUpgrade ();
		}
	}
	
	/// <summary>
	/// Upgrades the app from the old version to the current version.
	/// </summary>
	/// <param name="oldVersion">Old version.</param>
	public void UpgradeFromVersion (string oldVersion)
	{
		UpgradeAppAndGameStateJsons (oldVersion);
		//Override inapp downloadable books in app folder
		CopyInAppBooks();
		DeleteODRAppAssetBundles();
		switch (oldVersion) {
		case "1.0":
		case "1.1":
			UpgradeFromV1ToV2 ();
			break;
		case "1.2":
			UpgradeFromV2ToV3();
			break;
		case "2.0":
		case "2.1":
			UpgradeFromV3ToV4();
			break;
		case "2.2":
		case "2.3":
			UpgradeFromV4ToV5();
			break;
		case "2.4":
			OnUpgradeCompleted();
			break;
		default:
			OnUpgradeCompleted();
			break;
		}
	}
	
	public void UpgradeFromV1ToV2()
	{
		//For V1, all books in user library
		SetFreeBooks();
		Settings.SetAppVersion ("1.1");
		UpgradeFromV2ToV3();
	}
	
	public void UpgradeFromV2ToV3()
	{
		Settings.SetAppVersion ("1.2");
		UpgradeFromV3ToV4();
	}
	
	public void UpgradeFromV3ToV4()
	{
		PlayerPrefs.SetString ("SETTINGS_SRCLIENT", SRClient.Azure.ToString ());
		//Delete the similarity csv file
		string similarityPath = Application.persistentDataPath + "/similarity.csv";
		if (File.Exists (similarityPath))
			File.Delete (similarityPath);
		Settings.SetAppVersion ("2.1");
		UpgradeFromV4ToV5();
	}
	
	public void UpgradeFromV4ToV5()
	{
		int age = 0;
		int.TryParse (PlayerPrefs.GetString ("AGE", "5"), out age);
		int year = DateTime.Now.Year - age;
		UnityEngine.Analytics.Analytics.SetUserBirthYear (year);
		Settings.SetAppVersion ("2.3");
		OnUpgradeCompleted();
	}
	
	public void OnUpgradeCompleted()
	{
		SaveAppVersion ();
		if (onUpgrade != null)
			onUpgrade ();
	}
	
	public void SaveAppVersion()
	{
		string version = Application.version;
		Settings.SetAppVersion (version);
	}
	
	public void UpgradeAppAndGameStateJsons(string fromVersion)
	{
		UpgradeGameStateJson (fromVersion);
		UpgradeAppStateEngineJson ();
	}
	
	/// <summary>
	/// Upgrades the game state json from old version to current version.
	/// Does a diff of old version with persistent gamestate.json and;
	/// the missing states in the old version are added to persistent state file.
	/// </summary>
	/// <param name="fromVersion">From version.</param>
	private void UpgradeGameStateJson(string fromVersion)
	{
		//Merge the old gamestate json with this one
		if (File.Exists (Application.persistentDataPath + "/gamestate.json")) 
		{
			JsonHelper jsonHelper = new JsonHelper ();
			Dictionary<string,object> dictBundle = jsonHelper.Deserialize (FileUtils.ReadContentFromStreamingAssets ("gamestate.json")) as Dictionary<string, object>;
			Dictionary<string,object> toDict = jsonHelper.Deserialize (FileUtils.ReadContent (Application.persistentDataPath+"/gamestate.json", true)) as Dictionary<string, object>;
			
			if (fromVersion.Equals ("1.0"))
			{
				//Upgrade booksread key for V1.0
				toDict = UpgradeBooksReadData(toDict);
			} 
			Dictionary<string,object> newDict = CleanAndMergeValues(dictBundle,toDict);
			string jsonString = JsonConvert.SerializeObject(newDict, Formatting.Indented);
			FileUtils.WriteContent (jsonString, Application.persistentDataPath+"/gamestate.json", true);
		}
	}
	
	/// <summary>
	/// Upgrades the app state engine json from old version to current version.
	/// Does a diff of old version with persistent appstateengine.json and;
	/// the missing states in the old version are added to persistent state file.
	/// </summary>
	private void UpgradeAppStateEngineJson()
	{
		//Merge the old appstateengine json with this one
		if (File.Exists (Application.persistentDataPath + "/appstateengine.json")) 
		{
			JsonHelper jsonHelper = new JsonHelper ();
			Dictionary<string,object> dictBundle = jsonHelper.Deserialize (FileUtils.ReadContentFromStreamingAssets ("appstateengine.json")) as Dictionary<string, object>;
			Dictionary<string,object> toDict = jsonHelper.Deserialize (FileUtils.ReadContent (Application.persistentDataPath+"/appstateengine.json", true)) as Dictionary<string, object>;
			Dictionary<string,object> newDict = CleanAndMergeValues(dictBundle,toDict);
			string jsonString = JsonConvert.SerializeObject(newDict, Formatting.Indented);
			FileUtils.WriteContent (jsonString, Application.persistentDataPath+"/appstateengine.json", true);
		}
	}
	
	/// <summary>
	/// Upgrades the data structure of the booksread key in gamestate. Converts each book code entry to a dictionary
	/// with the number of reads as count.
	/// </summary>
	/// <returns>The books read data.</returns>
	/// <param name="destDict">Destination dict.</param>
	public Dictionary<string,object> UpgradeBooksReadData(Dictionary<string,object> destDict)
	{
		Dictionary<string,object> oldBooksRead = (Dictionary<string, object>)destDict ["booksRead"];
		Dictionary<string,object> newBooksRead = new Dictionary<string, object> ();
		foreach(KeyValuePair<string,object> books in oldBooksRead)
		{
			string bookCode = books.Key;
			int oldCount = Convert.ToInt32(books.Value);
			Dictionary<string, object> values = new Dictionary<string, object> ();
			values ["count"] = oldCount;
			newBooksRead [bookCode] = values;
		}
		destDict ["booksRead"] = newBooksRead;
		return destDict;
	}
	
	/// <summary>
	/// Removes unknown states/keys from the to dict and returns the merged dictionary of to dict and bundled dict.
	/// </summary>
	/// <returns>The values.</returns>
	/// <param name="bundleDict">Bundle dict.</param>
	/// <param name="toDict">To dict.</param>
	public Dictionary<string,object> CleanAndMergeValues(Dictionary<string,object> bundleDict, Dictionary<string,object> toDict) {
		Dictionary<string,object> cleanDict = new Dictionary<string,object> ();
		//First remove unknown keys from todict
		foreach(KeyValuePair<string,object> valuePair in toDict){
			if(bundleDict.ContainsKey(valuePair.Key)) {
				cleanDict [valuePair.Key] = valuePair.Value;
			}
		}
		return MergeValues (bundleDict, cleanDict);
	}
	
	/// <summary>
	/// Merges the values of dictionaries.
	/// </summary>
	/// <returns>The values.</returns>
	/// <param name="bundleDict">Bundle dict.</param>
	/// <param name="toDict">To dict.</param>
	private Dictionary<string,object> MergeValues (Dictionary<string,object> bundleDict, Dictionary<string,object> toDict) {
		foreach(KeyValuePair<string,object> value in toDict) {
			Type valueType = value.Value.GetType();
			if (valueType == typeof(Dictionary<string,object>) && bundleDict.ContainsKey(value.Key)) {
				bundleDict[value.Key] = MergeValues((Dictionary<string,object>)bundleDict[value.Key], (Dictionary<string,object>)value.Value);
			} else {
				bundleDict[value.Key] = value.Value;
			}
		}
		return bundleDict;
	}
	
	/// <summary>
	/// Sets the free books in trial plan and expired plan of subscription factor state in gamestate.json.
	/// </summary>
	public void SetFreeBooks()
	{
		if (File.Exists (Application.persistentDataPath + "/gamestate.json")) 
		{
			JsonHelper jsonHelper = new JsonHelper ();
			Dictionary<string,object> dictPersistent = jsonHelper.Deserialize (FileUtils.ReadContent (Application.persistentDataPath + "/gamestate.json", true)) as Dictionary<string, object>;
			Dictionary<string,object> dictConfig = (Dictionary<string,object>)dictPersistent [GameState.Internal.GameStateName.SubscriptionConfig.ToString ()];
			
			if (dictConfig.ContainsKey (GameState.Internal.SubscriptionState.Trial.ToString())) 
			{
				Dictionary<string,object> dictTrial = (Dictionary<string,object>)dictConfig [GameState.Internal.SubscriptionState.Trial.ToString()];
				dictTrial [GameState.Internal.SubscriptionEntitlement.bookList.ToString()] = new List<object> () {
					"daddy_and_me",
					"fat_king_thin_dog", "mommy_and_i", "lion_mouse", "fox_crow" };
				dictConfig [GameState.Internal.SubscriptionState.Trial.ToString()] = dictTrial;
			}
			if (dictConfig.ContainsKey (GameState.Internal.SubscriptionState.Expired.ToString())) 
			{
				Dictionary<string,object> dictTrial = (Dictionary<string,object>)dictConfig [GameState.Internal.SubscriptionState.Expired.ToString()];
				dictTrial [GameState.Internal.SubscriptionEntitlement.bookList.ToString()] = new List<object> () {
					"daddy_and_me",
					"fat_king_thin_dog", "mommy_and_i", "lion_mouse", "fox_crow" };
				dictConfig [GameState.Internal.SubscriptionState.Expired.ToString()] = dictTrial;
			}
			
			dictPersistent [GameState.Internal.GameStateName.SubscriptionConfig.ToString ()] = dictConfig;
			string jsonString = JsonConvert.SerializeObject(dictPersistent, Formatting.Indented);
			FileUtils.WriteContent (jsonString, Application.persistentDataPath+"/gamestate.json", true);
		}
	}
	
	/// <summary>
	/// Replaces the app bundled downloadable books downloaded in persistent folder 
	/// if not already there with latest from app build.
	/// </summary>
	public void CopyInAppBooks()
	{
		Dictionary<string,MetaVersionsLocal> bundleDict = new Dictionary<string,MetaVersionsLocal>();
		Dictionary<string,MetaVersionsLocal> toDict = new Dictionary<string,MetaVersionsLocal>();
		string jsonPath = Application.streamingAssetsPath+"/metaversions.json";
		string persistentJsonPath = Application.persistentDataPath+"/metaversions.json";
		string jsonContent = FileUtils.ReadContentFromStreamingAssets("metaversions.json");
		
		bundleDict = JsonConvert.DeserializeObject<Dictionary<string,MetaVersionsLocal>>(jsonContent);
		if (File.Exists (persistentJsonPath)) 
		{
			jsonContent = FileUtils.ReadContent(persistentJsonPath,true);
			toDict = JsonConvert.DeserializeObject<Dictionary<string,MetaVersionsLocal>>(jsonContent);
		}
		foreach (KeyValuePair<string, MetaVersionsLocal> kp in bundleDict) {
			string bookCode = kp.Key;
			//If inapp book or meta of book is not present in downloads copy from app book
			//Also inapp books are made free books, so should not be removed if not
			//present in subscription book list.
			if (inappBookCodes.Contains (bookCode) || !StoryResourceHandler.instance.HasBookMeta (bookCode)) {
				AndroidUtils.copyFSResource ("Books/" + bookCode, Application.persistentDataPath + "/Books/" + bookCode);
				toDict [bookCode] = kp.Value;
			} else if (toDict.ContainsKey (bookCode)) {
				//Update only page index for non inapp books.
				MetaVersionsLocal value = toDict [bookCode];
				value.PageIndex = kp.Value.PageIndex;
				toDict [bookCode] = value;
			}
		}
		string jsonString = JsonConvert.SerializeObject(toDict, Formatting.Indented);
		FileUtils.WriteContent (jsonString, persistentJsonPath, true);
	}
	
	/// <summary>
	/// Deletes all downloaded ODR asset bundles.
	/// </summary>
	public void DeleteODRAppAssetBundles()
	{
		string androidODRPath = Path.Combine(Application.persistentDataPath,"AndroidODR");
		if(Directory.Exists(androidODRPath))
			Directory.Delete(androidODRPath,true);
		string appassetsPath = Path.Combine(Application.persistentDataPath,"appassets");
		if(Directory.Exists(appassetsPath))
			Directory.Delete(appassetsPath,true);
	}
	
	/// <summary>
	/// Deletes the state files to encode, if present.
	/// </summary>
	public void DeleteFilesToEncode()
	{
		string filePath = Application.persistentDataPath+"/metaversions.json";
		if (File.Exists(filePath) && !FileUtils.IsEncryptedJsonFile(filePath))
			File.Delete (filePath);
		filePath = Application.persistentDataPath+"/gamestate.json";
		if (File.Exists(filePath) && !FileUtils.IsEncryptedJsonFile(filePath))
			File.Delete (filePath);
		filePath = Application.persistentDataPath+"/appstateengine.json";
		if (File.Exists(filePath) && !FileUtils.IsEncryptedJsonFile(filePath))
			File.Delete (filePath);
		filePath = Application.persistentDataPath+"/learningModel.json";
		if (File.Exists(filePath) && !FileUtils.IsEncryptedJsonFile(filePath))
			File.Delete (filePath);
	}
}
