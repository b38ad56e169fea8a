using UnityEngine.UI;

/// <summary>
/// A layout group that places its children in a row and wraps them onto the next line when the
/// row is full (the words of a sentence), with Spacing between them.
/// </summary>
public class FlowLayoutGroup : LayoutGroup
{
	public float Spacing;
}
