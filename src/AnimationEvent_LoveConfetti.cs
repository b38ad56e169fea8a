using System;
using UnityEngine;

/// <summary>
/// The love confetti's animation events: the begin and the end of its show are passed on to the
/// actions set by the game.
/// </summary>
public class AnimationEvent_LoveConfetti : MonoBehaviour
{
	Action action_OnBeginShow;
	Action action_OnEndShow;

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
		if (action_OnEndShow != null)
		{
			action_OnEndShow();
		}
	}
	#endregion Animation Events
}
