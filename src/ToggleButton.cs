/*
 * Declares a Toggle subclass that adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : Toggle
{

}
