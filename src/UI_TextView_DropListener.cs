using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A sentence box word that a dragged word can be dropped on (the Hide and Seek game). A drop, or a
/// dragged word entering it, is passed on with the word in WordDropEventArgs; a tap is passed on too.
/// </summary>
public class UI_TextView_DropListener : UI_TextView_BlankWord, IDropHandler, IPointerEnterHandler, IPointerClickHandler
{
	public delegate void WordListener(UI_TextView_DropListener textView, WordDropEventArgs args);
	public delegate void ClickListener(UI_TextView_DropListener textView);

	WordListener listener_OnWordDrop;
	WordListener listener_OnWordPointerEnter;
	ClickListener listener_OnClick;

	#region Listeners
	public void SetWordDropListener(WordListener listener) { listener_OnWordDrop = listener; }
	public void SetWordPointerEnterListener(WordListener listener) { listener_OnWordPointerEnter = listener; }
	public void SetListener_OnClick_TextView(ClickListener listener) { listener_OnClick = listener; }
	#endregion Listeners

	#region Event Handlers
	public void OnDrop(PointerEventData eventData)
	{
		UI_Word uiWord = GetDraggedWord(eventData);
		if (uiWord != null && listener_OnWordDrop != null)
		{
			listener_OnWordDrop(this, new WordDropEventArgs(uiWord));
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		UI_Word uiWord = eventData.dragging ? GetDraggedWord(eventData) : null;
		if (uiWord != null && listener_OnWordPointerEnter != null)
		{
			listener_OnWordPointerEnter(this, new WordDropEventArgs(uiWord));
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (listener_OnClick != null)
		{
			listener_OnClick(this);
		}
	}

	UI_Word GetDraggedWord(PointerEventData eventData)
	{
		GameObject dragged = eventData.pointerDrag;
		return dragged != null ? dragged.GetComponentInParent<UI_Word>() : null;
	}
	#endregion Event Handlers
}
