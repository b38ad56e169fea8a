/*
 * Shows one page of a book as a popup. ShowPage loads the book JSON from persistent storage, picks
 * the page, fills the image and texts, then starts the subclass's PlayAnimation_Async. Subclasses
 * reuse the shared steps here: SmoothMove for motion, HandleEvent to report the finished page,
 * PlayCongratulatoryAudioIfNeeded at set points in the book, and ExecuteEndAction_Async to finish
 * and destroy the popup. resourcePath is set while the book loads and is reused for image and
 * audio paths, so Initialize must run before SetUI or any audio call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public abstract class Popup_BillBoardImage : MonoBehaviour
{
    public RawImage rawImage;
    public Text en_text;
    public Text zh_text;

    public AspectRatioFitter aspectRatioFitter;
    public Transform parentTrans;

    public Animator animator_MovePage;

    [Header("Runtime Assignment")]
    public MBook mBook;

    public MPage mPage;

    public Vector3 toPos;
    public Action beginAction;
    public Action middleAction;
    public Action endAction;
    public Coroutine pageCoroutine;

    public abstract IEnumerator PlayAnimation_Async();
    public string resourcePath = string.Empty;

    public void ShowPage(string bookcode, int index, Vector3 _toPos, Action _beginAction, Action _middleAction, Action _endAction)
    {
        Debug.Log("SHOW BILLBOARD PAGE");
        // IOException and its subtypes, such as a missing book folder or JSON file, are logged and
        // nothing starts; other exceptions reach the caller.
        try
        {
            Initialize(bookcode, index, _toPos, _beginAction, _middleAction, _endAction);
            if (mPage != null)
            {
                pageCoroutine = StartCoroutine(PlayAnimation_Async());
            }
            else
            {
                // With no page to play, the popup skips the animation and only runs the end action
                // and destroys itself.
                StartCoroutine(ExecuteEndAction_Async());
            }
        }
        catch (IOException e)
        {
            DebugExtension.LogError(e.Message);
        }
    }

    public void Initialize(string bookcode, int index, Vector3 _toPos, Action _beginAction, Action _middleAction, Action _endAction)
    {
        Debug.Log("Initialize");
        // GetMBook also sets resourcePath, which SetUI reads, so the book must load first. An
        // index at or past pages.Count leaves mPage unassigned instead of throwing.
        mBook = GetMBook(bookcode);
        if (index < mBook.pages.Count) mPage = mBook.pages[index];
        SetUI();
        toPos = _toPos;
        beginAction = _beginAction;
        middleAction = _middleAction;
        endAction = _endAction;
    }

    public virtual void SetUI()
    {
        if (mBook != null && mPage != null)
        {
            en_text.text = string.Empty;
            zh_text.text = string.Empty;

            string image_path = resourcePath + "/" + mPage.image;

            rawImage.texture = ILoadAssets.LoadBundle<Texture2D>(image_path);
            PreserveAspectRatio(mBook.aspect_ratio);

            en_text.text = mPage.GetText();
            if (Settings.instance.IsDefaultChinese())
            {
                zh_text.text = mPage.zh_text;
            }
            else
            {
                zh_text.text = string.Empty;
            }

            parentTrans.localPosition = new Vector3(0, 0, 0);
            // A scale of (0, 0, 1) hides the content until the subclass animation scales it up
            // from zero.
            parentTrans.localScale = new Vector3(0, 0, 1);
        }
    }

    public void PreserveAspectRatio(string resolution)
    {
        if (rawImage.texture != null)
        {
            if (aspectRatioFitter != null)
            {
                float ar = StringUtil.FindAspectRatio(resolution);
                aspectRatioFitter.aspectRatio = ar;
            }
            else
            {
                DebugExtension.LogError("CANNOT SET ASPECT RATIO. AspectRatioFitter is missing!!");
            }
        }
    }

    public void HandleEvent()
    {
        int totalPageCount = GameSupportManagers.instance.currentGamesManager.mBook.pages.Count;
        // currentPageIndex is zero-based, so adding one gives the page number. The fifth page
        // raises its own trigger and every other page raises PageDone, both with the total page
        // count, page number and accumulated score.
        int currentPageIndex = GameSupportManagers.instance.currentGamesManager.currentPageIndex + 1;
        int scoreCount = GameSupportManagers.instance.scoreManager.GetAccumulatedScore();
        if (currentPageIndex == 5)
        {
            GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.FifthPageDone, new List<object> { totalPageCount, currentPageIndex, scoreCount });
        }
        else
        {
            GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.PageDone, new List<object> { totalPageCount, currentPageIndex, scoreCount });
        }
    }

    public IEnumerator PlayCongratulatoryAudioIfNeeded()
    {
        int totalPageCount = GameSupportManagers.instance.currentGamesManager.mBook.pages.Count;
        int currentPageIndex = GameSupportManagers.instance.currentGamesManager.currentPageIndex + 1;

        // These are checkpoints at one half and three quarters of the book, truncated to whole
        // pages. With 10 pages they are 5 and 7 (7.5 truncated), so only pages 5 and 7 play the
        // audio. With one page both checkpoints are 0, which no page number reaches.
        List<float> positions = new List<float> { (float)1 / 2, (float)3 / 4 };

        bool isMatched = false;
        foreach (var item in positions)
        {
            var value = (int)(totalPageCount * item);
            if (value == currentPageIndex)
            {
                isMatched = true;
                break;
            }
        }

        if (isMatched)
        {
            yield return StartCoroutine(AudioManager.instance.PlayCongratulatoryAudio());
        }
        yield return null;
    }

    public IEnumerator ExecuteEndAction_Async()
    {
        yield return new WaitForSeconds(.1f);
        if (endAction != null) endAction();
        pageCoroutine = null;
        ResourceLoader.instance.DestroyPopup(gameObject);
    }

    public IEnumerator SmoothMove(Transform trans, Vector2 startpos, Vector2 endpos, float seconds, UnityEngine.Events.UnityAction onMoveComplete = null)
    {
        // t grows by deltaTime / seconds each frame, so seconds = 1 at 60 fps takes about 60
        // frames. SmoothStep clamps t, so the last pass, where t may pass 1, lands exactly on
        // endpos. The Vector2 result sets the z of localPosition to 0.
        float t = 0.0f;
        while (t <= 1.0f)
        {
            t += Time.deltaTime / seconds;
            trans.localPosition = Vector2.Lerp(startpos, endpos, Mathf.SmoothStep(0f, 1f, t));
            yield return new WaitForEndOfFrame();
        }

        if (onMoveComplete != null) onMoveComplete();
    }

    private MBook GetMBook(string bookcode)
    {
        // The book file lives at persistentDataPath/Books/<bookcode>/<bookcode>.json, and that
        // folder is kept in resourcePath for the page assets.
        resourcePath = Application.persistentDataPath + "/Books/" + bookcode;
        string file_path = resourcePath + "/" + bookcode + ".json";
        string content = File.ReadAllText(file_path);
        return JsonConvert.DeserializeObject<MBook>(content);
    }

    private void OnDestroy()
    {
        if (pageCoroutine != null)
        {
            StopCoroutine(pageCoroutine);
            pageCoroutine = null;
        }

    }
}
