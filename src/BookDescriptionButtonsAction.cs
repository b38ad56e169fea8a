/*
 * Holds the callbacks that a book details popup runs for its read, listen, game and subscribe
 * buttons.
 */
using UnityEngine.Events;

public class BookDescriptionButtonsAction
{
	public UnityAction action_ReadButton;
	public UnityAction action_ListenButton;
	public UnityAction action_PlayButton_RaceGame;
	public UnityAction action_PlayButton_HideAndSeek;
	public UnityAction action_SubscribeButton;
}
