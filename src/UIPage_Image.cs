/*
 * Loads a page or cover texture from an asset bundle path into a RawImage and sets the
 * AspectRatioFitter to match, logging when the texture or the fitter is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPage_Image : UIPageContent
{
    public RawImage rawImage;
    [SerializeField]private AspectRatioFitter aspectRatioFitter;
    
    void Awake()
    {
    }

    public void SetImage(MPage _mPage, string _resourcePath, string aspectRatio)
    {
        string imagePath = _resourcePath + "/" + _mPage.image;
        LoadImageAndPreserveAspect(imagePath, aspectRatio);
    }
    
    public void SetCoverImage(string bookcode,string imgPath, string _resourcePath)
    {
        // Example: resource path R, book B1 and image cover.png give R/B1_meta/cover.png; an image
        // path starting with images in any case, such as Images/c.png, gives R/Images/c.png
        // instead.
        string imagePath = _resourcePath + "/" + bookcode + "_meta/" + imgPath;
        if (imgPath.ToLower().StartsWith("images"))
        {
            imagePath = _resourcePath + "/" +  imgPath;
        }
        SetCoverImage(imagePath);
    }
    public void SetCoverImage(string imagePath)
    {
        // Covers use the fixed 768*1136 ratio string.
        LoadImageAndPreserveAspect(imagePath, "768*1136");
    }
    private void LoadImageAndPreserveAspect(string imagePath, string aspectRatio)
    {
        // Clearing first means a failed load leaves the image empty instead of showing the
        // previous picture.
        rawImage.texture = null; // Clear image before setting it
        Texture2D tex = ILoadAssets.LoadBundle<Texture2D>(imagePath);
        if(tex != null)
            rawImage.texture = tex;
        else
            DebugExtension.LogError("CANNOT LOAD IMAGE FROM :" + imagePath);


        // The ratio is applied whether or not the texture loaded.
        float aspectRatio_Num = StringUtil.FindAspectRatio(aspectRatio);
        PreserveAspectRatio(aspectRatio_Num);
    }

    public void PreserveAspectRatio(float aspectRatio)
    {

        if (aspectRatioFitter != null)
            aspectRatioFitter.aspectRatio = aspectRatio;
        else
            DebugExtension.LogError("CANNOT SET ASPECT RATIO. AspectRatioFitter is missing!!");                
    }
    
}
