/*
 * Pointer and drag callbacks of a hiding word (UI_HidingWord passes itself), and what a sentence
 * box text view reports when a word is dropped on it or the pointer enters it.
 */
using System;

public delegate void WordOnPointerDownListener(UI_HidingWord uiWord);
public delegate void WordOnPointerUpListener(UI_HidingWord uiWord);
public delegate void WordOnClickListener(UI_HidingWord uiWord);
public delegate void WordOnBeginDragListener(UI_HidingWord uiWord);
public delegate void WordOnDragListener(UI_HidingWord uiWord);
public delegate void WordOnEndDragListener(UI_HidingWord uiWord);

public class WordDropEventArgs : EventArgs
{
    /// <summary>The word dropped or dragged over the text view.</summary>
    public UI_Word uiWord;

    public WordDropEventArgs(UI_Word uiWord)
    {
        this.uiWord = uiWord;
    }
}
