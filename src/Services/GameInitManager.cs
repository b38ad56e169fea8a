/*
 * The game's start-up object. It lives across scenes and holds the state manager every screen reads
 * (made on Awake from the state files in the data folder), the switch that hides in-app purchases,
 * and the calls other screens make on it: push registration and the feature slides.
 */
using System.Collections.Generic;
using GameState;
using UnityEngine;

public class GameInitManager : MonoBehaviour
{
	public static GameInitManager instance;

	public GameStateManager stateManager;

	/// <summary>Hides the subscription board and purchase entry points when set in the inspector.</summary>
	public bool DisableIAPModule = false;

	private bool registeredForPush = false;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			stateManager = new GameStateManager();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>Asks once per run for push notifications (no push service is reached: it is logged).</summary>
	public void RegisterForPushNotificaiton()
	{
		if (registeredForPush)
			return;
		registeredForPush = true;
		Debug.Log("Push notifications: registration requested");
	}

	/// <summary>Shows the feature slides of the Features asset bundle, without the permissions page.</summary>
	public void ShowFeatureSlidesPopup(string source)
	{
		GameObject popup = ResourceLoader.instance.CreatePopup_Features();
		popup.transform.SetParent(ScreenManager.instance.transform, false);
		popup.GetComponent<Popup_Features>().Initialize(false);
		FSEventManager.Instance.SendEvent("Feature Slides Shown", new Dictionary<string, object>() { { "source", source } });
	}
}
