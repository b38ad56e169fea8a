/*
 * Plain layout values set in the inspector. They are structs, so a field of either type always
 * holds a value (as Unity fills a serialized field) and Clamp.min/Padding.left can be set in place.
 */
using System;
using UnityEngine;

/// <summary>The rectangle the shelf camera may move in.</summary>
[Serializable]
public struct Clamp
{
    public Vector2 min;
    public Vector2 max;

    public Clamp(Vector2 min, Vector2 max)
    {
        this.min = min;
        this.max = max;
    }
}

/// <summary>Insets of the web view popup, in pixels.</summary>
[Serializable]
public struct Padding
{
    public int left;
    public int right;
    public int top;
    public int bottom;
}
