using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Min map manager script
/// </summary>
public class MinMapButtonSizeManager : MonoBehaviour
{
	[SerializeField]
	private RectTransform myRectTrans;
	[SerializeField]
	private GridLayoutGroup myGridLayoutGroup;
	[SerializeField]
	private AspectRatioFitter myAspectRatioFitter;

	int screenWidth;
	int screenHeight;

	/// <summary>
	/// Gets the size_ of the parent_ screen sections.
	/// </summary>
	/// <value>The size_ of the parent_ screen sections.</value>
	Vector2 size_ParentScreenSections { 
		get {
			if (BookShelfScreenManager.instance != null) {
				return BookShelfScreenManager.instance.Size_Parent_ScreenSections;
			}
			DebugExtension.LogError ("BookShelfScreenManager.instance == null");
			return new Vector2 (0, 0);
		}
	}
	/// <summary>
	/// Gets the grid layout group of the parent screens.
	/// </summary>
	/// <value>The grid layout group of the parent screens.</value>
	GridLayoutGroup gridLayoutGroup_Parent_Screens {
		get {
			if (BookShelfScreenManager.instance != null) {
				return BookShelfScreenManager.instance.GridLayoutGroup_Parent_Screens;
			}
			DebugExtension.LogError ("BookShelfScreenManager.instance == null");
			return null;
		}
	}

	[SerializeField]
	int fallbackNumberOfRows = 4;
	[SerializeField]
	int fallbackNumberOfColumns = 3;
	/// <summary>
	/// Gets the number of rows.
	/// </summary>
	/// <value>The number of rows.</value>
	int numberOfRows {
		get {
			if (BookShelfScreenManager.instance != null) {
				return BookShelfScreenManager.instance.VerticalSectionCount;
			}
			DebugExtension.LogError ("BookShelfScreenManager.instance == null");
			return fallbackNumberOfRows;
		}
	}
	/// <summary>
	/// Gets the number of columns.
	/// </summary>
	/// <value>The number of columns.</value>
	int numberOfColumns {
		get {
			if (BookShelfScreenManager.instance != null) {
				return BookShelfScreenManager.instance.HorizontalSectionCount;
			}
			DebugExtension.LogError ("BookShelfScreenManager.instance == null");
			return fallbackNumberOfColumns;
		}
	}
	/// <summary>
	/// Gets the size of the buttons parent.
	/// </summary>
	/// <value>The size of the buttons parent.</value>
	public Vector2 ButtonsParentSize {
		get {
			if (myRectTrans != null) {
				return myRectTrans.rect.size;
			}

			DebugExtension.LogError ("BookShelfScreenManager.instance == null");
			return new Vector2 (0, 0);
		}
	}

	// Use this for initialization
	void Start ()
	{
		SaveCurrentScreenWidthHeight ();
	}

	// Update is called once per frame
	void Update ()
	{

	}

	void SaveCurrentScreenWidthHeight ()
	{
		screenWidth = Screen.width;
		screenHeight = Screen.height;
	}

	/// <summary>
	/// Recalculates the size of the shelf navigation buttons.
	/// </summary>
	/// <returns>The recalculation routine.</returns>
	public IEnumerator RecalculateShelfNavButtonsSize_Async ()
	{
		if (myGridLayoutGroup != null) {

			int _numberOfRows = numberOfRows;
			int _numberOfColumns = numberOfColumns;

			if (_numberOfRows != 0 && _numberOfColumns != 0) {

				if (myAspectRatioFitter != null) {
					myAspectRatioFitter.enabled = true;
				}

				yield return new WaitForEndOfFrame ();

				if (myAspectRatioFitter != null) {
					myAspectRatioFitter.enabled = false;
				}

				yield return new WaitForEndOfFrame ();

				float _parentWidth = ButtonsParentSize.x;
				float _parentHeight = ButtonsParentSize.y;

				if (_parentWidth != 0 && _parentHeight != 0) {

					GridLayoutGroup _gridLayoutGroup_Parent_Screens = gridLayoutGroup_Parent_Screens;
					Vector2 _size_ParentScreenSections = size_ParentScreenSections;
					if (_gridLayoutGroup_Parent_Screens != null && _size_ParentScreenSections.x != 0.0f) {
						#region X only modified
						Vector2 _cellSize_ParentScreenSections = _gridLayoutGroup_Parent_Screens.cellSize;
						float cellSize_AspectRatio = _cellSize_ParentScreenSections.x / _cellSize_ParentScreenSections.y;

						float _width = ButtonsParentSize.x;
						float _height = ButtonsParentSize.y;

						float _cellSizeY = _height / _numberOfRows;
						float _cellSizeX = _cellSizeY * cellSize_AspectRatio;
						myGridLayoutGroup.cellSize = new Vector2 (_cellSizeX, _cellSizeY);

						#endregion

					} else {

						DebugExtension.LogError ("gridLayoutGroup_Parent_Screens is null or size_Parent_ScreenSections.x is 0");
					}

				}

				yield return new WaitForEndOfFrame ();

				if (myAspectRatioFitter != null) {
					myAspectRatioFitter.enabled = true;
				}
			}
		}
	}
}
