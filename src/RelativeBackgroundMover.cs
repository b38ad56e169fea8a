/*
 * Passes CanMove and IsPanning values, and Reset calls, on to each BackgroundAnimator held in
 * animatedBGs.
 */
using UnityEngine;

public class RelativeBackgroundMover : MonoBehaviour {
	[SerializeField] private BackgroundAnimator[] animatedBGs;

	bool _canMove = false;
	/// <summary>
	/// Called from UIBook (not part of command event chain?)
	/// </summary>
	/// <value><c>true</c> if can move; otherwise, <c>false</c>.</value>
	public bool CanMove{
		set{
			_canMove = value;
			OnValueChanged_CanMove ();
		}
	}

	bool _isPanning = false;
	public bool IsPanning{
		set{
			_isPanning = value;
			OnValueChanged_IsPanning();
		}
	}		

	void Start(){
		// Start replaces the serialized array with the active BackgroundAnimators on this object
		// and its children, so values set before Start only reach the inspector-assigned ones.
		animatedBGs = transform.GetComponentsInChildren<BackgroundAnimator>();
	}

	void OnValueChanged_CanMove(){
		foreach (BackgroundAnimator bg in animatedBGs) {		
			bg.canMove = _canMove;
			// Unlike IsPanning, a CanMove change also calls ChangeValueGradually on each animator.
			bg.ChangeValueGradually ();
		}
	}

	void OnValueChanged_IsPanning(){
		foreach (BackgroundAnimator bg in animatedBGs) {
			
			bg.isPanning = _isPanning;
		}
	}

	public void Reset(){
		foreach (BackgroundAnimator bg in animatedBGs) {
			bg.Reset ();
		}
	}

}
