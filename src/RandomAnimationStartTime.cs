/*
 * Starts the object's current Animator state at a random normalized time between 0 and 1, so
 * copies don't play in step.
 */
using UnityEngine;

public class RandomAnimationStartTime : MonoBehaviour {

	void Start () {
		SetRandomTime ();
	}

	/// <summary>
	/// Sets the random time.
	/// </summary>
	public void SetRandomTime(){
		Animator anim = GetComponent<Animator> ();
		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo (0);
		anim.Play (info.fullPathHash, -1, Random.Range (0.0f, 1.0f));
	}
}
