/*
 * Serializable pair of a text string and a flag for showing it, defaulting to empty and shown.
 */
using System;

[Serializable]
public class TextView
{
    public string text = string.Empty;
    public bool showText = true;

    public TextView(){}
    public TextView(string txt, bool show)
    {
        text = txt;
        showText = show;
    }
}
