/*
 * Keeps one persistent screen helper that fades a full-screen image to and from black and shows or
 * removes a loading popup. Fades are coroutines that callers yield on. The overloads without a
 * time use the serialized time_Fade, and all of them go through LerpFadeImageAlpha_Async.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class ScreenManager : MonoBehaviour
{
    public const string username = "USERNAME";
    public const string phone = "PHONE";
    public const string age = "AGE";

    public static ScreenManager instance;

    [SerializeField] private Image image_Fade;
    [SerializeField] private float time_Fade;

    public Screens currentScreen;



    private void Awake()
    {
        MakeSingleton();
    }

    /// <summary>
    /// A later copy destroys its whole GameObject, so only the first ScreenManager survives scene
    /// loads.
    /// </summary>
    private void MakeSingleton()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    #region Fade Screen
    /// <summary>
    /// The inner StartCoroutine runs on this component, so the fade stops if this object is
    /// disabled or destroyed.
    /// </summary>
    public IEnumerator FadeOutFromBlack_Async()
    {
        yield return StartCoroutine(FadeOutFromBlack_Async(time_Fade));
    }

    public IEnumerator FadeOutFromBlack_Async(float time)
    {
        yield return StartCoroutine(LerpFadeImageAlpha_Async(1, 0, time));
    }

    public IEnumerator FadeInToBlack_Async()
    {
        yield return StartCoroutine(FadeInToBlack_Async(time_Fade));
    }

    public IEnumerator FadeInToBlack_Async(float time)
    {
        yield return StartCoroutine(LerpFadeImageAlpha_Async(0, 1, time));
    }

    /// <summary>
    /// t advances by deltaTime/duration and the alpha is eased by SmoothStep. For example, with a
    /// duration of 0.5 at 60 fps, t grows by about 0.033 per frame and the loop runs about 31
    /// frames. Alpha is then snapped to endAlpha and held for 0.1 s. A duration of 0 finishes after
    /// one frame. A null image ends at once without changing anything.
    /// </summary>
    private IEnumerator LerpFadeImageAlpha_Async(float startAlpha, float endAlpha, float duration)
    {
        if (image_Fade != null)
        {
            float t = 0f;
            Color col = image_Fade.color;

            col.a = startAlpha;
            image_Fade.color = col;
            while (t <= 1)
            {
                t += Time.deltaTime / duration;
                col.a = Mathf.Lerp(startAlpha, endAlpha, Mathf.SmoothStep(0.0f, 1.0f, t));
                image_Fade.color = col;
                yield return new WaitForEndOfFrame();
            }

            col.a = endAlpha;
            image_Fade.color = col;
            yield return new WaitForSeconds(0.1f);
        }
    }
    #endregion Fade Screen

    #region Loading Popup
    GameObject loadingGO;
    public void ShowLoadingPopup()
    {
        // worldPositionStays is false, so the popup keeps its local layout under the persistent
        // manager and survives scene loads with it.
        loadingGO = ResourceLoader.instance.CreatePopup_Loading();
        loadingGO.transform.SetParent(instance.transform, false);
    }

    /// <summary>
    /// Clears the reference after destroying, so repeated calls do nothing.
    /// </summary>
    public void HideLoadingPopup()
    {
        if (loadingGO != null)
        {
            GameObject.Destroy(loadingGO);
            loadingGO = null;
        }
    }
    #endregion Loading Popup
}

public enum Screens
{
    MainMenu,
    Login_Signup,
    LanguageSelect,
    App,
    BookShelf,
    GamePlay,
}
