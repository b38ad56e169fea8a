using System.Collections;
using UnityEngine;

/// <summary>
/// Game ODR handler.
/// Use As Singleton.
/// Handles the Android and IOS ODR implementation for the game
/// </summary>
public class GameODRHandler : MonoBehaviour
{
	public static GameODRHandler instance;
	private ODRHandler odrHandler;

	private void MakeSingleton(){
		if (instance == null) {
			instance = this;
			Initialize ();
			DontDestroyOnLoad (instance.gameObject);
		} else {
			Destroy (this);
		}
	}

	void Awake(){
		MakeSingleton ();
	}

	/// <summary>
	/// Initialize the ODR handler according to the platform.
	/// </summary>
	public void Initialize(){
		odrHandler = new AndroidODRHandler (this);
	}
		
	/// <summary>
	/// Loads the prefab asset for the specified OD resource name.
	/// </summary>
	/// <returns>The prefab asset.</returns>
	/// <param name="gameType">Game type.</param>
	/// <param name="resourceName">Resource name.</param>
	public GameObject LoadPrefabAsset(MiniGameType gameType, string resourceName){
		return odrHandler.LoadPrefabAsset (gameType, resourceName);
	}

	/// <summary>
	/// Unloads the ODR bundle.
	/// </summary>
	/// <param name="gameType">Game type.</param>
	public void UnloadODRBundle(MiniGameType gameType){
		odrHandler.UnloadODRBundle (gameType);
	}

	/// <summary>
	/// Loads the ODR bundle.
	/// </summary>
	/// <returns>The ODR bundle loading routine.</returns>
	/// <param name="gameType">Game type.</param>
	public IEnumerator LoadODRBundle(MiniGameType gameType){
		
		ScreenManager.instance.ShowLoadingPopup ();
		yield return StartCoroutine (odrHandler.LoadODRBundle(gameType));

		yield return null;
		ScreenManager.instance.HideLoadingPopup ();

	}
		
	/// <summary>
	/// Determines whether this instance has hs asset bundles.
	/// </summary>
	/// <returns>The hs signed bundles.</returns>
	public bool HasHSAssetBundles(){
		return odrHandler.HasHSAssetBundles ();
	}

}
