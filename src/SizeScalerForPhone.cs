/*
 * Moves the element's pivot to its centre once in Start and shifts its local position by the same
 * offset, so it stays where it was drawn.
 */
using UnityEngine;

public class SizeScalerForPhone : MonoBehaviour
{
	RectTransform myRectTrans;

	[Header("Change this value if you need to")]
	[SerializeField]
	float scaleFactor = 2f;

	[SerializeField]
	bool resetPovot = true;

	void Awake()
	{
		myRectTrans = transform.GetComponent<RectTransform>();
	}

	// Use this for initialization
	void Start ()
	{
		if(resetPovot)
		{
			Vector2 defaultPivot = new Vector2(0.5f,0.5f);

			Vector2 size = myRectTrans.rect.size;
			Vector2 deltaPivot = myRectTrans.pivot - defaultPivot;
			// A pivot of (0,0) on a 200x100 rect gives (-100,-50), so subtracting it moves the
			// position by (100,50).
			Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
			
			
			myRectTrans.pivot = defaultPivot;
			
			myRectTrans.localPosition -= deltaPosition;
		}
	}
}
