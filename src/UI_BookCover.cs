/*
 * Displays one book cover button from the book's metadata. SetUI looks up metadata by book code,
 * hides the cover when none exists, and otherwise copies the metadata, sets the free and download
 * badges and loads the cover texture. The owner assigns the click action through SetListener.
 * OnMetaBundleChanged lets the cover react when a book's meta bundle is loaded or unloaded,
 * switching between the cover texture and a default one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

[RequireComponent(typeof(Button))]
public class UI_BookCover : MonoBehaviour
{
    // MODEL
    public MBookMetaData mBookMetaData;

    //Component
    public Button myButton;
    public RawImage coverImage;
    public Texture2D defaultImage;
    public Image bgImage;
    public Image lockIcon;
    public Image newBookIcon;
    public Image image_Free;
    public Image icon_Download;
    public bool isBookRead;

    // Component Fit to PARENT
    RectTransform maskRectTrans;
    [SerializeField]private AspectRatioFitter aspectRatioFitter;

    float pref_width;
    float pref_height;
    /// <summary>
    /// Records the cover image's size as laid out in the prefab before anything resizes it.
    /// </summary>
    private void Awake()
    {
        maskRectTrans = coverImage.GetComponent<RectTransform>();
        pref_width = maskRectTrans.sizeDelta.x;
        pref_height = maskRectTrans.sizeDelta.y;
    }

    public void SetMBookMetaData(MBookMetaData _mbookMetaData)
    {
        // The listed fields are copied into a fresh object, so later changes to the source
        // instance don't reach this cover; fields not listed keep their defaults.
        this.mBookMetaData = new MBookMetaData();
        mBookMetaData.cohort = _mbookMetaData.cohort;
        mBookMetaData.title_en = _mbookMetaData.title_en;
        mBookMetaData.title_zh = _mbookMetaData.title_zh;
        mBookMetaData.titleImage = _mbookMetaData.titleImage;
        mBookMetaData.cover_image = _mbookMetaData.cover_image;
        mBookMetaData.bookcode = _mbookMetaData.bookcode;
        mBookMetaData.level = _mbookMetaData.level;
        mBookMetaData.ptier = _mbookMetaData.ptier;
        mBookMetaData.bookversion = _mbookMetaData.bookversion;
        mBookMetaData.contentversion = _mbookMetaData.contentversion;
        mBookMetaData.min_app_version = _mbookMetaData.min_app_version;
        mBookMetaData.bgColor = _mbookMetaData.bgColor;
        mBookMetaData.story_by = _mbookMetaData.story_by;
        mBookMetaData.illustrated_by = _mbookMetaData.illustrated_by;
        mBookMetaData.description_en = _mbookMetaData.description_en;
        mBookMetaData.description_zh = _mbookMetaData.description_zh;

    }
    public void SetUI(string bookCode)
    {
        MBookMetaData data = AppUtils.GetBookMetaData(bookCode);
        if (data != null)
        {
            this.gameObject.SetActive(true);
            SetMBookMetaData(data);
            bool hasBookContent = StoryResourceHandler.instance.HasBookContent(mBookMetaData.bookcode);
            image_Free.gameObject.SetActive(IsFreeBook());
            // The download icon shows only when the book's content isn't present yet.
            icon_Download.gameObject.SetActive(!hasBookContent);
            CreateCoverImage();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public bool IsFreeBook()
    {
        // The check always passes the Trial subscription state, so the badge reflects what is free
        // on trial.
        bool onTrial = GameInitManager.instance.stateManager.appStateController.IsFreeBook(mBookMetaData.bookcode, GameState.Internal.SubscriptionState.Trial);
        return onTrial;
    }


    public void ShowNewBookIcon()
    {
    }
    public void HideNewBookIcon()
    {
    }
    void CreateCoverImage(bool resize = true)
    {
        string imgPath = mBookMetaData.cover_image;
        // Example: book B1 with cover_image c.png loads persistentDataPath/Books/B1/B1_meta/c.png.
        coverImage.texture = ILoadAssets.LoadBundle<Texture2D>(Application.persistentDataPath + "/Books/" + mBookMetaData.bookcode + "/" + mBookMetaData.bookcode + "_meta/" + imgPath);
        if (bgImage != null)
        {
            // bgColor is parsed from a hex string into the background tint.
            Color bgColor = StringUtil.HexToColor(mBookMetaData.bgColor);
            bgImage.color = bgColor;
        }
        if (resize)
        {
            // resize defaults to true, so each call without an argument sets the fitter to the
            // 768*1136 ratio.
            float aspectRatioNum = StringUtil.FindAspectRatio("768*1136");
            aspectRatioFitter.aspectRatio = aspectRatioNum;
        }

        
    }

    public void SetListener(UnityAction action)
    {
        // Clearing first keeps only the latest action among listeners added in code across
        // repeated calls.
        myButton.onClick.RemoveAllListeners();
        myButton.onClick.AddListener(() => {
            action();
        });
    }

    public void RemoveAllListeners()
    {
        myButton.onClick.RemoveAllListeners();
    }

    public void OnMetaBundleChanged(object props)
    {
        try
        {
            // props must be a Dictionary<string, object> holding a string bookcode and a bool
            // isunload; a wrong type or missing key throws and is logged below.
            Dictionary<string, object> obj = (Dictionary<string, object>)props;
            string bookcode = (string)obj["bookcode"];
            bool isunload = (bool)obj["isunload"];
            if (this.mBookMetaData != null)
            {
                // Covers for other books ignore the event, as does a cover with no metadata yet.
                if (this.mBookMetaData.bookcode.Equals(bookcode))
                {
                    if (isunload)
                        ShowDefaultImage();
                    else
                        this.CreateCoverImage();
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    private void ShowDefaultImage()
    {
        coverImage.texture = defaultImage;
    }
}
