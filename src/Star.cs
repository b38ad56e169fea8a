/*
 * Plays a star's Idle, Float and Explode states, and the Explode coroutine ends after that clip's
 * length so callers can wait on it. Only during the RUNNING game type, entering a trigger with a
 * collider tagged as a running word collects the star through the mini game's
 * StarCollectionManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Star : MonoBehaviour
{
    public Animator myAnimator;

    public void PlayAnimation_Idle()
    {
        myAnimator.Play("Idle");
    }

    public void PlayAnimation_Float()
    {
        myAnimator.Play("Float");
    }

    public IEnumerator PlayAnimation_Explode()
    {
        myAnimator.Play("Explode");
        float waitTime = AnimatorUtils.GetAnimationClipLength(myAnimator, "Explode");
        yield return new WaitForSeconds(waitTime);

    }

    void OnTriggerEnter2D(Collider2D collider2d)
    {
        DebugExtension.Log("STAR COLLIDER ENTER :"+collider2d.tag);
        if((int)GameSupportManagers.instance.currentGameType == (int)GameType.RUNNING)
        {
            if (collider2d.CompareTag(GameTags.TAG_RUNNING_WORD))
            {
                MiniGameManager.instance.starCollectionManager.CollectStar();
            }
        }
    }
}
