/*
 * The game's start-up object. It lives across scenes and does the boot work: Parse and its classes,
 * the default state files (copied from StreamingAssets on a first start, with the in-app books), the
 * state manager every screen reads, the app upgrade, then the subscription upkeep on the upgraded state (trial dates, expiry, the redeemed promo code re-read), the asset, book and store
 * handlers (the store's plans are fetched); then, once the first scene is loaded, the route: a new user gets the feature slides, a
 * returning one the library. It also holds the switch that hides in-app purchases and the calls
 * other screens make on it: push registration and the feature slides.
 */
using System.Collections.Generic;
using System.IO;
using GameState;
using Parse;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameInitManager : MonoBehaviour
{
	public static GameInitManager instance;

	public GameStateManager stateManager;

	/// <summary>Hides the subscription board and purchase entry points when set in the inspector.</summary>
	public bool DisableIAPModule = false;

	private bool registeredForPush = false;

	private static readonly string[] defaultStateFiles = { "gamestate.json", "appstateengine.json", "learningModel.json", "hsLearningModel.json" };
	private static readonly string[] defaultDataFiles = { "CMU_phonetic_dictionary.txt", "similarity.csv", "appassets" };

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			SceneManager.sceneLoaded += OnSceneLoaded;
			Initialize();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void Initialize()
	{
		ParseClient.Initialize(Application.identifier, string.Empty);
		ParseObject.RegisterSubclass<AppAssets>();
		ParseObject.RegisterSubclass<StoryResources>();
		ParseObject.RegisterSubclass<IAPDetails>();
		ParseObject.RegisterSubclass<Promocode>();
		ParseObject.RegisterSubclass<RedPackVIP>();
		ParseObject.RegisterSubclass<BookPriceInfo>();
		ParseObject.RegisterSubclass<AudioResources>();
		ParseObject.RegisterSubclass<LogData>();

		foreach (string file in defaultStateFiles)
		{
			string path = Application.persistentDataPath + "/" + file;
			if (!File.Exists(path))
				FileUtils.WriteContent(FileUtils.ReadContentFromStreamingAssets(file), path, true);
		}
		stateManager = new GameStateManager();
	}

	/// <summary>Runs after every boot object's Awake: the handlers the boot work calls are there.</summary>
	void Start()
	{
		Directory.CreateDirectory(Application.persistentDataPath + "/Books");
		Directory.CreateDirectory(Application.persistentDataPath + "/temp");
		if (!File.Exists(Application.persistentDataPath + "/metaversions.json"))
			UpgradeHandler.instance.CopyInAppBooks();

		UpgradeHandler.instance.UpgradeAppIfNeed(() =>
		{
			// after the upgrade, which merges the state files (read them again) and clears the old bundles and the similarity table
			if (UpgradeHandler.instance.isUpgrade)
				stateManager = new GameStateManager();
			stateManager.appStateController.SetStartAndEndDateForTrailIfNotSet();
			stateManager.appStateController.UpdateSubscriptionStateIfNeed();
			stateManager.appStateController.UpdatePromocodeFromSeverIfNeeded();
			foreach (string file in defaultDataFiles)
				FileUtils.CopyDirFromStreamingAssetsIfNotExist(file, Application.persistentDataPath + "/" + file);
			AppAssetsHandler.instance.Initialize();
			AppAssetsHandler.instance.StartAppAssetDownloaderIfNeeded();
			StoryResourceHandler.instance.Initialize();
			if (!DisableIAPModule)
			{
				GameIAPHandler.instance.Initialize();
				GameIAPHandler.instance.Init(null);
			}
		});
	}

	/// <summary>The route once the first scene is there: no age yet → the feature slides, then permissions and age.</summary>
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name != GameScenes.FirstScene)
			return;
		if (PlayerPrefs.HasKey("AGE"))
			GameSceneManager.instance.LoadScene(GameScenes.Scene.BookSelection.ToString());
		else
			ShowFeatureSlidesPopup("FirstStart", true);
	}

	/// <summary>Asks once per run for push notifications (no push service is reached: it is logged).</summary>
	public void RegisterForPushNotificaiton()
	{
		if (registeredForPush)
			return;
		registeredForPush = true;
		Debug.Log("Push notifications: registration requested");
	}

	/// <summary>Shows the feature slides of the Features asset bundle; on a first start, Start leads to the permissions page.</summary>
	public void ShowFeatureSlidesPopup(string source, bool showPermissions = false)
	{
		GameObject popup = ResourceLoader.instance.CreatePopup_Features();
		popup.transform.SetParent(ScreenManager.instance.transform, false);
		popup.GetComponent<Popup_Features>().Initialize(showPermissions);
		FSEventManager.Instance.SendEvent("Feature Slides Shown", new Dictionary<string, object>() { { "source", source } });
	}
}
