/*
 * One progress bar tile that shows a page image and plays a Fill animation; callers load the
 * image, check IsFilled, trigger the animation and can read the clip length to wait for it.
 */
using System.Collections;
using UnityEngine;

public class UIProgressBarTile : MonoBehaviour
{
    [SerializeField] UIPage_Image uiPage_Image;
    [SerializeField] Animator myAnimator;

    bool isFilled = false;

    private void Awake()
    {
        // Falls back to an Animator on the same object when none is assigned.
        if (myAnimator == null)
            myAnimator = transform.GetComponent<Animator>();
    }

    /// <summary>
    /// The resolution string is turned into a ratio by StringUtil and passed to the tile's image
    /// fitter; with no image reference it does nothing.
    /// </summary>
    public void PreserveAspectRatio(string resolution)
    {
        float aspectRatio = StringUtil.FindAspectRatio(resolution);
        PreserveAspectRatio(aspectRatio);
    }
    void PreserveAspectRatio(float aspectRatio)
    {
        if(this.uiPage_Image != null)
            uiPage_Image.PreserveAspectRatio(aspectRatio);
    }

    public IEnumerator UpdateFillImage_Async(MPage mPage, string resourcePath, string aspectRatio)
    {
        uiPage_Image.SetImage(mPage, resourcePath, aspectRatio);
        this.isFilled = true;

        // The image is set and the tile marked filled at once; the half-second wait only delays a
        // caller that yields on this coroutine.
        yield return new WaitForSeconds(0.5f);
    }

    public bool IsFilled()
    {
        return this.isFilled;
    }

    public void SetTrigger_Fill()
    {
        if (this.myAnimator != null)
            this.myAnimator.SetTrigger("Fill"); // Start Filling Animation
        else
            DebugExtension.LogError("ERROR HANDLING: Animator not found. Can't Set Trigger !!");
    }

    public float GetClipLength_Fill()
    {
        return AnimatorUtils.GetAnimationClipLength(this.myAnimator, "Fill");
    }
}
