// Stand-in for the grid adapter of the ScrollRect items adapter package (frame8), as the game adapted it:
// Initialize takes the score board and shows its word list (GetLEWordList) as a grid, one cell a word
// with its name and best score, under the grid's object.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
	public class GridExample : MonoBehaviour
	{
		/// <summary>The game's UI_ScoreBoard (a game type, so held as object here).</summary>
		public object Model { get; private set; }

		public void Initialize(object model)
		{
			Model = model;
			for (int i = transform.childCount - 1; i >= 0; i--) Destroy(transform.GetChild(i).gameObject);
			foreach (object word in (IEnumerable)model.GetType().GetMethod("GetLEWordList").Invoke(model, null))
			{
				string name = (string)word.GetType().GetField("Name").GetValue(word);
				var cell = new GameObject("Cell_" + name);
				cell.transform.SetParent(transform, false);
				cell.AddComponent<Text>().text = name + " " + word.GetType().GetField("BestScore").GetValue(word) + "%";
			}
		}
	}
}
