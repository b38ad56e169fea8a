using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves and scales transforms over time, in a straight line or along a quadratic Bezier curve.
/// Each method is a coroutine for the caller to run; positions are world positions unless said.
/// </summary>
public class BezierUtils : MonoBehaviour
{
	#region Move
	public IEnumerator SmoothMove(Transform trans, Vector3 startPos, Vector3 endPos, float seconds)
	{
		float t = 0f;
		while (t < 1f)
		{
			t = Progress(t, seconds);
			trans.position = Vector3.Lerp(startPos, endPos, Mathf.SmoothStep(0f, 1f, t));
			yield return null;
		}
	}

	/// <summary>Along a curve whose control point is height above the middle of the way.</summary>
	public IEnumerator SmoothMove_Bezier(Transform trans, Vector3 startPos, Vector3 endPos, float height, float seconds)
	{
		yield return SmoothMove_Bezier(trans, startPos, GetMidPointFromDistance(startPos, endPos, height), endPos, seconds);
	}

	public IEnumerator SmoothMove_Bezier(Transform trans, Vector3 startPos, Vector3 midPos, Vector3 endPos, float seconds, bool useLocalPosition = false, UnityAction onMoveComplete = null)
	{
		float t = 0f;
		while (t < 1f)
		{
			t = Progress(t, seconds);
			Vector3 pos = GetPointOnCurve(startPos, midPos, endPos, Mathf.SmoothStep(0f, 1f, t));
			if (useLocalPosition)
			{
				trans.localPosition = pos;
			}
			else
			{
				trans.position = pos;
			}
			yield return null;
		}

		if (onMoveComplete != null)
		{
			onMoveComplete();
		}
	}
	#endregion Move

	#region Scale
	public IEnumerator SmoothScale(Transform trans, Vector3 startScale, Vector3 endScale, float seconds)
	{
		float t = 0f;
		while (t < 1f)
		{
			t = Progress(t, seconds);
			trans.localScale = Vector3.Lerp(startScale, endScale, Mathf.SmoothStep(0f, 1f, t));
			yield return null;
		}
	}
	#endregion Scale

	#region Curve
	/// <summary>The middle of the way from start to end, raised by distance.</summary>
	public Vector3 GetMidPointFromDistance(Vector3 startPos, Vector3 endPos, float distance)
	{
		return (startPos + endPos) * 0.5f + Vector3.up * distance;
	}

	Vector3 GetPointOnCurve(Vector3 p0, Vector3 p1, Vector3 p2, float t)
	{
		float u = 1f - t;
		return u * u * p0 + 2f * u * t * p1 + t * t * p2;
	}

	float Progress(float t, float seconds)
	{
		return seconds > 0f ? Mathf.Min(1f, t + Time.deltaTime / seconds) : 1f;
	}
	#endregion Curve
}
