/*
 * Finds an animation clip on an Animator's controller by its exact name and reports its length,
 * using one second when no clip is found.
 */
using UnityEngine;

public class AnimatorUtils 
{
	#region Custom Methods
	public static AnimationClip GetAnimationClip(Animator animator, string clipName)
    {
        RuntimeAnimatorController ac = animator.runtimeAnimatorController;
        if (ac == null)
        {
            return null;
        }

        // The first clip whose name matches exactly is returned. A missing controller or no match
        // gives null.
        for(int i = 0; i < ac.animationClips.Length; i++)
        {
            if (ac.animationClips[i].name == clipName)
            {
                return ac.animationClips[i];
            }
        }
        return null;
    }
    public static float GetAnimationClipLength(Animator animator, string clipName)
    {
        AnimationClip animationClip = GetAnimationClip(animator, clipName);
        if (animationClip != null)
        {
            return animationClip.length;
        }
        // The fallback means callers that wait for a clip's length still wait one second when the
        // name is wrong.
        return 1.0f;        
    }
	#endregion Custom Methods
}
