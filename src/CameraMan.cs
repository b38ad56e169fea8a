/*
 * Pans and zooms an orthographic camera over a grid of screen sections. Each LateUpdate reads the
 * left mouse button and drags the camera. On release it either hands a swipe direction to
 * BookShelfScreenManager or eases the camera to the section under it. Moves and zooms run as
 * separate animations, each with a target and a progress value that grows by Time.deltaTime /
 * MoveTime and is eased with SmoothStep. Every position change goes through MoveCamera, which
 * applies the per-drag axis lock and clamps to bounds recomputed from the current ortho size.
 * Initialize reads the screens' rect to derive the map zoom size, so map zooming needs it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera controller.
/// </summary>
public class CameraMan : MonoBehaviour
{
	[SerializeField]
	private Camera myCamera;

	[Header ("For Fallback")]
	[SerializeField]
	private RectTransform fallbackScreensParent;

	[Header("Run Time Assignment")]
	[SerializeField]
	private bool hasDragged;

	#region Properties
	/// <summary>
	/// Gets or sets the move time.
	/// </summary>
	/// <value>The move time.</value>
	public float MoveTime {
		// Duration in seconds of each move and zoom animation. ResetVariables_Move restores the
		// value captured in Start when a move arrives, so a value set before a move lasts only
		// until that move ends.
		get { return cameraMoveTime_FocusToSection; }
		set { cameraMoveTime_FocusToSection = value; }
	}
	/// <summary>
	/// Gets the field of view.
	/// </summary>
	/// <value>The field of view.</value>
	public RectTransform FieldOfView {
		get { return BookShelfScreenManager.instance.FieldOfView; }
	}
	/// <summary>
	/// Gets the size of the ortho.
	/// </summary>
	/// <value>The size of the ortho.</value>
	public float OrthoSize_ToShowMap {
		get { return _orthoSize_ToShowMap; }
	}
	/// <summary>
	/// Gets a value indicating whether this <see cref="CameraMan"/> has draged.
	/// </summary>
	/// <value><c>true</c> if has draged; otherwise, <c>false</c>.</value>
	public bool HasDragged {
		get { return hasDragged; }
	}

	List<BookShelfSection> screenSections { get { return BookShelfScreenManager.instance.ScreenSections; } }
	Vector2 size_OfOneSection {
		get {
			if (BookShelfScreenManager.instance != null) {
				return BookShelfScreenManager.instance.SizeOfOneSection;
			}
			return new Vector2 (1920.0f, 1080.0f);
		}
	}
	/// <summary>
	/// Uses the screen manager's FieldOfView when the manager exists, otherwise the inspector
	/// fallback.
	/// </summary>
	RectTransform parent_Screens {
		get {
			if (BookShelfScreenManager.instance != null) {
				return BookShelfScreenManager.instance.FieldOfView;

			}
			return fallbackScreensParent;
		}
	}
	/// <summary>
	/// Defaults to true without a screen manager, so dragging still works.
	/// </summary>
	bool canNavigate {
		get {
			if (BookShelfScreenManager.instance != null) {
				return BookShelfScreenManager.instance.CanNavigate;
			}
			return true;
		}
	}
	#endregion

	#region For Restricting Drag in Only One Direction
	[Header ("For Restricting Drag in Only One Direction")]
	[SerializeField]
	private bool hasRestrictedDrag;
	[SerializeField]
	private bool restrictDrag_X;
	[SerializeField]
	private bool restrictDrag_Y;
	/// <summary>
	/// Cursor position in screen pixels at press, used both to detect a drag and to measure swipe
	/// speed.
	/// </summary>
	[SerializeField]
	private Vector3 mousePositionBeforeDrag;
	/// <summary>
	/// World position at press; the axis lock compares against it and pins the locked axis to it.
	/// </summary>
	[SerializeField]
	private Vector3 cameraPositionBeforeDrag;
	[SerializeField]
	private float time_BeforeDrag;
	/// <summary>
	/// Rewritten by DetectDragDirection on every release and decides swipe versus snap-to-section.
	/// </summary>
	bool hasSwipe;
	#endregion

	#region For Focusing to Section
	[Header ("For Focusing to Section")]
	[SerializeField]
	private float cameraMoveTime_FocusToSection = 1.0f;
	#endregion

	#region For Movement Clamping
	[Header ("For Movement Clamping")]
	[SerializeField]
	private Clamp clamp_Movement;
	#endregion

	#region Camera State
	bool autoZoom;
	float _orthoSize_ToShowSection;
	float _orthoSize_ToShowMap;
	/// <summary>
	/// Zero means no zoom target; AutoZoomCamera does nothing while it is zero.
	/// </summary>
	float orthoSize_ToZoomTo;
	Vector3 initialCameraPos;
	Vector3 origin;
	Vector3 difference;
	bool drag;
	bool autoNavigate;
	float t_Move;
	float t_Zoom;
	float defaultTime_FocusToSection;
	/// <summary>
	/// 99999 marks "no target"; AutoNavigateCamera moves only when neither coordinate equals it.
	/// </summary>
	Vector2 moveToPosition = new Vector2 (99999.0f, 99999.0f);
	Vector2 position_ToShowMap = new Vector2 (99999.0f, 99999.0f);
	#endregion

	// Use this for initialization
	void Start ()
	{
		initialCameraPos = myCamera.transform.position;
		defaultTime_FocusToSection = MoveTime;
	}

	/// <summary>
	/// Order matters: press records the start, hold updates the offset and starts the drag, the
	/// drag moves, then release ends it, so the release frame still gets one drag step. Auto zoom
	/// and move run even when navigation is disabled.
	/// </summary>
	void LateUpdate ()
	{
		if (canNavigate) {
			if (Input.GetMouseButtonDown (0)) {
				MouseButtonDown ();
			}

			if (Input.GetMouseButton (0)) {
				MouseButtonHold ();
			}

			if (drag) {
				DragCamera ();
			}

			if (Input.GetMouseButtonUp (0)) {
				MouseButtonUp ();
			}
		}

		if (autoZoom) {
			AutoZoomCamera ();
		}

		if (autoNavigate) {
			AutoNavigateCamera ();
		}
	}

	void DragCamera ()
	{
		autoNavigate = false;
		t_Move = 0.0f;
		// origin is the world point under the cursor at press and difference is the cursor's world
		// point minus the camera position, so the pressed point stays under the cursor. Example:
		// origin (10,0), camera at 0, cursor now at world (12,0) gives difference (12,0) and
		// target (-2,0).
		Vector3 toPosition = origin - difference;
		MoveCamera (toPosition);
	}

	void AutoNavigateCamera ()
	{
		if (moveToPosition.x != 99999.0f && moveToPosition.y != 99999.0f) {
			// Progress reaches 1 after MoveTime seconds, but Lerp restarts from the current
			// position every frame, so the camera closes in faster than a single curve.
			// CheckToStopCameraMovement snaps it once it is within one unit.
			t_Move += Time.deltaTime / (MoveTime);
			// Vector2.Lerp drops z; the next line restores the camera's own z.
			Vector3 _toPosition = Vector2.Lerp (myCamera.transform.position, moveToPosition, Mathf.SmoothStep (0.0f, 1.0f, t_Move));
			Vector3 toPosition = new Vector3 (_toPosition.x, _toPosition.y, myCamera.transform.position.z);
			MoveCamera (toPosition);

			CheckToStopCameraMovement ();
		}
	}

	void AutoZoomCamera ()
	{
		if (orthoSize_ToZoomTo != 0.0f) {
			// Same scheme as the move: progress over MoveTime, lerp from the current size, snap
			// within one unit.
			t_Zoom += Time.deltaTime / (MoveTime);
			float toSize = Mathf.Lerp (myCamera.orthographicSize, orthoSize_ToZoomTo, Mathf.SmoothStep (0.0f, 1.0f, t_Zoom));
			ZoomCamera (toSize);

			CheckToStopCameraZooming ();
		}
	}

	public void SetCamera_ForGamePlay ()
	{
		// Sets position and size directly, bypassing MoveCamera, so neither clamping nor the axis
		// lock applies.
		myCamera.transform.position = new Vector3 (0.0f, 0.0f, myCamera.transform.position.z);
		myCamera.orthographicSize = _orthoSize_ToShowSection;
	}

	void MouseButtonDown ()
	{
		mousePositionBeforeDrag = Input.mousePosition;
		time_BeforeDrag = Time.time;
		cameraPositionBeforeDrag = myCamera.transform.position;

		origin = myCamera.ScreenToWorldPoint (Input.mousePosition);
	}

	void MouseButtonHold ()
	{
		SetRestrictDrag ();
		difference = myCamera.ScreenToWorldPoint (Input.mousePosition) - myCamera.transform.position;
		// Any pixel of movement starts a drag; a still click never sets drag, so it neither moves
		// nor snaps the camera.
		if (!drag && Vector3.Distance (mousePositionBeforeDrag, Input.mousePosition) > 0.0f) {
			drag = true;
		}
	}

	void MouseButtonUp ()
	{
		// Clears the axis lock so the next press decides it afresh.
		hasRestrictedDrag = false;
		restrictDrag_X = false;
		restrictDrag_Y = false;

		if (mousePositionBeforeDrag.x != Input.mousePosition.x || mousePositionBeforeDrag.y != Input.mousePosition.y) {
			hasDragged = true;
		} else {
			hasDragged = false;
		}

		// Runs before the drag check so hasSwipe is refreshed on every release, clicks included.
		NavigationDirection navigationDirection = DetectDragDirection ();

		if (drag) {
			drag = false;
			// While the minimap shows, the camera stays where it was dragged. Otherwise a fast
			// release swipes and a slow one eases to the containing section; both are skipped
			// while an auto move runs.
			if (!BookShelfScreenManager.instance.IsShowingMiniMap) {
				
					if (hasSwipe) {

						if (!autoNavigate) {

							if (navigationDirection != NavigationDirection.None) {
								BookShelfScreenManager.instance.AutoFocusToNextScreenAccordingToDirecton (navigationDirection);
							}

						}

					} else {
						if (!autoNavigate) {
							AutoMoveToNearestSection (); //Follow Target to nearest section
							// If the camera already sits within one unit of the chosen section,
							// the move finishes this frame.
							CheckToStopCameraMovement ();
						}
					}

			}
		}
	}

	NavigationDirection DetectDragDirection ()
	{

		Vector3 mousePositionAfterDrag = Input.mousePosition;
		float dragDistance = Vector3.Distance (mousePositionBeforeDrag, mousePositionAfterDrag);
		float dragTime = Time.time - time_BeforeDrag;

		// Pixels per second. Example: 300 pixels in 0.2 s gives 1500, compared with
		// minMouseDragSpeedForSwipe.
		float speed = dragDistance / dragTime;

		if (speed > BookShelfScreenManager.instance.minMouseDragSpeedForSwipe) {

			hasSwipe = true;
			// Absolute pixel displacement per axis; the larger picks the axis, and a tie goes
			// vertical.
			float speedX = Mathf.Abs (mousePositionAfterDrag.x - mousePositionBeforeDrag.x);
			float speedY = Mathf.Abs (mousePositionAfterDrag.y - mousePositionBeforeDrag.y);

			if (speedX > speedY) {

				// The returned direction is opposite to the cursor's movement: leftward gives
				// Right and downward gives Up.
				if (mousePositionBeforeDrag.x > mousePositionAfterDrag.x) {
					return NavigationDirection.Right;
				} else {
					return NavigationDirection.Left;
				}
			} else {

				if (mousePositionBeforeDrag.y > mousePositionAfterDrag.y) {
					return NavigationDirection.Up;
				} else {
					return NavigationDirection.Down;
				}
			}
		} else {

			hasSwipe = false;
			return NavigationDirection.None;
		}

	}

	void SetRestrictDrag ()
	{
		// The lock is decided at most once per press and never while the minimap shows.
		if (!hasRestrictedDrag && !(BookShelfScreenManager.instance.IsShowingMiniMap == true)) {
			hasRestrictedDrag = true;
			StartCoroutine (SetRestrictDrag_Async ());
		}
	}

	IEnumerator SetRestrictDrag_Async ()
	{
		// After 0.05 s of dragging, the axis with more camera travel stays free and the other is
		// pinned. Example: moved x 3, y 1 gives restrictDrag_Y, so the drag is horizontal only.
		// Equal travel, including none, leaves both axes free.
		yield return new WaitForSeconds (0.05f);

		float xDist = Mathf.Abs (cameraPositionBeforeDrag.x - myCamera.transform.position.x);
		float yDist = Mathf.Abs (cameraPositionBeforeDrag.y - myCamera.transform.position.y);
		if (xDist > yDist) {
			restrictDrag_X = false;
			restrictDrag_Y = true;
		} else {
			if (yDist > xDist) {
				restrictDrag_X = true;
				restrictDrag_Y = false;
			} else {
				restrictDrag_X = false;
				restrictDrag_Y = false;
			}
		}
	}


	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize ()
	{
		CalculateCameraSizes ();
		position_ToShowMap = parent_Screens.position;
	}

	void CalculateCameraSizes ()
	{
		Vector2 parentScreensSize = parent_Screens.rect.size;

		// With a zero-height rect the map size keeps its previous value. ShowFullMap fits the
		// whole height; otherwise the size fits the full width.
		if (parentScreensSize.y != 0) {

			if (BookShelfScreenManager.instance.ShowFullMap) {
				_orthoSize_ToShowMap = parentScreensSize.y / 2;
			} else {
				_orthoSize_ToShowMap = CalculateCameraSize (parentScreensSize.x);
			}
		}
		// The section zoom is whatever size the camera has when Initialize runs.
		_orthoSize_ToShowSection = myCamera.orthographicSize;
	}

	float CalculateCameraSize (float widthToBeSeen)
	{
		// Ortho size is half the visible height, and visible width is 2 * size * width / height.
		// Example: 5760 wide on 1920x1080 gives 5760 * 0.5625 * 0.5 = 1620.
		return ((widthToBeSeen) * ((float)Screen.height / (float)Screen.width)) * .5f;
	}

	void AutoMoveToNearestSection ()
	{
		// Tests the camera centre strictly inside each section, treating the transform position as
		// the centre. Every match starts a move, so the last one wins; a camera exactly on a
		// border matches none and stays put.
		for (int i = 0; i < screenSections.Count; i++) {
			RectTransform rectTrans = screenSections [i].GetComponent<RectTransform> ();
			Vector2 rectRadiusVector = rectTrans.rect.size / 2.0f;
			Vector2 bottomLeft_ThresholdPos = new Vector2 (rectTrans.transform.position.x - rectRadiusVector.x, rectTrans.transform.position.y - rectRadiusVector.y);
			Vector2 topRight_ThresholdPos = new Vector2 (rectTrans.transform.position.x + rectRadiusVector.x, rectTrans.transform.position.y + rectRadiusVector.y);

			if (myCamera.transform.position.x > bottomLeft_ThresholdPos.x) {
				if (myCamera.transform.position.x < topRight_ThresholdPos.x) {
					if (myCamera.transform.position.y > bottomLeft_ThresholdPos.y) {
						if (myCamera.transform.position.y < topRight_ThresholdPos.y) {
							MoveToSection (screenSections [i]);
							BookShelfScreenManager.instance.SetNavigationButtonsState (screenSections [i]);
						}

					}
				}
			}
		}
	}

	/// <summary>
	/// Zooms the out to map.
	/// </summary>
	/// <param name="animate">If set to <c>true</c> animate.</param>
	public void ZoomOutToMap (bool animate = true)
	{

		// The animated path clamps the target with map-size bounds and installs them at once,
		// before the zoom grows. The instant path lets ZoomCamera recompute the bounds that
		// MoveCamera then applies.
		position_ToShowMap = BookShelfScreenManager.instance.LastUsedScreenSection.transform.position;
		if (animate) {
			ZoomOut ();
			Clamp clamp = CalculateClampMinMax (OrthoSize_ToShowMap);
			position_ToShowMap = GetClampedPosition (position_ToShowMap, clamp);
			clamp_Movement = clamp;
			MoveToPosition (position_ToShowMap);

		} else {
			ZoomCamera (OrthoSize_ToShowMap);
			MoveCamera (position_ToShowMap);
		}
	}

	/// <summary>
	/// Zooms the into section.
	/// </summary>
	/// <param name="bookShelfSection">Book shelf section.</param>
	/// <param name="animate">If set to <c>true</c> animate.</param>
	public void ZoomInToSection (BookShelfSection bookShelfSection, bool animate = true)
	{

		if (animate) {
			// The target is not pre-clamped; MoveCamera clamps it each frame with bounds for the
			// current zoom.
			ZoomIn ();
			MoveToSection (bookShelfSection);
		} else {
			ZoomCamera (_orthoSize_ToShowSection);
			MoveCamera (bookShelfSection.transform.position);
		}
	}

	void MoveToSection (BookShelfSection bookShelfSection)
	{
		MoveToSection (bookShelfSection.gameObject);
	}

	void MoveToSection (GameObject screenGO)
	{
		MoveToPosition (screenGO.transform.position);
	}

	/// <summary>
	/// Moves to position.
	/// </summary>
	/// <param name="toPosition">To position.</param>
	public void MoveToPosition (Vector3 toPosition)
	{
		// Only arms the move; LateUpdate performs it, and a drag cancels it through DragCamera.
		autoNavigate = true;
		moveToPosition = toPosition;
	}

	void ZoomIn ()
	{
		autoZoom = true;
		orthoSize_ToZoomTo = _orthoSize_ToShowSection;
	}

	void ZoomOut ()
	{
		autoZoom = true;
		orthoSize_ToZoomTo = _orthoSize_ToShowMap;
	}

	void MoveCamera (Vector3 toPosition)
	{
		if (restrictDrag_X) {
			toPosition.x = cameraPositionBeforeDrag.x;
		}
		if (restrictDrag_Y) {
			toPosition.y = cameraPositionBeforeDrag.y;
		}

		// Bounds follow the current zoom, set by ZoomCamera or an arriving zoom.
		toPosition = GetClampedPosition (toPosition, clamp_Movement);

		myCamera.transform.position = new Vector3 (toPosition.x, toPosition.y, myCamera.transform.position.z);
	}

	/// <summary>
	/// Gets the clamped position.
	/// </summary>
	/// <returns>The clamped position.</returns>
	/// <param name="position">Position.</param>
	/// <param name="clamp">Clamp.</param>
	private Vector3 GetClampedPosition (Vector3 position, Clamp clamp)
	{
		return new Vector3 (Mathf.Clamp (position.x, clamp.min.x, clamp.max.x), Mathf.Clamp (position.y, clamp.min.y, clamp.max.y), position.z);
	}

	void CheckToStopCameraMovement ()
	{
		// Arrives within one unit on both axes; ResetVariables_Move then snaps exactly.
		if (moveToPosition.x + 1.0f > myCamera.transform.position.x && moveToPosition.x - 1.0f < myCamera.transform.position.x) {
			if (moveToPosition.y + 1.0f > myCamera.transform.position.y && moveToPosition.y - 1.0f < myCamera.transform.position.y) {
				ResetVariables_Move ();
			}
		}
	}

	void ResetVariables_Move ()
	{
		MoveTime = defaultTime_FocusToSection;
		myCamera.transform.position = new Vector3 (moveToPosition.x, moveToPosition.y, myCamera.transform.position.z);
		moveToPosition = new Vector2 (99999.0f, 99999.0f);
		autoNavigate = false;
		t_Move = 0.0f;
		PromptManager.instance.CheckToShowPrompt (true);
	}

	void ZoomCamera (float toSize)
	{
		myCamera.orthographicSize = toSize;
		// Keeps the size between section and map zoom, and recomputes the bounds every step so the
		// panning range tracks the zoom.
		myCamera.orthographicSize = Mathf.Clamp (myCamera.orthographicSize, _orthoSize_ToShowSection, _orthoSize_ToShowMap);

		clamp_Movement = CalculateClampMinMax (myCamera.orthographicSize);
	}

	void CheckToStopCameraZooming ()
	{
		if (orthoSize_ToZoomTo + 1.0f > myCamera.orthographicSize && orthoSize_ToZoomTo - 1.0f < myCamera.orthographicSize) {
			ResetVariables_Zoom ();
			// Recomputed after the snap so the bounds match the exact final size.
			clamp_Movement = CalculateClampMinMax (myCamera.orthographicSize);

		}

	}

	void ResetVariables_Zoom ()
	{
		myCamera.orthographicSize = orthoSize_ToZoomTo;
		orthoSize_ToZoomTo = 0.0f;
		autoZoom = false;
		t_Zoom = 0.0f;
		PromptManager.instance.CheckToShowPrompt (true);
	}

	/// <summary>
	/// Calculates the clamp minimum max.
	/// </summary>
	/// <returns>The clamp minimum max.</returns>
	/// <param name="camOrthoSize">Cam ortho size.</param>
	private Clamp CalculateClampMinMax (float camOrthoSize)
	{
		// Bounds are symmetric about world zero and leave the view inside FieldOfView. Example:
		// 5760x3240 field, size 540 on 16:9 gives view 1920x1080, x within ±1920 and y within
		// ±1080.
		float camSpaceHeight = camOrthoSize * 2.0f;
		float camSpaceWidth = camSpaceHeight * ((float)Screen.width / (float)Screen.height);
		float fullWidth = FieldOfView.rect.size.x;
		float spaceWidth = (fullWidth - camSpaceWidth) / 2.0f;
		float minX = -spaceWidth;
		float maxX = spaceWidth;

		float fullHeight = FieldOfView.rect.size.y;
		float spaceHeight = (fullHeight - camSpaceHeight) / 2.0f;
		float minY = -spaceHeight;
		float maxY = spaceHeight;

		return new Clamp (new Vector2 (minX, minY), new Vector2 (maxX, maxY));
	}

}
