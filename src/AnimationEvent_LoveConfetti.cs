using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The love confetti's animation events: the begin and the end of its show are passed on to the
/// actions set by the game. Should the clip send no end event, the end comes after the clip's length.
/// </summary>
public class AnimationEvent_LoveConfetti : MonoBehaviour
{
	Action action_OnBeginShow;
	Action action_OnEndShow;
	bool hasEnded;

	const string CLIP_SHOW = "Show";

	#region Unity Methods
	IEnumerator Start()
	{
		yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(GetComponent<Animator>(), CLIP_SHOW));
		OnEndShow();
	}
	#endregion Unity Methods

	#region Custom Methods
	public void SetAction_OnBeginShow(Action action) { action_OnBeginShow = action; }
	public void SetAction_OnEndShow(Action action) { action_OnEndShow = action; }
	#endregion Custom Methods

	#region Animation Events
	public void OnBeginShow()
	{
		if (action_OnBeginShow != null)
		{
			action_OnBeginShow();
		}
	}

	public void OnEndShow()
	{
		if (hasEnded)
		{
			return;
		}
		hasEnded = true;
		if (action_OnEndShow != null)
		{
			action_OnEndShow();
		}
	}
	#endregion Animation Events
}
