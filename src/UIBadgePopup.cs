/*
 * Shows a popup for an earned badge by loading its texture and text, sending a "Badge Achieved"
 * event, and playing the "Play" animation and badge sound. A score popup then appears above the
 * given transform. The caller can yield on Show_Async, which waits for the clip's length.
 * OnAnimationEnd_Play hands the popup's GameObject to ResourceLoader.DestroyPopup.
 */
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class UIBadgePopup : MonoBehaviour
{
    [SerializeField]
    private Badge mBadge;
    [SerializeField]
    private RawImage badgeImage;
    [SerializeField]
    private Text text_Display;
    [SerializeField]
    private Animator myAnimator;

    /// <summary>
    /// SetUI runs first so the image and text are set before the animation starts.
    /// </summary>
    public IEnumerator Show_Async(Badge badge, Transform badgeTrans)
    {
        SetUI(badge);

        myAnimator.Play("Play");
        AudioManager.instance.PlaySFX_Badge();
        // This is started rather than yielded, so its 0.3 second delay overlaps the animation
        // instead of adding to the wait.
        StartCoroutine(GetPositionAndShowBadgeScore_Async(badgeTrans));
        yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(myAnimator, "Play"));
    }

    private IEnumerator GetPositionAndShowBadgeScore_Async(Transform badgeTrans)
    {
        yield return new WaitForSeconds(0.3f); //Wait for badge animation
        // For example, a badge at (100, 200) puts the score popup at (100, 255).
        Vector2 pos = new Vector2(badgeTrans.position.x, badgeTrans.position.y + 55f);
        StartCoroutine(GameSupportManagers.instance.scoreManager.PlayAnimation_ScorePopup(pos, ScoreManager.BadgeScore, false));
    }

    private void SetUI(Badge badge)
    {
        mBadge = badge;

        string resourcePath = BadgeManager.GetResourcePath(badge.badgeType);
        Texture2D texture = Resources.Load(resourcePath) as Texture2D;
        // A missing texture only logs an error, and the image keeps its previous texture.
        if (texture != null)
        {
            badgeImage.texture = texture;
        }
        else
        {
            DebugExtension.LogError("Cannot Load Resource Texture form: " + resourcePath);
        }

        // Item2 is shown on screen, while Item1 becomes the event's description.
        Tuple<string, string> displayText = BadgeManager.GetDisplayText(badge);
        text_Display.text = displayText.Item2;

        Dictionary<string, object> eventProperties = new Dictionary<string, object>();
        eventProperties["type"] = badge.badgeType.ToString();
        // For example, name "Streak" and level 3 give "Streak_3".
        eventProperties["name"] = badge.badgeName + "_" + badge.badgeLevel;
        eventProperties["value"] = badge.badgeValue;
        eventProperties["description"] = displayText.Item1;
        FSEventManager.Instance.SendEvent("Badge Achieved", eventProperties);
    }
    #region Animator Event
    public void OnAnimationBegin_Play()
    {
    }
    public void OnAnimationEnd_Play()
    {
        ResourceLoader.instance.DestroyPopup(gameObject);
    }
    #endregion Animator Event
}
