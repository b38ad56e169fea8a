/*
 * Two page-popup animations built on Popup_BillBoardImage. Chase scales the page up and speaks its
 * sentence in the target language, and also in Chinese when that is the default; it then shrinks
 * the page while moving it to toPos. HnS speaks the same way, then hides the page and flies a
 * separate animated object to toPos over the length of its "Fly" clip. Both report the page
 * through HandleEvent before the congratulatory check and the end action, which destroys the
 * popup.
 */
using System.Collections;
using UnityEngine;

public class Popup_BillBoardImage_Chase : Popup_BillBoardImage
{
    public override IEnumerator PlayAnimation_Async()
    {
        if (beginAction != null)
        {
           beginAction();
        }
        yield return StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothScale(parentTrans, new Vector3(0, 0, 1), new Vector3(1, 1, 1), 1));

        yield return StartCoroutine(AudioManager.instance.SpeakSentence_Async(resourcePath + "/" + mPage.GetAudioPath(), mPage.GetText(), Settings.instance.targetLanguage));
        if (Settings.instance.IsDefaultChinese())
        {
            yield return StartCoroutine(AudioManager.instance.SpeakSentence_Async(resourcePath + "/" + mPage.chinese_audio, mPage.zh_text, Language.Chinese));
        }
        yield return new WaitForSeconds(1);
        // This is not waited on, so the shrink to 0.18 runs at the same time as the move below.
        StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothScale(parentTrans, new Vector3(1, 1, 1), new Vector3(0.18f, 0.18f, 1), 1));
        if (middleAction != null)
        {
            middleAction();
        }

        yield return StartCoroutine(SmoothMove(parentTrans, parentTrans.position, toPos, 1));

        HandleEvent();
        // Here the congratulatory audio plays only when MiniGameManager marks the sentence as
        // spoken correctly.
        if (MiniGameManager.instance.isSpokenCorrectly)
        {
            yield return StartCoroutine(PlayCongratulatoryAudioIfNeeded());
        }
        yield return StartCoroutine(ExecuteEndAction_Async());
    }
    
}

public class Popup_BillBoardImage_HnS : Popup_BillBoardImage
{
    public override IEnumerator PlayAnimation_Async()
    {
        yield return StartCoroutine(ShowAndSpeakSentence_Async());
        yield return StartCoroutine(MoveToProgressBar_Async());
    }

    public IEnumerator ShowAndSpeakSentence_Async()
    {
        if (beginAction != null)
        {
            beginAction();
        }
        yield return StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothScale(parentTrans, new Vector3(0, 0, 1), new Vector3(1, 1, 1), 1));

        // This is always true when reached through ShowPage, which starts the animation only for a
        // found page.
        if (mPage != null)
        {
            yield return StartCoroutine(AudioManager.instance.SpeakSentence_Async(resourcePath + "/" + mPage.GetAudioPath(), mPage.GetText(), Settings.instance.targetLanguage));
            if (Settings.instance.IsDefaultChinese()) yield return StartCoroutine(AudioManager.instance.SpeakSentence_Async(resourcePath + "/" + mPage.chinese_audio, mPage.zh_text, Language.Chinese));
            yield return new WaitForSeconds(1);
        }
    }

    public IEnumerator MoveToProgressBar_Async()
    {
        if (middleAction != null)
        {
            middleAction();
        }

        // The page itself is hidden, and the animator's object carries the visible flight, timed
        // to the "Fly" clip and set back to "Idle" on arrival.
        parentTrans.gameObject.SetActive(false);
        animator_MovePage.SetTrigger("Fly");

        float clipLength = AnimatorUtils.GetAnimationClipLength(animator_MovePage, "Fly");
        yield return StartCoroutine(SmoothMove(animator_MovePage.transform, animator_MovePage.transform.position, toPos, clipLength));
        animator_MovePage.SetTrigger("Idle");

        HandleEvent();
        // Here the congratulatory check runs with no spoken-correctly condition.
        yield return StartCoroutine(PlayCongratulatoryAudioIfNeeded());
        yield return StartCoroutine(ExecuteEndAction_Async());
    }
}
