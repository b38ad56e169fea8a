/*
 * Glides a star from a start transform to an end transform and lets it be collected. ShowStar
 * enables an eased move that Update advances over `seconds`; once progress passes 1, HideStar puts
 * the star back at the start and sets it to idle. CollectStar freezes the star, raises a
 * CaughtStar state event and a badge check. A coroutine then plays the sound, a star-score popup
 * and the explode clip before hiding the star and sending a "Caught Star" event with the sentence
 * and word indices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarCollectionManager : MonoBehaviour {

    [SerializeField]
    Transform star_StartPos;
    [SerializeField]
    Transform star_EndPos;
    public Star star;

    bool invokeStarted;

    void Start()
    {
        HideStar();
        this.invokeStarted = false;
    }

    bool canMove = false;
    float t = 0;
    public float seconds = 15f;
    void Update()
    {
        if (canMove)
        {
            // t runs from 0 to 1 over `seconds`; with 15 s at 60 fps it grows by about 0.0011 per
            // frame, and SmoothStep eases the start and end of the path.
            if (t <= 1)
            {
                t += Time.deltaTime / seconds;
                star.transform.position = Vector2.Lerp(star_StartPos.position, star_EndPos.position, Mathf.SmoothStep(0.0f, 1.0f, t));
            }
            else
            {
                HideStar();
            }
        }
    }

    public void ShowStar()
    {
        canMove = true;
        star.PlayAnimation_Float();
    }

    public void HideStar()
    {
        t = 0;
        canMove = false;
        star.transform.position = star_StartPos.position;
        star.PlayAnimation_Idle();
    }
        
    public void CollectStar()
    {
        DebugExtension.Log("STAR COLLECTED");
        canMove = false;
        StartCoroutine(CollectStar_Async());

        GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.CaughtStar, new List<object>());

        GameSupportManagers.instance.badgeManager.CheckForBadgeCollection(BadgeType.StarsCollected);
    }

    private IEnumerator CollectStar_Async()
    {
        AudioManager.instance.Play_StarCollection();

        StartCoroutine(GameSupportManagers.instance.scoreManager.PlayAnimation_ScorePopup(star.transform.position, ScoreManager.StarScore));
        
        yield return StartCoroutine(star.PlayAnimation_Explode());

        HideStar();

        Dictionary<string, object> props = new Dictionary<string, object>();
        props["sentenceIndex"] = MiniGameManager.instance.currentPageIndex;
        props["wordIndex"] = MiniGameManager.instance.wordListIndex;
        FSEventManager.Instance.SendEvent("Caught Star", props);
    }

    public void OnTestButtonClick()
    {
        ShowStar();
    }
}
