// Stand-in for the grid adapter of the ScrollRect items adapter package (frame8), as the game adapted it:
// Initialize takes the score board whose items the grid shows and keeps it as the grid's model.
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
	public class GridExample : MonoBehaviour
	{
		/// <summary>The game's UI_ScoreBoard (a game type, so held as object here).</summary>
		public object Model { get; private set; }

		public void Initialize(object model) { Model = model; }
	}
}
