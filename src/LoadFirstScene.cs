/*
 * On start, a coroutine waits for the end of four frames in turn and then asks the scene manager
 * to load the scene named by GameScenes.FirstScene.
 */
using UnityEngine;
using System.Collections;

public class LoadFirstScene : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		StartCoroutine (LoadFirstScene_Async ());
	}

	IEnumerator LoadFirstScene_Async()
	{
		// add delay to bypass splash screen (after pms loader) black screen issue
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		GameSceneManager.instance.LoadScene (GameScenes.FirstScene);
	}	
}
