using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A toggle with a label. Turning it on runs the on-action and then the click action; turning it
/// off (by its toggle group) runs the off-action.
/// </summary>
public class UIToggleButton : Toggle
{
	public Text myText;

	#region Listeners
	public void SetListener(UnityAction action_OnClick, UnityAction action_OnToggleOn, UnityAction action_OnToggleOff)
	{
		onValueChanged.RemoveAllListeners();
		onValueChanged.AddListener((isOn) =>
		{
			if (isOn)
			{
				if (action_OnToggleOn != null) action_OnToggleOn();
				if (action_OnClick != null) action_OnClick();
			}
			else if (action_OnToggleOff != null)
			{
				action_OnToggleOff();
			}
		});
	}
	#endregion Listeners
}
