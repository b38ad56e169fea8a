/*
 * The right-hand panel of the score board for the words (prefab Popup_ScoreBoard_RHS_PerWord): its
 * grid shows the score board's word list (UI_ScoreBoard.GetLEWordList).
 */
using UnityEngine;
using frame8.ScrollRectItemsAdapter.GridExample;

[RequireComponent(typeof(GridExample))]
public class Popup_ScoreBoard_RHS_Words : MonoBehaviour
{
}
