/*
 * Builds one book page on screen from a book model and a page model. Initialise stores both along
 * with a resource folder and two parent transforms, then SetUI instantiates an image prefab under
 * one parent and a content prefab under the other. The content prefab is the end-of-book layout
 * when the page type is End and a sentence layout otherwise. Spawned objects are kept in
 * pageGameObjects so DestroyAllPageComponents can remove them later. The typed accessors read the
 * cached UIPageContent components, and the button handlers call into global managers and send
 * analytics events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class UIPage : MonoBehaviour
{
    const string PrefabPath_UIPageImage = "Prefabs/UIPage_Image";
    const string PrefabPath_UIPageTitle = "Prefabs/UIPage_Title";
    const string PrefabPath_UIPageSentence = "Prefabs/UIPage_Sentence";
    const string PrefabPath_UIPageEnd = "Prefabs/UIPage_End";

    public MBook mBook;
    public MPage mPage;

    /// <summary>
    /// Folder prefix joined with a slash to relative image and audio paths; it stays empty until
    /// Initialise sets it.
    /// </summary>
    string resourcePath = string.Empty;

    Transform parentTrans_Image;
    Transform parentTrans_Content;

    private UIPageContent imageContent;
    private UIPageContent layoutContent;

    /// <summary>
    /// Every GameObject spawned by the Create methods is appended here; DestroyAllPageComponents
    /// empties it.
    /// </summary>
    List<GameObject> pageGameObjects = new List<GameObject>();

    public void Initialise_ShareBook()
    {
        // Passes the texture shown on the image page; the as-cast gives null if that texture isn't
        // a Texture2D. Needs Initialise to have run, otherwise uiPage_Image is null and this
        // throws.
        ShareBook.Initialise_ShareBook(mBook, (uiPage_Image.rawImage.mainTexture as Texture2D));
    }

    public PageType pageType
    {
        get
        {
            // A page with no model reports NoPage, so callers can test the type before Initialise.
            if (mPage != null) return mPage.pageType;
            return PageType.NoPage;
        }
    }

    public UIPage_Image uiPage_Image
    {
        get {
            if (imageContent != null)
            {
                // The cast holds because SetUI sets imageContent only from the image prefab built
                // by CreateImagePage.
                return (UIPage_Image)imageContent;               
            }
            else
            {
                return null;
            }
        }
    }
    public UIPage_Sentence uiPage_Sentence
    {
        get
        {
            // GetLayoutContentOf returns the layout only when its pageType tag equals Sentence, so
            // on an end page this getter yields null rather than failing a cast.
            UIPageContent content = GetLayoutContentOf(PageContentType.Sentence);
            if (content != null)
                return (UIPage_Sentence)content;
            else
            {
                return null;
            }
        }
    }
    public UIPage_Title uiPage_Title
    {
        get
        {
            UIPageContent content = GetLayoutContentOf(PageContentType.Title);
            if (content != null)
                return (UIPage_Title)content;
            else
            {
                return null;
            }
        }
    }
    public UIPage_End uiPage_End
    {
        get {
            UIPageContent content = GetLayoutContentOf(PageContentType.End);
            if (content != null)
                return (UIPage_End)content; 
            else
            {
                return null;
            }
        }
    }

    public void Initialise(MBook mBook, MPage mPage, string resourcePath, Transform parentTrans_Image, Transform parentTrans_Content)
    {
        this.mBook = mBook;
        this.mPage = mPage;
        this.resourcePath = resourcePath;
        this.parentTrans_Image = parentTrans_Image;
        this.parentTrans_Content = parentTrans_Content;

        // StartCoroutine runs SetUI synchronously up to its first yield, so both pages are built
        // and both content fields are set before Initialise returns.
        StartCoroutine(SetUI());
    }

    public IEnumerator SetUI()
    {
        // The image page is built before the content page, so it comes first in pageGameObjects.
        GameObject imageGo = CreateImagePage(mBook, mPage, parentTrans_Image);
        GameObject contentGo = CreateContentPage(mBook, mPage, parentTrans_Content);

        this.imageContent = imageGo.GetComponent<UIPageContent>();
        this.layoutContent = contentGo.GetComponent<UIPageContent>();

        yield return null;
    }

    // Utility function
    UIPageContent GetLayoutContentOf(PageContentType pageType)
    {
        // Requires layoutContent to have been set by SetUI; the test compares the component's
        // serialized tag, not its C# type.
        if (layoutContent.pageType== pageType)
        {
            return layoutContent;
        }
        return null;
    }

    /// <summary>
    /// Builds the title layout with Play and Read wired to this page's handlers and the caller's
    /// close action; UIPage_Title runs Play's handler before closeButtonAction.
    /// </summary>
    GameObject CreateTitlePage(MBook mBook, MPage mPage, Transform parentTrans, UnityAction closeButtonAction)
    {
        GameObject titlePage = Instantiate(Resources.Load(PrefabPath_UIPageTitle)) as GameObject;
        titlePage.transform.SetParent(parentTrans);
        Reposition_StretchFit(titlePage.GetComponent<RectTransform>());

        UIPage_Title uiPage_Title = titlePage.GetComponent<UIPage_Title>();
        uiPage_Title.text_Title_en.text = mBook.GetTitle();
        // Only the English title is shown; the Chinese title object is hidden.
        uiPage_Title.text_Title_zh.gameObject.SetActive(false);
        uiPage_Title.Initialize(() =>
        {
            closeButtonAction();
        },
        () =>
        {
            OnButtonClick_Play(mBook.bookcode);
        },
        () =>
        {
            OnButtonClick_Read(mBook.bookcode);
        });

        this.pageGameObjects.Add(titlePage);
        return titlePage;
    }

    GameObject CreateImagePage(MBook mBook, MPage mPage, Transform parentTrans)
    {
        GameObject imagePage = Instantiate(Resources.Load(PrefabPath_UIPageImage)) as GameObject;
        imagePage.transform.SetParent(parentTrans);
        Reposition_StretchFit(imagePage.GetComponent<RectTransform>());

        UIPage_Image modelPage_Image = imagePage.GetComponent<UIPage_Image>();
        // A page whose type equals the enum's default value gets its own image scaled to the
        // book's aspect ratio; any other type, End included, shows the book's title image as a
        // cover.
        if (mPage.pageType == default(PageType))
            modelPage_Image.SetImage(mPage, resourcePath, mBook.aspect_ratio);
        else
            modelPage_Image.SetCoverImage(mBook.bookcode, mBook.titleImage, resourcePath);

        // add to list
        pageGameObjects.Add(imagePage);
        return imagePage;
    }

    GameObject CreateContentPage(MBook mBook, MPage mPage, Transform parentTrans)
    {
        if (mPage.pageType == PageType.End)
        {
            return CreateEndPage(mBook, mPage, parentTrans);
        }
        else
        {
            // Every page type other than End falls through to a sentence layout.
            return CreateSentence(mPage, parentTrans);
        }
    }

    GameObject CreateSentence(MPage mPage, Transform parentTrans)
    {
        GameObject textPrompt = Instantiate(Resources.Load(PrefabPath_UIPageSentence)) as GameObject;
        textPrompt.transform.SetParent(parentTrans);
        Reposition_StretchFit(textPrompt.GetComponent<RectTransform>());

        UIPage_Sentence modelPage_Sentence = textPrompt.GetComponent<UIPage_Sentence>();
        modelPage_Sentence.SetSentence(mPage, resourcePath);

        // add to list
        this.pageGameObjects.Add(textPrompt);

        return textPrompt;
    }

    GameObject CreateEndPage(MBook mBook, MPage mPage, Transform parentTrans)
    {
        GameObject endPage = Instantiate(Resources.Load(PrefabPath_UIPageEnd)) as GameObject;
        endPage.transform.SetParent(parentTrans);
        Reposition_StretchFit(endPage.GetComponent<RectTransform>());

        UIPage_End uiPage_End = endPage.GetComponent<UIPage_End>();
        uiPage_End.Initialise(mBook, () =>
        {
            OnButtonClick_ReplayBook();
            
        }, ()=>
        {
            // The share popup is parented to the same content transform the end page sits under.
            OnButtonClick_Share(parentTrans);
        });

        // add to list
        this.pageGameObjects.Add(endPage);
        return endPage;
    }

    /// <summary>
    /// Stretches the element over its whole parent: corner anchors, zero offsets, centred pivot and
    /// unit scale, which resets any local scale SetParent changed to keep world scale.
    /// </summary>
    void Reposition_StretchFit(RectTransform rectTrans)
    {
        rectTrans.anchorMin = new Vector2(0, 0);
        rectTrans.anchorMax = new Vector2(1, 1);
        rectTrans.pivot = new Vector2(0.5f, 0.5f);
        rectTrans.offsetMin = new Vector2(0, 0);
        rectTrans.offsetMax = new Vector2(0, 0);
        rectTrans.transform.localScale = new Vector3(1, 1, 1);

        rectTrans.anchorMin = new Vector2(0, 0);
        rectTrans.anchorMax = new Vector2(1, 1);
    }

    // Destroy All UIPage's GameObjects that were constructed through Lists
    public void DestroyAllPageComponents()
    {
        // Count is captured first because the list shrinks each pass; removing index 0 that many
        // times leaves it empty. Example: three entries give three passes, each destroying the
        // current head.
        int maxIndex = pageGameObjects.Count;
        for (int i = 0; i < maxIndex; i++)
        {
            GameObject go = pageGameObjects[0];
            pageGameObjects.RemoveAt(0);
            Destroy(go);
        }
    }

    void OnButtonClick_Play(string _bookcode)
    {
        GameSupportManagers.instance.introManager.Hide();
        // The minigame coroutine is hosted on this page, so it stops if this page's GameObject is
        // destroyed or deactivated.
        StartCoroutine(MiniGameManager.instance.Show_Async(_bookcode, 0, false));

        FSEventManager.Instance.OnGameStarted(_bookcode, "completed_book");
        FSEventManager.Instance.OnModeSelected(_bookcode, "Play");
    }

    void OnButtonClick_Read(string _bookcode)
    {
        GameSupportManagers.instance.introManager.Hide();
        GameSupportManagers.instance.OpenBook(_bookcode, true, 1);

        FSEventManager.Instance.OnModeSelected(_bookcode, "Read");
    }

    void OnButtonClick_ReplayBook()
    {
        GameSupportManagers.instance.ReplayBook();

        // The book code comes from the read-mode manager's current book after ReplayBook, not from
        // this page's mBook.
        string _bookcode = ReadModeManager.instance.UI_Book.mBook.bookcode;
        FSEventManager.Instance.OnModeSelected(_bookcode, "Read");

    }

    void OnButtonClick_Share(Transform parentTrans)
    {
        GameObject go = ResourceLoader.instance.CreatePopup_Share_OnWeChat();
        // Passing false keeps the popup's prefab-local layout relative to the new parent instead
        // of its world position.
        go.transform.SetParent(parentTrans, false);
        Popup_Share_OnWeChat popup = go.GetComponent<Popup_Share_OnWeChat>();
        popup.Initialize(mBook, (uiPage_Image.rawImage.mainTexture as Texture2D));

        FSEventManager.Instance.SendEvent("Share Button Tapped");
    }
}

/// <summary>
/// Base for every page layout; pageType is the tag UIPage checks to decide which typed accessor may
/// return the layout.
/// </summary>
public class UIPageContent : MonoBehaviour
{
    public PageContentType pageType;
}
