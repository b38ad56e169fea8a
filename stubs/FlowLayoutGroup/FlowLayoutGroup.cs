// Stand-in for the FlowLayoutGroup UI extension: a layout group that wraps its children in rows; the game
// sets only its spacing (the engine stand-in draws nothing, so no positions are computed).
public class FlowLayoutGroup : UnityEngine.UI.LayoutGroup
{
	public float Spacing;
}
