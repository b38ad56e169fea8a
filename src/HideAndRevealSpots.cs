/*
 * An inspector-editable pair of transforms that mark where a word hides and where it is revealed.
 */
using UnityEngine;

[System.Serializable]
public class HideAndRevealSpots {
	public Transform hidingSpot;
	public Transform revealedSpot;
}
