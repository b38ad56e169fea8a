/*
 * Eased movement and scaling coroutines for the games' animations (GameSupportManagers.bezierUtils):
 * straight moves, moves along a quadratic Bezier curve through a mid point raised above the path,
 * and scaling.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BezierUtils : MonoBehaviour
{
	/// <summary>The point at the given distance above the middle of start and end.</summary>
	public Vector3 GetMidPointFromDistance(Vector3 startPoint, Vector3 endPoint, float distance)
	{
		return (startPoint + endPoint) / 2f + Vector3.up * distance;
	}

	public IEnumerator SmoothMove(Transform trans, Vector3 startPoint, Vector3 endPoint, float time)
	{
		yield return StartCoroutine(SmoothMove_Bezier(trans, startPoint, (startPoint + endPoint) / 2f, endPoint, time));
	}

	/// <summary>Along a curve arching the given height above the straight path.</summary>
	public IEnumerator SmoothMove_Bezier(Transform trans, Vector3 startPoint, Vector3 endPoint, float height, float time)
	{
		yield return StartCoroutine(SmoothMove_Bezier(trans, startPoint, GetMidPointFromDistance(startPoint, endPoint, height), endPoint, time));
	}

	public IEnumerator SmoothMove_Bezier(Transform trans, Vector3 startPoint, Vector3 midPoint, Vector3 endPoint, float time, bool useLocalPosition = false, UnityAction onComplete = null)
	{
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			SetPosition(trans, Bezier(startPoint, midPoint, endPoint, Mathf.SmoothStep(0f, 1f, t / time)), useLocalPosition);
			yield return null;
		}
		SetPosition(trans, endPoint, useLocalPosition);

		if (onComplete != null)
			onComplete();
	}

	public IEnumerator SmoothScale(Transform trans, Vector3 startScale, Vector3 endScale, float time)
	{
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			trans.localScale = Vector3.Lerp(startScale, endScale, Mathf.SmoothStep(0f, 1f, t / time));
			yield return null;
		}
		trans.localScale = endScale;
	}

	static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
	{
		float u = 1f - t;
		return p0 * (u * u) + p1 * (2f * u * t) + p2 * (t * t);
	}

	static void SetPosition(Transform trans, Vector3 position, bool useLocalPosition)
	{
		if (useLocalPosition)
			trans.localPosition = position;
		else
			trans.position = position;
	}
}
